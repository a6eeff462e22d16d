// Stand-in for Unity's purchase receipt security (UnityEngine.Purchasing.Security). The validator
// checks no signatures and needs no key data: it accepts only receipts the stand-in store
// (StandInStore) issued in this process, and refuses every other receipt, a saved or forged one
// included. Obfuscator is no decoder: it never decodes the key data. Not Unity's code.
namespace UnityEngine.Purchasing.Security
{
    /// <summary>One purchase a validated receipt holds.</summary>
    public partial interface IPurchaseReceipt
    {
        string productID { get; }
    }

    /// <summary>Validates receipts; the stand-in knows only the stand-in store's own receipts.</summary>
    public partial class CrossPlatformValidator
    {
        private sealed class StandInReceipt : IPurchaseReceipt
        {
            public StandInReceipt(string productID) { this.productID = productID; }

            public string productID { get; private set; }
        }

        /// <summary>Takes the key data and the bundle identifier; the stand-in checks neither.</summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>The purchase of a receipt the stand-in store issued; no purchase (an empty array) for any other receipt.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            string productID;
            if (unityIAPReceipt != null && StandInStore.issuedReceipts.TryGetValue(unityIAPReceipt, out productID))
            {
                return new IPurchaseReceipt[] { new StandInReceipt(productID) };
            }
            return new IPurchaseReceipt[0];
        }
    }

    /// <summary>Key data de-obfuscation; the stand-in does not decode.</summary>
    public static partial class Obfuscator
    {
        /// <summary>Returns no bytes: the stand-in never decodes the data.</summary>
        public static byte[] DeObfuscate(byte[] data, int[] order, int key) { return new byte[0]; }
    }
}

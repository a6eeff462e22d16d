/*
 * Holds two sets of constant data that Purchasing.ValidatePurchase uses to build its
 * CrossPlatformValidator. GooglePlayTangle.Data supplies the first argument and AppleTangle.Data
 * the second. Each class stores a byte array parsed from Base64 when the type is first used, plus
 * an order array and a key. Data passes all three to a static helper in this namespace and returns
 * the byte array it produces.
 */
using System;

namespace UnityEngine.Purchasing.Security {
	/// <summary>
	/// Every member used is static, so the empty constructor is never needed to reach the data.
	/// </summary>
	public class AppleTangle
    {
        public AppleTangle()
        {
        }

        /// <summary>
        /// The helper runs again on each call, so every validator construction computes a fresh
        /// array.
        /// </summary>
        public static byte[] Data() { return Obfuscator.DeObfuscate(data, order, key); }
        /// <summary>
        /// Parsed once, in the static field initializer. If the text were not valid Base64,
        /// FormatException would surface as a TypeInitializationException on first use of the
        /// class.
        /// </summary>
        private static byte[] data = Convert.FromBase64String("2tCU19va0N3A3dvax5Tb0pTBx9GzWMmNNz/nlGeMcAULLvu+30ufSKsxNzGvLYnzg0YdL/Q6mGAFJKZs8cqr+N/kIvU9cMDWv6Q39TOHPjWQVl9lA8Rru/FVk35F2cxZUwGjowGOGUC7urQmvwWVoprAYYi5b9ai0IGXof+h7akHIENCKCp75A517OSa9BJD8/nLvOqEq7K34amXsKyEosDc28bdwM2FooSgsrfhsLenufXEkoSQsrfhsL+nqfXExNjRlPfRxsDtE7G9yKP04qWqwGcDP5eP8xdh2/1swiuHoNEVwyB9mba3tbS1Fza1zoQ2tcKEurK34am7tbVLsLC3trUKQMcvWmbQu3/N+4BsFopNzEvffKKEoLK34bC3p7n1xMTY0ZTm29vAwN3S3dfVwNGU1s2U1drNlMTVxsC86oQ2taWyt+GplLA2tbyENrWwhJTV2tCU19HGwN3S3dfVwN3b2pTEvJ+ytbGxs7a1oqrcwMDEx46bm8M2tbSyvZ4y/DJD19CxtYQ1RoSesrCyp7bh54WnhKWyt+Gwvqe+9cTExNjRlPfRxsDd0t3X1cDd29qU9cGU29KUwNzRlMDc0dqU1cTE2N3X1cPDmtXExNjRmtfb2ZvVxMTY0dfVNKCfZN3zIMK9SkDfOZr0EkPz+cvTO7wAlEN/GJiU28QCi7WEOAP3e4Q2sA+ENrcXFLe2tba2tbaEubK9xNjRlObb28CU9/WEqqO5hIKEgIbd0t3X1cDd29qU9cHA3NvG3cDNhX2txkHpumHL6y9GkbcO4Tv56blFmJTX0cbA3dLd19XA0ZTE29jd182yt+GpurCisKCfZN3zIMK9SkDfOdbY0ZTHwNXa0NXG0JTA0cbZx5TViZLTlD6H3kO5NntqXxebTefe79DY0ZT92teahZKEkLK34bC/p6n1xD+tPWpN/9hBsx+WhLZcrIpM5L1ndNeHw0OOs5jiX267lbpuDset+wG5sr2eMvwyQ7m1tbGxtLc2tbW06ObR2N3V2tfRlNvalMDc3ceU19HGHGjKloF+kWFtu2LfYBaQl6VDFRiyhLuyt+Gpp7W1S7CxhLe1tUuEqR8XxSbz5+F1G5v1B0xPV8R5Uhf4h4LuhNaFv4S9srfhsLKntuHnhaeBhoWAhIeC7qO5h4GEhoSNhoWAhDvHNdRyr++9myYGTPD8RNSMKqFBbYLLdTPhbRMtDYb2T2xhxSrKFebG1dfA3dfRlMfA1cDR2dHawMeahIIt+JnMA1k4L2hHwy9GwmbDhPt1A68JJ/aQpp5zu6kC+Sjq13z/NKPL9RwsTWV+0iiQ36VkFw9Qr553q82U1cfHwdnRx5TV19fRxMDV2tfRm4Q1d7K8n7K1sbGztraENQKuNQchKs64EPM/72Cig4d/cLv5eqDdZbG0tza1u7SENrW+tja1tbRQJR29BYTsWO6whjjcBzupatHHS9Pq0QiEpbK34bC+p771xMTY0ZT92teahZT39YQ2tZaEubK9njL8MkO5tbW1njL8MkO5tbWxsbSE1oW/hL2yt+G7KYlHn/2crnxKegENum3qqGJ/iaslb6rz5F+xWerNMJlfghbj+OFY5B4+YW5QSGS9s4MEwcGV");
        /// <summary>
        /// These values are passed to the helper unchanged, together with data and key.
        /// </summary>
        private static int[] order = new int[] { 43,51,49,25,53,23,20,31,23,10,52,27,28,50,28,39,33,45,35,34,49,53,41,36,32,53,43,49,49,34,44,44,42,56,53,56,57,47,38,54,53,42,57,44,55,58,46,48,59,58,53,59,56,58,55,56,58,59,59,59,60 };
        private static int key = 180;
    }

	/// <summary>
	/// Same layout as AppleTangle with its own data, order and key; its result becomes the first
	/// argument of the validator.
	/// </summary>
	public class GooglePlayTangle
    {
        public GooglePlayTangle()
        {
        }

        /// <summary>
        /// Also recomputed on every call, once for each ValidatePurchase.
        /// </summary>
        public static byte[] Data() { return Obfuscator.DeObfuscate(data, order, key); }
        private static byte[] data = Convert.FromBase64String("ddJzbGoRLudoqIzoQiMohLHPdnJz2yzS9PBgnqwNk+HnesFjLYwZpa2h44D3X5BIaEANX+A1pHMQvdEi6FrZ+ujV3tHyXpBeL9XZ2dnd2NvO5kk+drOqw8IC+b8MkYYRYu4cQJln0TCODJNThjkJfV/zMtpXLGPsWYVlRpccrTz0PfDQhYp+ByOcP58iyo8uU6e6VEk3XCSse0tWdxPbd1rZ19joWtnS2lrZ2dhu6h9rMRbi5o2P2oWiUORijEc6khFTuXJ/G7Zn5HCRfEeEOCRfAhqUiucMjmcbebcmnszpUFJZ7IIcHJe3ti8BM25R0F2/BcPclmr+fPxYRrVtLI0SBuaLya6ds6ukf0RQxIo9viHZeW7baA7usmdaYKYyWdrb2djZ");
        private static int[] order = new int[] { 13,2,7,13,11,12,12,12,12,12,10,12,12,13,14 };
        private static int key = 216;

	}
}

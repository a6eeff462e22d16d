namespace Acronym
{
    /// <summary>
    /// A component told of each OID the pen scans while the book is open.
    /// </summary>
    public interface IOidScannedListener
    {
        void OnOidScanned(uint oid);
    }
}

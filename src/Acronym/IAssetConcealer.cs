using System.Collections.Generic;

namespace Acronym
{
    /// <summary>
    /// A component that names the asset paths it loads by itself at run time.
    /// </summary>
    public interface IAssetConcealer
    {
        IEnumerable<string> ConcealedAssetPaths { get; }
    }
}

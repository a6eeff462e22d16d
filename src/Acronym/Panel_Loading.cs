namespace Acronym
{
    /// <summary>
    /// Shown while the book's first page loads.
    /// </summary>
    public class Panel_Loading : Panel_Base
    {
    }
}

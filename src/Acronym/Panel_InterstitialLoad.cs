namespace Acronym
{
    /// <summary>
    /// Shown while a later page loads.
    /// </summary>
    public class Panel_InterstitialLoad : Panel_Base
    {
    }
}

namespace Acronym
{
    /// <summary>
    /// Shown when a page cannot be loaded.
    /// </summary>
    public class Panel_Error : Panel_Base
    {
    }
}

namespace Acronym
{
    /// <summary>
    /// A component that tells ButtonDisabler how long its action keeps the button busy.
    /// </summary>
    public interface IDisableTime
    {
        float GetDisableTime();
    }
}

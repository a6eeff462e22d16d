namespace Acronym
{
    /// <summary>
    /// Watches an action started by a click, such as a sound or a tween.
    /// </summary>
    public interface IActionMonitor
    {
        /// <summary>
        /// Whether the action has finished.
        /// </summary>
        bool IsComplete { get; }
    }
}

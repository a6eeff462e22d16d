/*
 * Tells ButtonDespammer when a UIPlayTween's tweens have finished, treating the action as complete
 * once every selected tween is disabled or the component is missing.
 */
using System.Linq;

namespace Acronym
{
    [MonitorTarget(typeof(UIPlayTween))]
    public class PlayTweenMonitor : IActionMonitor
    {
        private readonly UIPlayTween playTween;

        public PlayTweenMonitor(UIPlayTween playTween)
        {
            this.playTween = playTween;
        }

        bool IActionMonitor.IsComplete
        {
            // All returns true for an empty selection, so a UIPlayTween with no selected tweens
            // counts as complete at once.
            get { return playTween != null ? playTween.GetSelectedTweens().All(t => !t.enabled) : true; }
        }
    }
}

/*
 * Tells ButtonDespammer when a UIPlaySFX sound has finished; the action counts as complete when
 * there is no component, no channel, or a channel that has been disabled.
 */
namespace Acronym
{
    [MonitorTarget(typeof(UIPlaySFX))]
    public class PlaySFXMonitor : IActionMonitor
    {
        private readonly UIPlaySFX playSfx;

        public PlaySFXMonitor(UIPlaySFX playSfx)
        {
            this.playSfx = playSfx;
        }

        bool IActionMonitor.IsComplete
        {
            get { return playSfx != null && playSfx.Channel != null ? !playSfx.Channel.enabled : true; }
        }
    }
}

// Stand-in for Unity's ParticleSystem: Play emits for the system's duration in game time, so
// particleCount is above zero while it plays and falls to zero after. Nothing is drawn. Not Unity's
// code.
namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        private float stopTime = float.NegativeInfinity;

        /// <summary>How long one play lasts, in seconds.</summary>
        public float duration { get; set; } = 1f;

        public bool isPlaying { get { return Time.time < stopTime; } }
        public int particleCount { get { return isPlaying ? 1 : 0; } }

        public void Play() { stopTime = Time.time + duration; }
    }
}

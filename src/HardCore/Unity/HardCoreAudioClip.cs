/*
 * Pairs a clip with a 0..1 volume and redefines equality so that an instance without a clip
 * compares equal to null.
 */
namespace HardCore.Unity
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;

    [Serializable]
    public class HardCoreAudioClip
    {
        public AudioClip Clip;
        [Range(0, 1)]
        public float Volume = 1;

        /// <summary>
        /// With a null left side, only null matches. Otherwise Equals decides, so clip != null is
        /// false for an instance whose Clip is null.
        /// </summary>
        public static bool operator ==(HardCoreAudioClip clip1, HardCoreAudioClip clip2)
        {
            if (ReferenceEquals(clip1, null))
            {
                return ReferenceEquals(clip2, null);
            }

            return clip1.Equals(clip2);
        }

        public static bool operator !=(HardCoreAudioClip clip1, HardCoreAudioClip clip2)
        {
            return !(clip1 == clip2);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return this.Clip == null;
            }

            // Any non-null argument falls back to reference equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}@{2:0.00})",
                this.GetType().Name,
                this.Clip != null ? this.Clip.name : "Null",
                this.Volume);
        }
    }
}

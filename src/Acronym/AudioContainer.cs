/*
 * Holds one audio clip with a volume and a list of start/end time ranges kept sorted by start. Add
 * clamps a new range to the clip's bounds, appends it and re-sorts the list. Expand and Shrink
 * widen or narrow every range about its centre. HasApproximateValue tests a range against the
 * stored ones with a 0.05 tolerance.
 */
namespace Acronym
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class AudioContainer : ScriptableObject
    {
        [Range(0, 1)]
        public float volume = 1;

        public AudioClip audioClip;

        public List<StartEnd> startEnds = new List<StartEnd>();

        public void SortStartEndList() {
            startEnds.Sort((a, b) => (a.start).CompareTo(b.start));
        }

        public void Add(float start, float end) {
            Add(start, end, null);
        }
        
        /// <summary>
        /// A negative start is raised to 0. When a clip is set, an end past its length is lowered
        /// to that length. The passed clip is stored on the new range, not on this container.
        /// </summary>
        public void Add(float start, float end, AudioClip clip) {
            
            if (start < 0f) {
                Debug.LogWarning("Trimming end value to 0.0f");
                start = 0f;
            }
            if (audioClip != null && end > audioClip.length)
            {
                Debug.LogWarning("Trimming end value to : " + audioClip.length);
                 end = audioClip.length;
            }
            var newStartEnd = new StartEnd(start, end, clip);
            if (!startEnds.Contains(newStartEnd)) {
                startEnds.Add(newStartEnd);
            }
            // Re-sorting after every add keeps startEnds in ascending order of start.
            SortStartEndList();
        }

        public void Remove(StartEnd startEnd) {
            if (startEnds.Contains(startEnd)) {
                startEnds.Remove(startEnd);
            }
        }

        /// <summary>
        /// Clamps value to 0..1 and moves each edge outward by half of value times the range
        /// length. Both edges are then clamped to 0..clip length, or to 0..1000 when there is no
        /// clip. For example, 2..4 with 0.5 becomes 1.5..4.5.
        /// </summary>
        public void Expand(float value) {
            value = Mathf.Clamp01(value);
            foreach (var startEnd in startEnds) {
                var length = Mathf.Abs(startEnd.end - startEnd.start);
                startEnd.start = Mathf.Clamp(startEnd.start - length * value * 0.5f, 0, (audioClip ? audioClip.length : 1000f));
                startEnd.end = Mathf.Clamp(startEnd.end + length * value * 0.5f, 0, (audioClip ? audioClip.length : 1000f));
            }
        }

        /// <summary>
        /// Mirror of Expand that moves the edges inward. For example, 2..4 with 0.5 becomes
        /// 2.5..3.5, and a value of 1 collapses a range to its midpoint.
        /// </summary>
        public void Shrink(float value) {
            value = Mathf.Clamp01(value);
            foreach (var startEnd in startEnds) {
                var length = Mathf.Abs(startEnd.end - startEnd.start);
                startEnd.start = Mathf.Clamp(startEnd.start + length * value * 0.5f, 0, (audioClip ? audioClip.length : 1000f));
                startEnd.end = Mathf.Clamp(startEnd.end - length * value * 0.5f, 0, (audioClip ? audioClip.length : 1000f));
            }
        }

        /// <summary>
        /// True when start lies within 0.05 of any stored start, or end lies within 0.05 of any
        /// stored end. Only one of the two needs to match, and an empty list gives false.
        /// </summary>
        public bool HasApproximateValue(float start, float end) {
            var approx = 0.05f;
            foreach (var startEnd in startEnds) {
                if (InRange(start, startEnd.start - approx, startEnd.start + approx)
                || InRange(end, startEnd.end - approx, startEnd.end + approx)) {
                    return true;
                }
            }
            return false;
        }

        private bool InRange(float value, float min, float max) {
            return value >= min && value <= max;
        }
    }

    [System.Serializable]
    public class StartEnd {
        public float start, end;
        [Range(0, 1)]
        public float volume = 1;
        public AudioClip clip;
        public StartEnd(float start, float end) : this(start, end, null) {}
        public StartEnd(float start, float end, AudioClip clip) {
            this.start = start;
            this.end = end;
            this.clip = clip;
            this.volume = 1;
        }
    } 
}

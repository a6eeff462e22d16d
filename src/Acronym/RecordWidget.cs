using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// Records the child reading a paragraph: shows the text, plays the narrator's sentence first
    /// when there is one, then records for the paragraph's duration, and hands back the take (null
    /// when nothing was recorded).
    /// </summary>
    public class RecordWidget : Panel_Base
    {
        [SerializeField]
        private Text m_text;

        private UnityAction<AudioClip> m_onFinished;

        public void Open(int duration, string text, AudioClip originalClip, UnityAction<AudioClip> onFinished)
        {
            m_onFinished = onFinished;
            if (m_text != null)
            {
                m_text.text = text;
            }

            SetActive(true);
            StartCoroutine(Record(duration, originalClip));
        }

        private IEnumerator Record(int duration, AudioClip originalClip)
        {
            if (originalClip != null)
            {
                Book.Audio.PlaySentence(originalClip);
                yield return null;
                while (Book.Audio.IsSentencePlaying)
                {
                    yield return null;
                }
            }

            AudioClip recording = AudioRecorder.instance.StartRecording(duration);
            float endTime = Time.time + duration;
            while (recording != null && Time.time < endTime)
            {
                yield return null;
            }

            AudioClip take = AudioRecorder.instance.StopRecording(recording);
            SetActive(false);

            if (m_onFinished != null)
            {
                m_onFinished(take);
            }
        }
    }
}

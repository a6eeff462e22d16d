using System.Collections;
using LibraryContent;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Stands for the content that a bundle's scene carries (content is made apart from these
    /// scripts, against LibraryContent): it takes loadSeconds to load its own things, then reports
    /// through ContentApplication that it has finished loading; its
    /// Finish (the content's own last button) reports it finished through ContentApplication.
    /// </summary>
    public class SampleContent : MonoBehaviour
    {
        [SerializeField]
        private float loadSeconds = 1f;

        private IEnumerator Start()
        {
            yield return new WaitForSeconds(loadSeconds);
            ContentApplication.IsContentFinishedLoading = true;
        }

        /// <summary>The content is done: the application returns to where it was.</summary>
        public void Finish()
        {
            ContentApplication.ReportFinished();
        }
    }
}

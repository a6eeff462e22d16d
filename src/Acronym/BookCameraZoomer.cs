using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Sets how much of the page the page camera shows: wide for pages drawn for wide screens,
    /// narrow otherwise.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class BookCameraZoomer : MonoBehaviour
    {
        [SerializeField]
        private float wideSize = 5f;
        [SerializeField]
        private float narrowSize = 3.75f;

        public void CameraZoomWide()
        {
            GetComponent<Camera>().orthographicSize = wideSize;
        }

        public void CameraZoomNarrow()
        {
            GetComponent<Camera>().orthographicSize = narrowSize;
        }
    }
}

/*
 * Each thumbnail keeps a page index and sprite from Initialize. A tap hides the enclosing
 * thumbnail panel, if there is one, then asks the scene's page turn method to load that page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    /// <summary>
    /// One page in the thumbnail strip. A tap turns to that page and closes the strip.
    /// </summary>
    public class UIThumbnail : UIButtonBase
    {
        [SerializeField]
        private Image m_image;
        [SerializeField]
        private GameObject m_highlight;

        private int m_pageIndex;

        public void Initialize(Sprite sprite, int pageIndex)
        {
            m_pageIndex = pageIndex;
            if (m_image != null)
            {
                m_image.sprite = sprite;
            }
            Button.onClick.AddListener(OnButtonClick);
            // Every thumbnail starts without its highlight.
            Unhighlight();
        }

        public void Highlight()
        {
            if (m_highlight != null)
            {
                m_highlight.SetActive(true);
            }
        }

        public void Unhighlight()
        {
            if (m_highlight != null)
            {
                m_highlight.SetActive(false);
            }
        }

        public override void OnButtonClick()
        {
            // Searches up the hierarchy, so the strip closes only if the thumbnail sits under a
            // Panel_Thumbnails; without one the page still loads.
            Panel_Thumbnails panel = GetComponentInParent<Panel_Thumbnails>();
            if (panel != null)
            {
                panel.Hide();
            }

            // With no PageTurnMethod in the scene, the tap only closes the strip.
            PageTurnMethod pageTurnMethod = FindObjectOfType<PageTurnMethod>();
            if (pageTurnMethod != null)
            {
                pageTurnMethod.LoadPage(m_pageIndex);
            }
        }
    }
}

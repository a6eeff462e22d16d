/*
 * Represents one book entry in a content menu. Clicks and the end of its open animation report the
 * book's index back to the menu, and clicking the lock asks the purchasing UI to show its product
 * listing.
 */
using UnityEngine;
using UnityEngine.UI;
using CalmScript;

namespace ObteNex
{
    /// <summary>
    /// Component of the UI representation of a book in the read along menu.  Keeps track of the animation and calls back to the menu.
    /// </summary>
    public class MenuItemBook : MonoBehaviour
    {

        [SerializeField]
        private ContentMenu          videoMenu;

        /// <summary>
        /// Index passed to the menu in every callback from this entry.
        /// </summary>
        [SerializeField]
        private int                 bookIndex;

        [SerializeField]
        private Button              button;

        [SerializeField]
        private GameObject          lockObject;

        public Button Button
        {
            get
            {
                return this.button;
            }
        }

        public GameObject LockObject
        {
            get
            {
                return this.lockObject;
            }
        }

        public void OnAnimationOpened()
        {
            // Called when the animator enters the open state through MenuItemBookOpen, so the menu
            // learns the book is open only once the animation reaches that state.
            this.videoMenu.OnBookOpen( this.bookIndex );
        }

        public void CloseBook()
        {
            Animator animator = this.GetComponent<Animator>();
            // Needs an Animator on the same GameObject with a "closeBook" trigger parameter.
            animator.SetTrigger("closeBook");
        }

        public void OnBookClicked()
        {
            this.videoMenu.OnBookClick( this.bookIndex );
        }

        public void OnLockClicked()
        {
            Purchasing purchasing = UnityEngine.Object.FindObjectOfType<Purchasing>();
            if( purchasing != null )
            {
                ScriptActorLink uiLink = null;
                ScriptActorLink[] actors = purchasing.GetComponentsInChildren<ScriptActorLink>();
                // If several actors are named PurchasingUI, the last one found is used.
                for( int i=0; i < actors.Length; ++i)
                {
                    if( string.Equals(actors[i].ActorName, "PurchasingUI" ) )
                    {
                        uiLink = actors[i];
                    }
                }

                // Without a Purchasing object or a matching actor, the click does nothing.
                if( uiLink != null )
                {
                    uiLink.SendEvent("ProductListing_Show");
                }
            }

        }

    }
}

/*
 * Decides whether a menu's locked items are open and shows that on each MenuItemBook by toggling
 * its button and lock object. The decision is recomputed in Awake and again whenever the
 * Purchasing, PenConnectUnlock or Licensing singletons report a relevant change. Their events are
 * subscribed in Awake and removed in OnDestroy. Those three instances must exist before this
 * component wakes.
 */
using UnityEngine;

namespace ObteNex
{
    /// <summary>
    /// Locks or unlocks the items of a menu depending on subscription, pen connection, license and purchases.
    /// </summary>
    public class UnlockableMenu : MonoBehaviour
    {

        [SerializeField]
        private string allProductsId = string.Empty;

        [SerializeField]
        private string productId = string.Empty;

        [SerializeField]
        private bool iapEnabled = true;

        [SerializeField]
        private MenuItemBook[] unlockableItems = new MenuItemBook[0];

        /// <summary>
        /// Per-item flags matched by index to unlockableItems; items past the end of this array
        /// count as not always unlocked.
        /// </summary>
        [SerializeField]
        private bool[] alwaysUnlocked = new bool[0];

        private Purchasing purchasing;
        private PenConnectUnlock penUnlock;
        private Licensing licensing;
        private bool isUnlocked;

        public bool IsUnlocked
        {
            get { return this.isUnlocked; }
        }

        private void Awake()
        {
            this.purchasing = Purchasing.Instance;
            this.purchasing.OnPurchase += this.Purchasing_OnPurchase;

            this.penUnlock = PenConnectUnlock.Instance;
            this.penUnlock.OnUnlockedCallback += this.PenUnlock_OnUnlockedCallback;

            this.licensing = Licensing.Instance;
            this.licensing.OnCompleted += this.Licensing_OnCompleted;

            // The first refresh reflects state already known at wake-up, such as an earlier
            // purchase.
            this.RefreshUnlockedStatus();
        }

        private void Licensing_OnCompleted( bool successful, string message, int value )
        {
            this.RefreshUnlockedStatus();
        }

        private void OnDestroy()
        {
            this.purchasing.OnPurchase -= this.Purchasing_OnPurchase;
            this.penUnlock.OnUnlockedCallback -= this.PenUnlock_OnUnlockedCallback;
            this.licensing.OnCompleted -= this.Licensing_OnCompleted;
        }

        private void Purchasing_OnPurchase( string id, bool successful )
        {
            // Failed purchases and purchases of other products do not trigger a refresh.
            if( successful && ( string.Equals(id, this.allProductsId) || string.Equals(id, this.productId) ) )
            {
                this.RefreshUnlockedStatus();
            }
        }

        private void PenUnlock_OnUnlockedCallback()
        {
            this.RefreshUnlockedStatus();
        }

        private bool LearnAndPlayIsInstalled()
        {
            return ExitMenu.IsLauncherInstalled();
        }

        /// <summary>
        /// Checks run in order and stop at the first true: subscription, IAP turned off or a pen
        /// having connected, a license, then a purchase of either the all-products ID or this
        /// menu's product ID.
        /// </summary>
        private bool CheckUnlockedStatus()
        {
            if( LearnAndPlaySubscription.Instance.IsSubscribed )
            {
                return true;
            }

            if( !this.iapEnabled || this.penUnlock.PenHasBeenConnected )
            {
                return true;
            }

            if( this.licensing.LicenseUnlocked )
            {
                return true;
            }

            return this.purchasing.HasPurchasedProduct(this.allProductsId)
                || this.purchasing.HasPurchasedProduct(this.productId);
        }

        public void RefreshUnlockedStatus()
        {
            this.isUnlocked = this.CheckUnlockedStatus();

            int itemCount        = this.unlockableItems != null ? this.unlockableItems.Length : 0;
            int alwaysCount      = this.alwaysUnlocked != null ? this.alwaysUnlocked.Length : 0;

            for( int i = 0; i < itemCount; ++i )
            {
                // E.g. with 5 items and alwaysUnlocked {true, false}, item 0 stays open while
                // items 1 to 4 follow isUnlocked.
                bool alwaysOpen = i < alwaysCount && this.alwaysUnlocked[i];
                MenuItemBook item = this.unlockableItems[i];
                bool unlocked = alwaysOpen || this.isUnlocked;

                // Each item needs both Button and LockObject set; the lock is shown exactly when
                // the button is disabled.
                item.Button.interactable = unlocked;
                item.LockObject.SetActive( !unlocked );
            }
        }

    }
}

/*
 * Turns OID scans into page changes: each scanned code that maps to a page in oidPageMapping makes
 * the assigned MainMenu load that page, unless it is already the current page. The receiver
 * subscribes to scan events while enabled and unsubscribes when disabled. It ignores mapped-ID
 * scans.
 */
using UnityEngine;
using Toys;
using System.Collections.Generic;

namespace ObteNex
{
    /// <summary>
    /// Controls the OID events.
    /// </summary>
    public class OidMenuController : MonoBehaviour, IOIDEventReceiver
    {

        string IOIDEventReceiver.ReceiverName
        {
            get
            {
                return "OidMenuController";
            }
        }

        /// <summary>
        /// Set in the inspector rather than through MainMenu.Instance; CurrentMenuPage and
        /// ChangePage are read from this reference.
        /// </summary>
        [SerializeField]
        [Tooltip("Main menu instance.")]
        private MainMenu mainMenu;

        /// <summary>
        /// Empty until Start runs, so a scan arriving between OnEnable and Start matches nothing
        /// and is left unconsumed.
        /// </summary>
        private Dictionary<OidType, MainMenu.MenuPage> oidPageMapping = new Dictionary<OidType, MainMenu.MenuPage>();

        private void Start()
        {

            // AppIcon maps to Home; because currentMenuPage starts as Home, scanning it on the
            // home page does nothing.
            this.oidPageMapping.Add( OidType.AppIcon, MainMenu.MenuPage.Home );
            this.oidPageMapping.Add( OidType.Game01, MainMenu.MenuPage.GameSnowman );
            this.oidPageMapping.Add( OidType.Game02, MainMenu.MenuPage.GameWhackEcco );
            this.oidPageMapping.Add( OidType.Game03, MainMenu.MenuPage.GameDuck );
            this.oidPageMapping.Add( OidType.Game04, MainMenu.MenuPage.GameEccoCatapult );
            this.oidPageMapping.Add( OidType.Game05, MainMenu.MenuPage.GameBalloon );
            this.oidPageMapping.Add( OidType.Game06, MainMenu.MenuPage.GameDetective );
            this.oidPageMapping.Add( OidType.Game07, MainMenu.MenuPage.GameMemory );
            this.oidPageMapping.Add( OidType.Game08, MainMenu.MenuPage.GameDoctor );
            this.oidPageMapping.Add( OidType.Game09, MainMenu.MenuPage.GameJumpHoop );
            this.oidPageMapping.Add( OidType.Game10, MainMenu.MenuPage.GameTissueCatch );
            this.oidPageMapping.Add( OidType.Game11, MainMenu.MenuPage.GameToyRace );
            this.oidPageMapping.Add( OidType.Game12, MainMenu.MenuPage.GamePackingBoxes );

        }

        private void OnEnable()
        {
            OIDScanEventManager.SubscribeReadEvents(this);
        }

        private void OnDisable()
        {
            OIDScanEventManager.UnsubscribeReadEvents(this);
        }

        void IOIDEventReceiver.OnMappedOIDScan(uint mappedID, out bool consumeEvent)
        {
            // Mapped-ID scans are always passed on to other receivers.
            consumeEvent = false;
        }

        void IOIDEventReceiver.OnOIDScanned(OIDEventData oidData, out bool consumeEvent)
        {
            consumeEvent = false;

            OidType oid = (OidType)oidData.oid;

            MainMenu.MenuPage menuPage;
            // CurrentMenuPage changes only when a load completes, so a scan for a different page
            // during a load still reaches ChangePage, which logs a warning and drops it.
            if( this.oidPageMapping.TryGetValue(oid, out menuPage) && this.mainMenu.CurrentMenuPage != menuPage )
            {
                // The event is consumed only when it leads to a page change request.
                consumeEvent = true;
                Debug.LogFormat("Change page because of OID scan: {0} {1}", oid, menuPage);
                this.mainMenu.ChangePage(menuPage);
            }
        }

    }
}

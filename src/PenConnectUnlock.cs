/*
 * Records that a Bluetooth pen has connected and tells subscribers through OnUnlockedCallback; the
 * flag is never cleared. It learns of a connection from the BLE DeviceConnected event, or by
 * polling the device list every 2.5 s of unscaled time until a connected device is found. A single
 * instance survives scene loads, and extra copies destroy themselves.
 */
using UnityEngine;
using CalmBlue;

/// <summary>
/// When pen is connected mark as unlocked.
/// </summary>
public class PenConnectUnlock : MonoBehaviour
{

    public delegate void OnUnlocked();

    private static PenConnectUnlock instance = null;

    /// <summary>
    /// Starts with an empty lambda, so the delegate is never null and Update can invoke it without
    /// a check.
    /// </summary>
    private OnUnlocked onUnlockedCallback = ()=>{ };

    private bool penHasBeenConnected;
    private float checkUnlockTimer;

    public event OnUnlocked OnUnlockedCallback
    {
        add
        {
            this.onUnlockedCallback += value;
        }
        remove
        {
            this.onUnlockedCallback -= value;
        }
    }

    public static PenConnectUnlock Instance
    {
        get { return instance; }
    }

    public bool PenHasBeenConnected
    {
        get { return this.penHasBeenConnected; }
    }

    private void Awake()
    {
        if( instance != null && instance != this )
        {
            Destroy( this.gameObject );
            return;
        }

        instance = this;
        
        DontDestroyOnLoad( this.gameObject );

        BLE.DeviceConnected += BLE_DeviceConnected;
    }

    private void BLE_DeviceConnected(BLEDevice device)
    {
        // Any connected BLE device counts; the device itself is not inspected, and subscribers are
        // notified on every connect event.
        this.penHasBeenConnected = true;

        if( this.onUnlockedCallback != null )
        {
            this.onUnlockedCallback();
        }
    }

    private void OnDestroy()
    {
        BLE.DeviceConnected -= BLE_DeviceConnected;
        if( instance == this )
        {
            instance = null;
        }
    }

    private void Update()
    {
        if( !this.penHasBeenConnected )
        {
            this.checkUnlockTimer += Time.unscaledDeltaTime;
            // Polling stops once the flag is set; the timer resets after each check, whether or
            // not a device was found.
            if( this.checkUnlockTimer >= 2.5f )
            {
                if( this.CheckForUnlock() )
                {
                    this.penHasBeenConnected = true;
                    this.onUnlockedCallback();
                }
                this.checkUnlockTimer = 0f;
            }
        }
    }

    private bool CheckForUnlock()
    {
        bool isConnected = false;
        if( BLE.DeviceCount > 0 )
        {
            BLEDevice[] devices = BLE.GetDeviceList();
            for( int i = 0; i < devices.Length; ++i )
            {
                if( devices[i].IsConnected )
                {
                    isConnected = true;
                    break;
                }
            }
        }
        return isConnected;
    }

}

/*
 * Declares the backend API's shared enums: byte-sized OS and store identifiers, subscription tier,
 * reward kind, two matching request-progress state lists and server endpoint names.
 */
namespace BackendAPI
{
    public enum OsType : byte
    {
        iOS = 1,
        Android = 2
    }

    public enum PaymentServiceType : byte
    {
        AppleAppStore = 1,
        GooglePlay = 2
    }

    public enum SubscriptionType : byte
    {
        None = 0,
        Standard = 1,
        VIP = 2
    }

    public enum RewardType
    {
        None        = 0,
        QuickClip   = 1
    }

    public enum InternalRequestStatus
    {
        None,
        Waiting,
        Connecting,
        Uploading,
        Downloading,
        Finished
    }

    /// <summary>
    /// Mirrors InternalRequestStatus member for member, so an integer cast maps each state to its
    /// namesake.
    /// </summary>
    public enum RequestStatus
    {
        None,
        Waiting,
        Connecting,
        Uploading,
        Downloading,
        Finished
    }

    public enum ServerEndpoint
    {
        Accounts,
        Authentication,
        Regional
    }
}

namespace Acronym.DevicePermissions
{
    /// <summary>
    /// Android's view of the app's permissions.
    /// </summary>
    public class AndroidPermissions
    {
        /// <summary>
        /// Whether the app has asked for the permission before, after which Android shows no prompt
        /// and the user must grant it in the settings.
        /// </summary>
        public bool DidRequestPermission(string permission)
        {
            return Permissions.WasRequested(permission);
        }
    }
}

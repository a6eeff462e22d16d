namespace BackendAPI.Helpers
{
    /// <summary>
    /// Checks shared by the API calls.
    /// </summary>
    public static class RequestHelper
    {
        /// <summary>
        /// Whether the request's session belongs to a signed-in account; if not, the request ends
        /// with the error NO_ACCOUNT_SESSION.
        /// </summary>
        public static bool CheckAccountSession(APIRequest request)
        {
            if (request.Session == null || !request.Session.HasAccount)
            {
                request.SetError("NO_ACCOUNT_SESSION");
                return false;
            }
            return true;
        }
    }
}

namespace BradaRix
{
	/// <summary>
	/// Kind of failure that ended a web request before a usable response arrived.
	/// </summary>
	public enum WebExceptionStatus
	{
		/// <summary>
		/// The failure is of no known kind.
		/// </summary>
		UnknownError,

		/// <summary>
		/// The remote host could not be reached.
		/// </summary>
		ConnectFailure,

		/// <summary>
		/// The host name could not be resolved, or there is no network.
		/// </summary>
		NameResolutionFailure,

		/// <summary>
		/// No response arrived within the timeout.
		/// </summary>
		Timeout,

		/// <summary>
		/// The request could not be sent in full.
		/// </summary>
		SendFailure,

		/// <summary>
		/// The response could not be received in full.
		/// </summary>
		ReceiveFailure,

		/// <summary>
		/// The secure channel could not be set up.
		/// </summary>
		SecureChannelFailure,

		/// <summary>
		/// The request was aborted.
		/// </summary>
		RequestCanceled
	}
}

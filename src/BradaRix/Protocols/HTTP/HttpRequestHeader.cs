namespace BradaRix.Protocols.HTTP
{
	/// <summary>
	/// HTTP request headers known by name; the header name is the member name with a dash before
	/// each inner capital (ContentType is "Content-Type").
	/// </summary>
	public enum HttpRequestHeader
	{
		Accept,
		ContentType,
		Expect,
		Host,
		Referer
	}
}

namespace LibraryContent
{
	/// <summary>
	/// A store of the user's data for content; the application may have none.
	/// </summary>
	public interface IContentUserDataStore
	{
	}
}

namespace LibraryContent
{
	/// <summary>
	/// How a book's pages are loaded.
	/// </summary>
	public enum BookPageLoadTypes
	{
		/// <summary>All pages when the book opens.</summary>
		LoadAll = 0,
		/// <summary>Each page when it is turned to.</summary>
		LoadOnDemand = 1
	}
}

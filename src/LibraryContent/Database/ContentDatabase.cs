using System.Collections.Generic;

namespace LibraryContent.Database
{
	/// <summary>
	/// The content known to the application, by ID.
	/// </summary>
	public class ContentDatabase
	{
		private Dictionary<int, Content> contents = new Dictionary<int, Content>();

		/// <summary>Adds a content, replacing any with the same ID.</summary>
		public void AddContent(Content content)
		{
			contents[content.ID] = content;
		}

		/// <summary>Returns the content with the ID, or null.</summary>
		public Content GetContentByID(int contentID)
		{
			Content content;
			contents.TryGetValue(contentID, out content);
			return content;
		}
	}
}

namespace LibraryContent.Database
{
	/// <summary>
	/// A course: the top of the content tree, holding learning paths.
	/// </summary>
	public class Course
	{
		private string systemName;

		/// <summary>The course's system name.</summary>
		public string SystemName { get { return systemName; } }

		public Course(string systemName)
		{
			this.systemName = systemName;
		}
	}
}

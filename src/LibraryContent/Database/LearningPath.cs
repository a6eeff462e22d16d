namespace LibraryContent.Database
{
	/// <summary>
	/// A numbered learning path of a course, holding content.
	/// </summary>
	public class LearningPath
	{
		private int number;
		private Course parent;

		/// <summary>The learning path's number within its course.</summary>
		public int Number { get { return number; } }

		/// <summary>The course the learning path belongs to, or null.</summary>
		public Course Parent { get { return parent; } }

		public LearningPath(int number, Course parent)
		{
			this.number = number;
			this.parent = parent;
		}
	}
}

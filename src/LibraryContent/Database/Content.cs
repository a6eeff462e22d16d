using System.Collections.Generic;

namespace LibraryContent.Database
{
	/// <summary>
	/// A playable piece of content with the startup parameters it is played with.
	/// </summary>
	public class Content
	{
		private int id;
		private LearningPath parent;
		private List<CommonStartupParameter> parameters;

		/// <summary>The content ID.</summary>
		public int ID { get { return id; } }

		/// <summary>The learning path the content belongs to, or null.</summary>
		public LearningPath Parent { get { return parent; } }

		public Content(int id, LearningPath parent, IEnumerable<CommonStartupParameter> parameters)
		{
			this.id = id;
			this.parent = parent;
			this.parameters = new List<CommonStartupParameter>(parameters);
		}

		/// <summary>
		/// Adds the content's parameters to ContentApplication.ContentStartupParameters, after
		/// clearing it when clearParametersFirst is true.
		/// </summary>
		public void ApplyParameters(bool clearParametersFirst)
		{
			ContentStartupParameters startupParameters = ContentApplication.ContentStartupParameters;
			if (clearParametersFirst)
				startupParameters.ClearAllStartupParameters();

			for (int i = 0; i < parameters.Count; ++i)
				startupParameters.AddStartupParameter(parameters[i], false);
		}
	}
}

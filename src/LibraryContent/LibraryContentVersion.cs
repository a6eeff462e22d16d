namespace LibraryContent {
	/// <summary>
	/// Version information for LibraryContent.dll.
	/// </summary>
	public static class LibraryContentVersion {
		/// <summary>
		/// The version of LibraryContent DLL.
		/// </summary>
		/// <remarks>
		/// This version shuold be bumped when the external interfaces used to
		/// communicate with the Content Module are changed or modified in ways
		/// that require all content first be re-built with the new DLL.
		/// 
		/// The content module will use this to validate if content is obsolete.
		/// </remarks>
		public const string DLLVersionString = "1.0.0";

		/// <summary>
		/// The version of LibraryContent.
		/// </summary>
		/// <remarks>
		/// Please try to keep this exactly in sync with the SVN/Git/Perforce
		/// revision build tag (clienttag_?.?.?.xxxxx).
		/// 
		/// Update this version everytime static meta data such as "Course", 
		/// "LearningPath", "Content", and "AssetFile" is changed/updated
		/// so that local storages can be intelligently updated.
		/// </remarks>
		public const string VersionString = "1.6.3";

		/// <summary>
		/// The System.Version representation of the VersionString.
		/// </summary>
		public static readonly System.Version Version = new System.Version(VersionString);
	}
}

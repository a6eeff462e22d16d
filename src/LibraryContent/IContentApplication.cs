namespace LibraryContent
{
	/// <summary>
	/// The application side that plays content, set with ContentApplication.SetImplementation.
	/// </summary>
	public interface IContentApplication
	{
		/// <summary>Whether the application's overlay is shown.</summary>
		bool IsOverlayShown { get; }

		/// <summary>How book pages are loaded.</summary>
		BookPageLoadTypes BookPageLoadType { get; }

		/// <summary>Whether the content has finished loading.</summary>
		bool IsContentFinishedLoading { get; set; }

		/// <summary>The store of the user's data for content, or null.</summary>
		IContentUserDataStore ContentUserDataStore { get; }

		/// <summary>Shows the application's overlay.</summary>
		bool ShowOverlay();

		/// <summary>Hides the application's overlay.</summary>
		bool HideOverlay();

		/// <summary>Returns the full path of a file in the content's own persistent folder.</summary>
		string GetPersistentDataPath(string filePath);

		/// <summary>The content restarted.</summary>
		void ReportRestart();

		/// <summary>The content finished.</summary>
		void ReportFinished();

		/// <summary>The content's progress.</summary>
		void ReportProgress(int progress, int maxProgress);

		/// <summary>The user's performance in the content.</summary>
		void ReportPerformance(float performance);

		/// <summary>Returns the localized text of a key.</summary>
		string GetLocalizatedText(string key);

		/// <summary>The content was completed successfully.</summary>
		void ReportSuccessful();

		/// <summary>The content was failed.</summary>
		void ReportFailure();
	}
}

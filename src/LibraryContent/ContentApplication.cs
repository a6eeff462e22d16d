using UnityEngine;

namespace LibraryContent
{
	/// <summary>
	/// The content's way to the application that plays it, through the IContentApplication handed in.
	/// </summary>
	public static class ContentApplication
	{
		static IContentApplication contentApplication;
		static ContentStartupParameters contentStartupParameters = new ContentStartupParameters();
		static Database.ContentDatabase contentDatabase = new Database.ContentDatabase();

		/// <summary>
		/// The parameters that the next content starts with.
		/// </summary>
		public static ContentStartupParameters ContentStartupParameters
		{
			get { return contentStartupParameters; }
		}

		/// <summary>
		/// The content known to the application.
		/// </summary>
		public static Database.ContentDatabase ContentDatabase
		{
			get { return contentDatabase; }
		}

		/// <summary>
		/// Sets the application implementation; null removes it.
		/// </summary>
		/// <param name="impl">Content application implementation.</param>
		public static void SetImplementation (IContentApplication impl)
		{
			contentApplication = impl;
		}

		/// <summary>
		/// Whether the content has finished loading; the content sets it once it can be shown, so
		/// the application hides its loading screen. False without an implementation.
		/// </summary>
		public static bool IsContentFinishedLoading
		{
			get { return contentApplication != null && contentApplication.IsContentFinishedLoading; }
			set
			{
				if (contentApplication != null)
					contentApplication.IsContentFinishedLoading = value;
			}
		}

		/// <summary>
		/// Reports that the content finished. Without an implementation, it is only logged.
		/// </summary>
		public static void ReportFinished ()
		{
			if (contentApplication != null)
				contentApplication.ReportFinished();
			else
				Debug.Log("ContentApplication.ReportFinished()");
		}

		/// <summary>
		/// Returns the localized text of a key; without an implementation, the key in braces.
		/// </summary>
		/// <param name="key">Text key.</param>
		public static string GetLocalizatedText (string key)
		{
			if (contentApplication != null)
				return contentApplication.GetLocalizatedText(key);

			return "{" + key + "}";
		}
	}
}

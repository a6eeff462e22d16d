using LibraryContent.Database;
using UnityEngine;
using UnityEngine.Assertions;

namespace LibraryContent
{
	public static class ContentPlaybackRequest
	{
		// Low-coupling delegate for playback request.

		public delegate void ContentPlaybackRequestCallback (Content content);
		public delegate void ContentExitRequestCallback ();

		private static ContentPlaybackRequestCallback onContentPlaybackRequest;
		private static ContentExitRequestCallback onContentExitRequest;

		// Observer pattern for the request expose API.
		public static event ContentPlaybackRequestCallback OnContentPlaybackRequest
		{
			add { onContentPlaybackRequest += value; }
			remove { onContentPlaybackRequest -= value; }
		}

		// Observer pattern for the exit request expose API.
		public static event ContentExitRequestCallback OnContentExitRequest
		{
			add { onContentExitRequest += value; }
			remove { onContentExitRequest -= value; }
		}

		//Get raw Content object and apply it
		public static void IssueContentPlaybackRequest (int contentID, bool clearParametersFirst = true)
		{
			// Only logs an error when the ID is unknown; nothing is thrown.
			Content content = ContentApplication.ContentDatabase.GetContentByID(contentID);

			if (content != null)
				IssueContentPlaybackRequest(content, clearParametersFirst);
			else
				Debug.LogErrorFormat("[ContentPlaybackRequest] Cannot find content with ID: {0}", contentID);
		}

		// The abstract API for issuing a playback request to the library consumer.
		public static void IssueContentPlaybackRequest (Content content, bool clearParametersFirst = true)
		{
			if (content == null) { throw new System.ArgumentNullException("content"); }

			// If the client hasn't yet provided a callback to accept the playback
			// requests, don't bother with parameter push.
			if (onContentPlaybackRequest == null) { return; }

			// Apply the parameters to the ContentApplication's startup parameter
			// collection for consumption during the content playback process.
			content.ApplyParameters(clearParametersFirst);

			var contentStartupParams = ContentApplication.ContentStartupParameters;
			
			var learningPath = content.Parent;
			if (learningPath != null)
			{
				// For easy LearningPath older, setting and finding.
				contentStartupParams.AddStartupParameter(new GenericStartupParameter<int>("path", learningPath.Number), true);

				var course = learningPath.Parent;
				if (course != null)
					contentStartupParams.AddStartupParameter(new GenericStartupParameter<string>("course", course.SystemName.ToLower()), true);
			}

			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot cause a null call.
			ContentPlaybackRequestCallback callback = onContentPlaybackRequest;
			if (callback != null)
				callback(content);
		}

		public static void IssueContentExitRequest ()
		{
			ContentExitRequestCallback callback = onContentExitRequest;
			if (callback != null)
				callback();
		}
	}
}

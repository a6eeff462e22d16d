using UnityEngine;
using UnityEngine.CrashLog;

namespace GamePerformance
{
	/// <summary>
	/// Initializes the game performance reporting.
	/// </summary>
	[AddComponentMenu("Game Performance/Game Performance Initializer")]
	public class GamePerformanceInit : MonoBehaviour
	{
		[Tooltip("The Unity Cloud project ID.")]
		[SerializeField]
		private string projectID = string.Empty;

		/// <summary>
		/// If the reporting has been initialized.
		/// </summary>
		private static bool initialized = false;

		/// <summary>
		/// On awake.
		/// </summary>
		private void Awake()
		{
			// The flag is static, so only the first instance to wake sets up reporting, even
			// across scene loads; later instances are ignored.
			if (!initialized)
			{
				// It is set before the project ID check, so a missing ID is reported only once and
				// never retried.
				initialized = true;
				if (!string.IsNullOrEmpty(projectID))
				{
					// Crash reporting is skipped in the editor, but the ID is still required there
					// to avoid the error.
					if (!Application.isEditor)
					{
						string buildVersion = Versioning.VersionInfo.FullBuildVersion;
						CrashReporting.Init(projectID, buildVersion, string.Empty);
					}
				}
				else
				{
					Debug.LogError("Game performance needs a project ID to initialize properly.");
				}
			}
		}
	}
}

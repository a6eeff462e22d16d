using CalmScript;

namespace VolumeControl.CalmScript
{
	/// <summary>
	/// Volume control call unmute sound.
	/// </summary>
	[ScriptNode("Actions/VolumeControl/VolumeControl Unmute System Sounds", "Unmutes all system sounds.", OldClassFullName = "VolumeControl.VolumeControlCallUnmuteSound")]
	sealed class VolumeControlCallUnmuteSystemSounds : ScriptAction
	{
		/// <summary>
		/// When the node has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// Does nothing on platforms where muting is not supported, and the node still
			// finishes.
			VolumeManager.UnmuteSystemSounds();
			SetAsDone();
		}
	}
}

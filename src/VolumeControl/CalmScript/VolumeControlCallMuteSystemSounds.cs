using CalmScript;

namespace VolumeControl.CalmScript
{
	/// <summary>
	/// Volume control call mute sound.
	/// </summary>
	[ScriptNode("Actions/VolumeControl/VolumeControl Mute System Sounds", "Mutes all system sounds.", OldClassFullName = "VolumeControl.VolumeControlCallMuteSound")]
	sealed class VolumeControlCallMuteSystemSounds : ScriptAction
	{
		/// <summary>
		/// When the node has been executed.
		/// </summary>
		protected override void OnExecuted()
		{
			// Does nothing on platforms where muting is not supported, and the node still
			// finishes.
			VolumeManager.MuteSystemSounds();
			SetAsDone();
		}
	}
}

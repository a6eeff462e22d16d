using CalmScript;

/// <summary>
/// Gets if the pen has been connected.
/// </summary>
[ScriptNode("Actions/PenConnectUnlock/Get/Get PenConnectUnlock PenHasBeenConnected", "Gets the pen has been connected from a Pen Connect Unlock.")]
public sealed class PenConnectUnlockGetPenHasBeenConnected : ScriptAction
{
	[ScriptPort("penHasBeenConnected", "The resulting pen has been connected from the Pen Connect Unlock.")]
	private OutputPort<bool> result = new OutputPort<bool>();

	/// <summary>
	/// When the node has been executed.
	/// </summary>
	protected override void OnExecuted()
	{
		// Without an instance the node reports false rather than failing.
		PenConnectUnlock penConnectUnlock = PenConnectUnlock.Instance;
		if (penConnectUnlock != null)
		{
			result.Value = penConnectUnlock.PenHasBeenConnected;
		}
		else
		{
			result.Value = false;
		}
		SetAsDone();
	}
}

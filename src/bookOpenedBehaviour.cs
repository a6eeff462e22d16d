using CalmScript;
using UnityEngine;

/// <summary>
/// Broadcasts a message on a script channel when the state is entered.
/// </summary>
public class bookOpenedBehaviour : StateMachineBehaviour
{
	public string Message;

	public string Channel;

	private ScriptChannel scriptChannel;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The channel is looked up, or created, every time the state is entered, so the Channel
		// name may be changed between entries.
		scriptChannel = ScriptChannel.FindOrCreate(Channel);
		// The animator is sent as the only argument so receivers know which animator entered the
		// state.
		scriptChannel.Broadcast(Message, new object[] { animator });
	}
}

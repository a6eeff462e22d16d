/*
 * Graph action that feeds a raycast point and a held flag into the scene's DetectiveData singleton
 * on each run. It outputs that object's goalFound index, which is -1 until the goal of the chosen
 * trail is set.
 */
using CalmScript;
using UnityEngine;

[ScriptNode("Actions/Custom/Detective/Detective Input", "")]
public class DetectiveNode : ScriptAction
{
    private DetectiveData data;

    [ScriptPort("Position", "Position of raycast.")]
    private InputPort<Vector3> inPosition = new InputPort<Vector3>();

    [ScriptPort("IsHeld", "If the button for input is being held. E.g. Mouse button, tracing, etc.")]
    private InputPort<bool> isHeld = new InputPort<bool>();

    [ScriptPort("goalReached", " If true, A goal has been reached.")]
    private OutputPort<int> goalReached = new OutputPort<int>();

    protected override void OnExecuted()
    {
        // The lookup is retried on every run until DetectiveData.me is set, so the warning
        // repeats; the action still completes, leaving the output untouched.
        if (!data)
        {
            data = DetectiveData.me;

            if (!data)
            {
                Debug.LogWarning("No Detective Data script in scene!");
            }
        }

        if (data)
        {
            data.rayPoint = inPosition.GetValue();
            data.givingInput = isHeld.GetValue();
            goalReached.Value = data.goalFound;
        }
        SetAsDone();
    }
}

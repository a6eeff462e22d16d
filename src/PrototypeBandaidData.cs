/*
 * Script node that lets a visual script drive the bandaid game held in PrototypeBandaidWounds.me.
 * Each execution reads the Action input and forwards one command: a screen or board hold position,
 * a release, a session reset with a new wound goal, or a Listen. Listen copies completion,
 * remaining wounds and the latest audio ID to the outputs. Each action path ends with SetAsDone.
 */
using System;
using UnityEngine;
using CalmScript;

[ScriptNode("Alpha/Bandaid/Bandaid Controller", "")]
public class PrototypeBandaidData : ScriptAction
{

	// Exposed Input/Outputs ---

	[ScriptPort("Place Freely ", "")]
	InputPort<bool> isSticky = new InputPort<bool>(false);

	[ScriptPort("Wounds ", "")]
	InputPort<int> wounds = new InputPort<int>(3);

	public enum Action { InputHoldScreen, InputHoldBoard, InputUp, Reset, Listen };

	[ScriptPort("Action ", "")]
	InputPort<Action> action = new InputPort<Action>();

	[ScriptPort("Input Position", "Position of input in screen space.")]
	InputPort<Vector3> inputScreenSpace = new InputPort<Vector3>(Vector3.zero);

	[ScriptPort("Input Coordinate", "Position of input in board space.")]
	InputPort<Vector2> inputBoardSpace = new InputPort<Vector2>(Vector2.zero);

	[ScriptPort("isDone ", "Turns true when a session is complete.")]
	OutputPort<bool> isDone = new OutputPort<bool>();

	[ScriptPort("Remaining ", "Remaining wounds to heal.")]
	OutputPort<int> woundsRemain = new OutputPort<int>();

    [ScriptPort("Audio ID ","Negative=no sound started, positive=ID sound started.")]
    OutputPort<int> audioID = new OutputPort<int>();


    // Implementation ---

    PrototypeBandaidWounds           cs;
	/// <summary>
	/// Holds the message for the next check; it is set just before each test that may throw.
	/// </summary>
	string                              error;

	protected override void OnExecuted()
	{

        // Reference the controlled class
        error = "No reference to wounded object found.\n";
        // Execution throws if PrototypeBandaidWounds.me is unset, before any action is handled.
        if (!PrototypeBandaidWounds.me) { throw new Exception(error); }
        cs = PrototypeBandaidWounds.me;

        Vector3                   screenSpacePosition       = inputScreenSpace.GetValue();
        Vector2                   coordinatePosition        = inputBoardSpace.GetValue();

        switch (action.GetValue())
        {
            case Action.InputHoldScreen:
                ActionHold(screenSpacePosition);
                break;
            
            case Action.InputHoldBoard:
                ActionCoordinateHold(coordinatePosition);
                break;
            
            case Action.InputUp:
                ActionRelease();
                break;

            case Action.Reset:
                ActionReset();
                break;

            case Action.Listen:
                ActionListen();
                break;

		}

	}


	// Methods ---

	void ActionReset()
	{
		int wounds = this.wounds.GetValue();
		error = "Wounds to few for this action, cannot be zero\n";
		// Accepted goals run from 0 up to the smaller of woundPool and bandAidPool; e.g. wounds 3
		// with woundPool 5 and bandAidPool 2 fails the bandaid check.
		if (wounds < 0) { throw new Exception(error); }
		error = "Wounds to many, increase wound pool\n";
		if (wounds > cs.woundPool) { throw new Exception(error); }
		error = "Wounds to many, increase bandaid pool\n";
		if (wounds > cs.bandAidPool) { throw new Exception(error); }
		cs.isSticky = isSticky.GetValue();
        // Stickiness and the goal are written to the game before SessionReset runs.
        cs.bandAidGoal = this.wounds.GetValue();
        cs.SessionReset();
        SetAsDone();
	}

	void ActionHold(Vector3 screenSpacePosition)
	{
        cs.InputHoldScreen(screenSpacePosition);
        SetAsDone();
	}

    void ActionCoordinateHold(Vector2 coordinatePosition)
    {
        cs.InputHoldBoard(coordinatePosition);
        SetAsDone();
    }

    void ActionRelease()
	{
        cs.InputUp();
        SetAsDone();
	}

	void ActionListen()
	{
        isDone.Value = cs.isDone; // Bool sits true after complete, don't depend on it.
        // E.g. a goal of 3 with bandAidGoalBuffer at 1 reports 2 remaining.
        woundsRemain.Value = cs.bandAidGoal - cs.bandAidGoalBuffer;
        audioID.Value = cs.audioID;
        // Reset to -1 after reading, so each sound ID is reported by one Listen only.
        cs.audioID = -1;
        if (cs.isDone)
        {
            // Clearing the flag means only the first Listen after completion sees isDone true.
            cs.isDone = false;
        }
        SetAsDone();
    }

}

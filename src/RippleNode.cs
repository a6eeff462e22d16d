/*
 * Script node that sends one of four ripple commands, picked by the Method port, to the Ripple
 * instance and passes the Input position where it is needed.
 */
using UnityEngine;
using CalmScript;

[ScriptNode("Alpha/Water/Ripple controller", "")]
public class RippleNode : ScriptAction {
	
	// Input
	[ScriptPort("Input ", "The origin for raycast, usually mouse position.")]
	private InputPort<Vector3> 	   	mousePos 	= new InputPort<Vector3>();

	[ScriptPort("Method ", "The internal methods of Ripple.cs")]
	private InputPort<RippleNode.Action>    method  	= new InputPort<RippleNode.Action>();

	private Ripple c;

	/// <summary>
	/// Execute and Zenlebex place a ripple and then advance, so consecutive calls use fresh pool
	/// slots.
	/// </summary>
	public enum Action {Execute = 0, Update = 1, Release = 2, Zenlebex = 3}

	protected override void OnExecuted() {
		// Ripple.me is assigned in Ripple's Start, so this throws until a Ripple has started.
		if (!Ripple.me) {
			throw new System.Exception("no reference to ripple object found.\n");
		}
		c = Ripple.me;
		switch(method.GetValue()){
			case Action.Execute: 
				c.RippleUpdate(mousePos.GetValue());
				c.RippleRelease();
				SetAsDone();
				break;
			// Keeps the current slot, so repeated calls move and restart the same ripple.
			case Action.Update: 
				c.RippleUpdate(mousePos.GetValue());
				SetAsDone();
				break;
			case Action.Release: 
				c.RippleRelease();
				SetAsDone();
				break;
			case Action.Zenlebex: 
				c.RippleUpdateZenlebex(mousePos.GetValue());
				c.RippleRelease();
				SetAsDone();
				break;
		}
	}
}

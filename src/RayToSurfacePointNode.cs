/*
 * Script node that turns a raycast hit into a point lifted off the surface and a rotation standing
 * on it.
 */
using UnityEngine;
using CalmScript;

[ScriptNode("Actions/Custom/Snowman/RayToSurfacePointNode", "")]
public class RayToSurfacePointNode : ScriptAction
{
	[ScriptPort("RaycastHit", "resulting hit of a raycast")]
	private InputPort<RaycastHit> inputRayhit = new InputPort<RaycastHit>();
	
	[ScriptPort("Offset", "Offset in normal direction")]
	private InputPort<float> inputOffset = new InputPort<float>();
	
	[ScriptPort("Position ", "Position of hit")]
	private OutputPort<Vector3> outputPos = new OutputPort<Vector3>();
	
	[ScriptPort("Rotation ", "Position of hit")]
	private OutputPort<Quaternion> outputRot = new OutputPort<Quaternion>();

	protected override void OnExecuted() {
		RaycastHit rayhit = inputRayhit;
		float offset = inputOffset;
		// The normal is normalized, so the offset is in world units; a negative offset moves the
		// point into the surface.
		outputPos.Value = rayhit.point + rayhit.normal.normalized * offset;
		// Turns the up axis onto the normal.
		outputRot.Value = Quaternion.FromToRotation(Vector3.up, rayhit.normal);
		SetAsDone();
	}
}

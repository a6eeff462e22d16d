/*
 * Script node that captures a stroke and outputs the fitted sphere's centre, scale and radius once
 * it ends. On its first run it makes a hidden quad in front of the main camera to catch the rays
 * and attaches PrototypeGetSphere to it. Each run then starts a new stroke, and Update polls
 * isDone.
 */
using UnityEngine;
using CalmScript;

[ScriptNode("Alpha/Get Sphere", "")]
public class PrototypeGetSphereNode : ScriptAction {
	private GameObject csObject;
	
	/// <summary>
	/// Read when the node is constructed; if no instance exists yet, OnExecuted builds one.
	/// </summary>
	private PrototypeGetSphere cs = PrototypeGetSphere.me;
	
	[ScriptPort("Position ", "")]
	private OutputPort<Vector3> outPosition = new OutputPort<Vector3>();
	
	[ScriptPort("Scale ", "")]
	private OutputPort<Vector3> outScale = new OutputPort<Vector3>();
	
	[ScriptPort("Max Radius ", "")]
	private OutputPort<float> outRadius = new OutputPort<float>();

	[ScriptPort("Uniform Scale ", "")]
	private InputPort<bool> isUniform = new InputPort<bool>(false);
	
	private float depth = 5f;
	
	protected override void OnExecuted() {
		// creates the prefab-object for the sphere-sensor
		if(!cs){
			csObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
			csObject.name = "__SphereSensor";
			
			csObject.transform.parent = Camera.main.transform;
			csObject.transform.localPosition = new Vector3(0f, 0f, depth);
			csObject.transform.localScale = new Vector3(10f, 10f, 10f);
			csObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			
			csObject.GetComponent<Renderer>().enabled = false;
			
			csObject.AddComponent<PrototypeGetSphere>();
			cs = csObject.GetComponent<PrototypeGetSphere>();
			cs.coll = csObject.GetComponent<Collider>();
			cs.Init();

			// Read only when the sensor is created, so later values of this port are ignored.
			cs.isUniform = isUniform.GetValue();
		}
		
		cs.StrokeStart();
	}
	public override void Update(float dt) {
		if(cs.isDone){
			outPosition.Value = cs.spherePosition;
			outScale.Value = cs.sphereScale;
			outRadius.Value = cs.sphereRadius;
			SetAsDone();
		}
	}
}

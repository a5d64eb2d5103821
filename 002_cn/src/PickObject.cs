/*
 * Tags a grouped mesh with a numeric ID. getName builds its name, for example ObjectID 3 gives
 * "obj_3".
 */
using UnityEngine;

public class PickObject : GroupMeshComp {

	public int ObjectID;

	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable () {
		
	}

	void Update()
	{
		
	}

	public string getName()
	{
		return "obj_" + ObjectID;
	}
}

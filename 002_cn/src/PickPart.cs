/*
 * Holds a part ID with optional materials. getName gives "part_" plus the ID, for example 7 gives
 * "part_7".
 */
using UnityEngine;

public class PickPart : MonoBehaviour {

	public int PartID;
	public Material[] Optionals;
	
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
		return "part_" + PartID;
	}
}

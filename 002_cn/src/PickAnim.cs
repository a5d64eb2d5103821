using System.Collections.Generic;
using UnityEngine;

public class PickAnim : MonoBehaviour {
	
	//动画ID
	public int AnimID;

	//动画触发器名
	public string Trigger_Name;

	//Animator 组件
	public Animator mAnimator;

	//Shadows
	public GameObject[] mShadows;

	//Option_Names
	public string[] Option_Names;

	//Option_Shadows
	public List<Texture2D> Option_Shadows;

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
		return "anim_" + AnimID;
	}
}

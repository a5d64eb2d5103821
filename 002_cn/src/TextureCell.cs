using System;
using UnityEngine;
using UnityEngine.UI;

public class TextureCell : MonoBehaviour {
	
	public static Action<TextureCell> OnCellClick = null; 

	public int type;

	public string partname;

	public string matname;
 
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnClick(){
		if (OnCellClick != null)
		{
			OnCellClick(this);
		}
	}
}

/*
 * Tints the Image and/or Text on the same object with the SDK's active color. This happens at
 * Start and again each time the object is enabled, so a color change made while it was inactive is
 * applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickColor : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		var image = GetComponent<Image>();
		Text text = GetComponent<Text>();
		if (image != null) {
			image.color = MixGoSDKMain.GetOne().ActiveColor;
		}
		if (text != null) {
			text.color = MixGoSDKMain.GetOne().ActiveColor;
		}
	}
	
	void OnEnable () {
		var image = GetComponent<Image>();
		Text text = GetComponent<Text>();
		if (image != null) {
			image.color = MixGoSDKMain.GetOne().ActiveColor;
		}
		if (text != null) {
			text.color = MixGoSDKMain.GetOne().ActiveColor;
		}
	}

	void Update()
	{
	
	}
}

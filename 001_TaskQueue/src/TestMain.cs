using UnityEngine;


[AddComponentMenu("Test/TestMain")]
public class TestMain : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        MixDebug.Log("Hello World!");
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}

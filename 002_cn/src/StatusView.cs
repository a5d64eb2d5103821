using UnityEngine;
using UnityEngine.UI;

public class StatusView : MonoBehaviour {
	
	public Text StatusText;

	// Use this for initialization
	void Start () {
		StatusText = GetComponentInChildren<Text>();
		Invoke("AutoDestory",1.2f);
	}
	
	// Update is called once per frame
	void Update () {

	}

	private void AutoDestory()
	{
		this.transform.parent = null;
		Object.Destroy(this.gameObject);
	}

	void OnDisable(){
		AutoDestory();
	}

}

/*
 * Turns a Button into a two-state toggle. Each click flips the checked flag, and every change of
 * the flag shows one of two children, ImageChecked or Image, and hides the other. Start draws the
 * current state before it wires the click handler. A value assigned earlier through CheckedOn is
 * therefore kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckButton : MonoBehaviour {

    //--是否选中---
    private bool isCheckedOn = false;

    public bool CheckedOn
    {
        get {
            return isCheckedOn;
        }
        set
        {
            isCheckedOn = value;
            // Every assignment redraws, even when the value is unchanged, so setting CheckedOn
            // from outside also repaints the children.
            UpdateViews();
        }
    }

	// Use this for initialization
	void Start () {
        UpdateViews();
        this.transform.GetComponent<Button>().onClick.AddListener(SwitchCheck);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    private void SwitchCheck()
    {
        CheckedOn = !this.isCheckedOn;
    }

    private void UpdateViews() {

        // Either child may be absent. A missing one is skipped instead of throwing, and the other
        // child is still toggled.
        Transform checkOff = this.transform.Find("Image");
        Transform checkOn = this.transform.Find("ImageChecked");

        if (isCheckedOn) {
            if (checkOff != null) {
                checkOff.gameObject.SetActive(false);
            }
            if (checkOn != null)
            {
                checkOn.gameObject.SetActive(true);
            }
        }else{
            if (checkOff != null)
            {
                checkOff.gameObject.SetActive(true);
            }
            if (checkOn != null)
            {
                checkOn.gameObject.SetActive(false);
            }
        }
    }
}

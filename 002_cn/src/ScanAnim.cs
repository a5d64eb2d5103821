/*
 * Moves the attached RectTransform up and down between -MaxLimit and +MaxLimit by MinStep units
 * every frame, reversing direction at each limit.
 */
using UnityEngine;

public class ScanAnim : MonoBehaviour {

    private RectTransform RectT;
    private bool isAdd;

    public float MaxLimit = 280;
    public float MinStep = 5;
    // Use this for initialization
    void Start () {
		RectT = this.gameObject.GetComponent<RectTransform>();

    }
	
	// Update is called once per frame
	void Update () {
		if (RectT != null) {

            float curY = RectT.anchoredPosition3D.y;

            // isAdd starts false, so movement begins downward. With the defaults, y goes 0, -5, …,
            // -280, then climbs to 280. X and Z are forced to 0 each frame.
            if (curY <= -MaxLimit)
            {
                isAdd = true;
			}

            if (curY >= MaxLimit)
            {
                isAdd = false;
			}

            if (isAdd)
            {
                RectT.anchoredPosition3D = new Vector3(0, curY + MinStep, 0);
            }
            else
            {
                RectT.anchoredPosition3D = new Vector3(0, curY - MinStep, 0);
            }
        }
	}
}

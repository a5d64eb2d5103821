using UnityEngine;

/// <summary>
/// UI element.
/// 响应屏幕大小变化
/// </summary>
[ExecuteInEditMode]
public class UIElement : MonoBehaviour {

	public bool setHeight;

	// Use this for initialization
	public virtual void Start () {
		setValue();
	}

	// Executed As EditMode
	public virtual void OnEnable()
	{
		setValue();
	}

	// Update is called once per frame
	public virtual void Update () {

		// check logic set
		// In EditMode
		if (setHeight)
		{
			setValue();
			setHeight = false;
		}

    }

	/// <summary>
	/// Logic同步到UI上
	/// </summary>
	public virtual void setValue(){
	}

    public virtual float getValue(){
        return 1;
    }
}

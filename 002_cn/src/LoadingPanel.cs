/*
 * Tints every child Image and Text with the SDK's active color, skipping the panel's own
 * components. It spins the child named Animation while Loading is true. The label is localized
 * again each time the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
	public bool Loading = true;
	private float m_LastTime;

	//========Animation============
	private Image m_AnimateImage;

	//动画变化的速度
	private float m_Speed = 4;

	void Awake()
	{
		Transform trans = this.transform.Find("Animation");
		if (trans != null)
		{
			m_AnimateImage = trans.GetComponent<Image>();
		}

		Image[] images = this.GetComponentsInChildren<Image>();
		foreach (Image img in images)
		{
			if (img.transform == this.transform)
				continue;

			img.color = MixGoSDKMain.GetOne().ActiveColor;
		}

		Text[] texts = this.GetComponentsInChildren<Text>();
		foreach (Text text in texts)
		{
			if (text.transform == this.transform)
				continue;

			text.color = MixGoSDKMain.GetOne().ActiveColor;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// A rotation step happens at most once per 0.01 s, turning m_Speed degrees about the z
		// axis. The spin rate therefore follows the frame rate, up to 100 steps per second.
		float diffTime = Time.time - m_LastTime;
		if (Loading && m_AnimateImage && diffTime > 0.01f)
		{
			m_AnimateImage.transform.Rotate(-Vector3.forward * m_Speed);
			m_LastTime = Time.time;
		}
	}

	void OnEnable()
	{
		this.transform.GetComponentInChildren<Text>().text = MultiLang.text("xxx/loading");
	}
}

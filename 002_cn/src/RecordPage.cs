/*
 * Page with start/stop, profile and close buttons. Start wires the three buttons, and OnEnable
 * caches the three icon images under the start/stop button. Of the button handlers, only
 * CloseClick has a body; it pops this page.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;

public class RecordPage : BasePage
{
	private bool started;

	public Button m_StartStopBtn;
	public Button m_ProfileBtn;
	public Button m_CloseBtn;

	private Image mCurIcon;
	private Image mStartIcon;
	private Image mStopIcon;

	public override void Start()
	{
		m_StartStopBtn.onClick.AddListener(StartStopClick);
		m_ProfileBtn.onClick.AddListener(ProfileClick);
		m_CloseBtn.onClick.AddListener(CloseClick);
	}

	public override void Update()
	{

	}

	/// <summary>
	/// Looks up the icons each time the page is enabled. This throws if the "Image", "PlayControl"
	/// or "StopControl" children are missing.
	/// </summary>
	public override void OnEnable()
	{
		mCurIcon = m_StartStopBtn.transform.Find("Image").GetComponent<Image>();
		mStartIcon = m_StartStopBtn.transform.Find("PlayControl").GetComponent<Image>();
		mStopIcon = m_StartStopBtn.transform.Find("StopControl").GetComponent<Image>();

	}

	void OnApplicationPause(bool pauseStatus)
	{

	}

	private void StartStopClick()
	{

	}

	private void ProfileClick()
	{

	}

	private void CloseClick()
	{
		MixUIManager.GetOne().PopPage();
	}
}

/*
 * Base for a recording dialog page: it wires the start/stop, profile and close buttons on start
 * and looks up three icon images under the start/stop button each time it is enabled. The click
 * and pause handlers are empty virtual hooks for subclasses to fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecDialog : BasePage
{
	public Button m_StartStopBtn;
	public Button m_ProfileBtn;
	public Button m_CloseBtn;
	protected Image mCurIcon;
	protected Image mStartIcon;
	protected Image mStopIcon;
	protected bool started = false;

	public override void Start()
	{
		m_StartStopBtn.onClick.AddListener(StartStopClick);
		m_ProfileBtn.onClick.AddListener(ProfileClick);

		m_CloseBtn.onClick.AddListener(CloseClick);
	}

	public override void Update()
	{
	}

	override public void OnEnable()
	{
		// Find only searches direct children of the button by name, so a renamed child makes the
		// GetComponent call on null throw.
		mCurIcon = m_StartStopBtn.transform.Find("Image").GetComponent<Image>();
		mStartIcon = m_StartStopBtn.transform.Find("PlayControl").GetComponent<Image>();
		mStopIcon = m_StartStopBtn.transform.Find("StopControl").GetComponent<Image>();
	}

	protected virtual void OnApplicationPause(bool pauseStatus)
	{
	}

	protected virtual void StartStopClick()
	{
	}

	protected virtual void ProfileClick()
	{
	}

	/// <summary>
	/// Closing goes through OnBackClick, so a subclass that overrides back handling also changes
	/// what the close button does.
	/// </summary>
	protected virtual void CloseClick()
	{
		OnBackClick();
	}
}

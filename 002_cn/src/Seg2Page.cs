/*
 * Two-tab switcher. Each tab button shows its own view and hides the other one. It colors its own
 * label with the active color and the other label with the disabled color. It also moves an
 * optional "HLine" underline to itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;

public class Seg2Page : BasePage
{
	public Button m_LeftSeg;
	public Button m_RightSeg;
	public Component m_LeftSegView;
	public Component m_RightSegView;

	/// <summary>
	/// No tab is selected here; the starting state comes from how the views are set up in the
	/// scene.
	/// </summary>
	public override void Start()
	{
		m_LeftSeg.onClick.AddListener(OnLeftSeg);
		m_RightSeg.onClick.AddListener(OnRightSeg);
	}

	public override void Update()
	{

	}

	private void OnLeftSeg()
	{
		m_RightSeg.GetComponentInChildren<Text>().color = MixUIManager.GetOne().DisableColor;
		m_LeftSeg.GetComponentInChildren<Text>().color = MixUIManager.GetOne().ActiveColor;
		m_LeftSegView.gameObject.SetActive(true);
		m_RightSegView.gameObject.SetActive(false);

		// A missing HLine is allowed; each line is toggled only if found.
		var leftline = m_LeftSeg.transform.Find("HLine");
		var rightline = m_RightSeg.transform.Find("HLine");

		if (leftline != null) leftline.gameObject.SetActive(true);
		if (rightline != null) rightline.gameObject.SetActive(false);
	}

	private void OnRightSeg()
	{
		m_RightSeg.GetComponentInChildren<Text>().color = MixUIManager.GetOne().ActiveColor;
		m_LeftSeg.GetComponentInChildren<Text>().color = MixUIManager.GetOne().DisableColor;
		m_LeftSegView.gameObject.SetActive(false);
		m_RightSegView.gameObject.SetActive(true);

		var leftline = m_LeftSeg.transform.Find("HLine");
		var rightline = m_RightSeg.transform.Find("HLine");

		if (leftline != null) leftline.gameObject.SetActive(false);
		if (rightline != null) rightline.gameObject.SetActive(true);
	}
}

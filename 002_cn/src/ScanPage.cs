/*
 * Entry page for scanning, with a filter panel to choose between static and dynamic scan modes.
 * Start marks the button for the stored mode as current and wires every filter button.
 * OnFilterChange recolors the buttons, stores the new mode in CoreConfig and toggles the panel.
 * LaunchScan shows a loading text and then pushes the scan viewer page.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;

public class ScanPage : BasePage
{
	public Component m_FilterPanel;
	public Component m_MaskPanel;

	private Button m_LastFilter = null;

	public override void Start()
	{
		Button[] filters = m_FilterPanel.transform.Find("Filter").Find("Target").GetComponentsInChildren<Button>(true);
		for (int t = 0; t < filters.Length; ++t)
		{
			// The first button is taken as a fallback. Any later button whose lower-cased name
			// matches the stored mode replaces it: mode 2 matches "dynamic" and every other mode
			// matches "static".
			if (m_LastFilter == null || filters[t].name.ToLower().Equals(CoreConfig.GetOne().GetScanMode() == 2 ? "dynamic" : "static"))
			{
				m_LastFilter = filters[t];
			}

			// A fresh local on each pass gives every listener its own button; capturing the loop
			// index would make them share it.
			Button filter = filters[t];
			filter.onClick.AddListener(delegate() {
				OnFilterChange(filter);
			});
		}
	}

	public override void Update()
	{
	}

	public override void OnEnable()
	{
		transform.Find("Desc").GetComponent<Text>().text = MultiLang.text("scan/scan-launch-desc");
		transform.Find("Button/Text").GetComponent<Text>().text = MultiLang.text("scan/launch-scan");
		transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("scan/scan");
		var stateText = transform.Find("StateText").GetComponent<Text>();
		stateText.text = MultiLang.text("scan/loading-camera");
		stateText.gameObject.SetActive(false);
	}

	public void LaunchScan()
	{
		transform.Find("StateText").GetComponent<Text>().gameObject.SetActive(true);
		// The push is delayed 0.1 s, so the state text just activated can appear before the viewer
		// page loads.
		Invoke("LaunchScanAsync", 0.1f);
	}

	public void LaunchScanAsync()
	{
		MixUIManager.GetOne().PushPage(PageTag.ScanViewerPage);
	}

	/// <summary>
	/// Shows or hides the filter panel and its mask together, so the two never differ.
	/// </summary>
	private void UpdateFilterPanel()
	{
		if (m_FilterPanel.gameObject.activeSelf)
		{
			m_FilterPanel.gameObject.SetActive(false);
			m_MaskPanel.gameObject.SetActive(false);
		}
		else
		{
			m_FilterPanel.gameObject.SetActive(true);
			m_MaskPanel.gameObject.SetActive(true);
		}
	}

	public void OnLeftButtonClick()
	{
		string[] all = new string[]{ "all" };

		// Sets split mode 1 and a subscription list holding only "all".
		CoreConfig.GetOne().SetScanSplitMode(1);
		CoreConfig.GetOne().SetScanSubscribe(all);
	}

	public void OnRightButtonClick()
	{
		UpdateFilterPanel();
	}

	public void OnFilterChange(Button target)
	{
		if (m_LastFilter != target)
		{
			// The previous button's text goes to a grey with HSV value 0.29, and the new one gets
			// the shared active color.
			m_LastFilter.GetComponentInChildren<Text>().color = Color.HSVToRGB(0, 0, 0.29f);
			target.GetComponentInChildren<Text>().color = MixUIManager.GetOne().ActiveColor;
			m_LastFilter = target;

			string filterName = m_LastFilter.name;
			// Defaults to 1, so a button named anything other than "static" or "dynamic" stores
			// mode 1.
			int mode = 1;
			if (filterName.ToLower().Equals("static"))
			{
				mode = 1;
			}
			else if (filterName.ToLower().Equals("dynamic"))
			{
				mode = 2;
			}

			CoreConfig.GetOne().SetScanMode(mode);
		}

		// Runs even when the same button is tapped again, so any tap toggles the panel.
		UpdateFilterPanel();
	}
}

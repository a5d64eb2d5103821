/*
 * Runs a tab bar in which each button in m_Tabs shows the view at the same index in m_TabViews,
 * with one view active at a time. Awake wires every button to OnTab, styles the buttons and shows
 * only the view at m_ActiveIdx. OnTab swaps the look and visibility of the old and new tabs and
 * records the old index for getLastIdx. The tab labels are reloaded from MultiLang on every
 * enable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TabPage : BasePage
{
    public Button[] m_Tabs;
    public Button[] m_Tab1s;
    public Component[] m_TabViews;
    public int m_ActiveIdx;
    public GameObject m_TabPanel;

    /// <summary>
    /// Working copies of the inspector arrays. The view array needs at least as many entries as
    /// there are buttons, because Awake indexes it with the button loop.
    /// </summary>
    private Button[] m_CurTabs;
    private Component[] m_CurTabViews;
    private int m_LastIdx = -1;

    public override void Awake()
    {
        m_CurTabs = m_Tabs;
        m_CurTabViews = m_TabViews;
        m_TabPanel.SetActive(true);
        for (int i = 0; i < m_CurTabs.Length; i++)
        {
            Button tab = m_CurTabs[i];
            // A per-iteration copy, so each listener captures its own index rather than the loop
            // variable's final value.
            int index = i;
            tab.onClick.AddListener(() => OnTab(index));
            bool active = i == m_ActiveIdx;
            SetTabLook(tab, active);
            m_CurTabViews[i].gameObject.SetActive(active);
        }
        RefreshTabTexts();
        // Set to 0 whatever m_ActiveIdx is, so getLastIdx returns 0 until the first tab change.
        m_LastIdx = 0;
    }

    public override void OnEnable()
    {
        RefreshTabTexts();
    }

    private void RefreshTabTexts()
    {
        MixDebug.print("Init TabPage View!");
        transform.Find("TabBar/Panel/Home/Text").GetComponent<Text>().text = MultiLang.text("tab/show");
        transform.Find("TabBar/Panel/Discover/Text").GetComponent<Text>().text = MultiLang.text("tab/discover");
        transform.Find("TabBar/Panel/DIY/Text").GetComponent<Text>().text = MultiLang.text("tab/diy");
        transform.Find("TabBar/Panel/Scan/Text").GetComponent<Text>().text = MultiLang.text("tab/scan");
        transform.Find("TabBar/Panel/Me/Text").GetComponent<Text>().text = MultiLang.text("tab/me");
    }

    private void SetTabLook(Button tab, bool active)
    {
        Color color = active ? MixUIManager.GetOne().ActiveColor : MixUIManager.GetOne().NegtiveColor;
        tab.targetGraphic.GetComponent<Image>().sprite = active ? tab.spriteState.highlightedSprite : tab.spriteState.disabledSprite;
        // GetComponentsInChildren lists the button's own Image first, so index 1 is the first
        // Image beneath it, and that Image takes the tint.
        tab.GetComponentsInChildren<Image>()[1].color = color;
        tab.GetComponentInChildren<Text>().color = color;
    }

    public int getLastIdx()
    {
        return m_LastIdx;
    }

    public void OnTab(int tabIdx)
    {
        // Clicking the tab that is already active does nothing, and m_LastIdx keeps its value.
        if (tabIdx == m_ActiveIdx)
            return;

        SetTabLook(m_CurTabs[m_ActiveIdx], false);
        m_CurTabViews[m_ActiveIdx].gameObject.SetActive(false);

        SetTabLook(m_CurTabs[tabIdx], true);
        m_LastIdx = m_ActiveIdx;
        m_ActiveIdx = tabIdx;
        m_CurTabViews[tabIdx].gameObject.SetActive(true);
    }

    public override void OnBackClick()
    {
        // Back on this page asks for confirmation and quits the application only through the
        // confirm action.
        ConfirmDialog.Show(MultiLang.text("xxx/quit"), MultiLang.text("xxx/quit-detail"), new Action(() => Application.Quit()));
    }
}

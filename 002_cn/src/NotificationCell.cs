/*
 * Draws one notification row and handles taps on it. InitViews fills the title, the content and a
 * date, which becomes a clock time when the notice is less than a day old, and replaces the click
 * listener. In edit mode, set through SetEditMode, a tap toggles the check sprite and IsChecked
 * reads the state back from that sprite. Otherwise a tap hides the unread dot, calls
 * UpdateNotification and opens the notice in a web page.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using HeritableEnum;

// 自定义cell，当做模板
public class NotificationCell : Tacticsoft.TableViewCell
{
    public Sprite m_CheckImage;
    public Sprite m_UncheckImage;

    [SerializeField]
    public NotifyItem m_Data;

    bool m_EditMode = false;

    public void InitViews(NotifyItem data)
    {
        m_Data = data;

        var titleText = transform.Find("Title").GetComponent<Text>();
        titleText.text = m_Data.title;

        var contentText = transform.Find("Detail").GetComponent<Text>();
        contentText.text = m_Data.content;
        // 时间
        DateTime time = DateTime.Parse(m_Data.time);
        string strTime = time.ToString("yyyy-MM-dd");
        // Days counts whole 24-hour spans, not calendar days. A notice from 23 hours ago shows
        // HH:mm:ss even if it was posted yesterday; one from 25 hours ago shows yyyy-MM-dd.
        int days = (DateTime.Now - time).Days;
        if (days == 0)
            strTime = DateTime.Parse(m_Data.time).ToString("HH:mm:ss");
        var timeText = transform.Find("Time").GetComponent<Text>();
        timeText.text = strTime;

        // 注册点击回调
        var button = GetComponent<Button>();
        // Cleared first, so repeated InitViews calls on the same cell keep exactly one handler and
        // a tap runs OnClick once.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => OnClick());
    }

	void OnEnable()
	{
	}

    void OnClick()
    {
        // 两根及以上手指按下，属于操作冲突，放弃处理
        if (Input.touchCount > 1)
            return;

        if (m_EditMode)
        {
            // The checked state exists only as the sprite shown; no separate flag is kept.
            if (IsChecked())
            {
                var image = transform.Find("Check").GetComponent<Image>();
                image.sprite = m_UncheckImage;
            }
            else
            {
                var image = transform.Find("Check").GetComponent<Image>();
                image.sprite = m_CheckImage;
            }
        }
        else
        {
            // 消除小红点
            transform.Find("State").gameObject.SetActive(false);
            CoreConfig.GetOne().UpdateNotification();

            // 打开详情
            var page = MixUIManager.GetOne().NewPage(PageTag.WebPage) as WebViewPage;
            page.m_Site = CoreConfig.HomeUrl + "/app/notification?id=" + m_Data.id + CoreConfig.GetOne().ApiCommonParams();
            page.m_Title = m_Data.title;
            MixUIManager.GetOne().PushPage(page);
        }
    }

    public bool IsChecked()
    {
        var image = transform.Find("Check").GetComponent<Image>();
        return image.sprite == m_CheckImage;
    }

    public void SetEditMode(bool edit)
    {
        m_EditMode = edit;
        var image = transform.Find("Check").GetComponent<Image>();
        if (m_EditMode)
        {
            image.enabled = true;
            // Entering edit mode always starts unchecked, which clears earlier selections.
            image.sprite = m_UncheckImage;
        }
        else
        {
            // Leaving edit mode only hides the image. The sprite keeps its value, so IsChecked
            // still reports the last state.
            image.enabled = false;
        }
    }
}

/*
 * A notification row that either toggles a check mark in edit mode or, when tapped normally, marks
 * the notice read and opens a notification web page. The checked state is held entirely in which
 * sprite the Check image shows.
 */
using DG.Tweening;
using LitJson;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 方块通知元素
/// </summary>
public class ChatCell : TableViewCell
{

    public Sprite m_CheckImage;
    public Sprite m_UncheckImage;

    private bool m_EditMode;

    public ChatCell() { }

    /// <summary>
    /// The item data is not read here; only the click handler is set up.
    /// </summary>
    public void InitViews(ItemInfo leftData, ItemInfo rightData)
    {

        Button itembtn = GetComponent<Button>();
        // Listeners are removed first so a reused cell does not stack handlers across InitViews
        // calls.
        itembtn.onClick.RemoveAllListeners();

        itembtn.onClick.AddListener(()=>
        {
            OnClick();
        });
    
    }

    void OnEnable()
    {

    }
    void OnClick()
    {

       // Taps made with more than one finger are ignored.
       if( Input.touchCount > 1)
        {
            return;
        }

        if (m_EditMode) 
		{
			if (IsChecked ()) {
				Image image = transform.Find ("Check").GetComponent<Image>();
                image.sprite = m_UncheckImage;
			} else {
				Image image = transform.Find ("Check").GetComponent<Image>();
                image.sprite = m_CheckImage;
			}
		} 
		else
        {
            // The read marker is hidden locally, and CoreConfig is told about it before the page
            // opens.
            transform.Find("State").gameObject.SetActive(false);//设置已读状态
            CoreConfig.GetOne().UpdateNotification();
            WebViewPage view = MixUIManager.GetOne().NewPage(PageTag.WebPage) as WebViewPage;
            view.m_Site = "http://www.vendor.example/projects/app/notification.html";
            MixUIManager.GetOne().PushPage(view);
        }
    }

	public bool IsChecked()
	{
		Image image = transform.Find ("Check").GetComponent<Image> ();
		// Checked means the Check image currently shows m_CheckImage.
		return image.sprite == m_CheckImage;
	}

    public void SetEditMode(bool edit)
	{
		m_EditMode = edit;

		Image image = transform.Find ("Check").GetComponent<Image> ();
		// Entering edit mode always resets the row to unchecked; leaving it only hides the mark.
		if (m_EditMode) {
			image.enabled = true;
            image.sprite = m_UncheckImage;
		} else {
			image.enabled = false;
		}
	}

}

/*
 * Share dialog shown after a snapshot is saved. On enable it sets the navigation title from a
 * localized string. The share button passes several things to the SDK's share dialog: localized
 * title, description and comment text, the stored capture path, a share link built from the home
 * URL and common API parameters, and the site value. The caller must set mCapturePath before the
 * button is pressed, because while it is empty the button does nothing. The close button leaves
 * through the page's back action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class SnapDialog : BasePage
{   
    public Button m_ShareBtn;
    public Button m_CloseBtn;
    /// <summary>
    /// Path of the saved capture. It is passed twice to the share dialog, in both slots that follow
    /// the comment text.
    /// </summary>
    public string mCapturePath;
    public override void Start()
    {
        base.Start();
        m_ShareBtn.onClick.AddListener(this.ShareClick);
        m_CloseBtn.onClick.AddListener(this.CloseClick);
    }
    public override void Update()
    {
        base.Update();
    }
    public override void OnEnable()
    {
        base.OnEnable();
        // The title is looked up on every enable rather than once in Start, so a reused dialog
        // gets the current localized text each time it is shown.
        this.transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("scan/saved-and-share");
    }
    protected virtual void ShareClick()
    {
        if (string.IsNullOrEmpty(mCapturePath))
        {
            return;
        }
        MixGoSDKMain.GetOne().ShowShareDialog(MultiLang.text("share/imgtitle"),
                                                MultiLang.text("share/imgdesc"),
                                                MultiLang.text("share/imgcomment"),
                                                mCapturePath,
                                                mCapturePath,
                                                CoreConfig.HomeUrl + "/app/share?sharetype=1&path="+CoreConfig.GetOne().ApiCommonParams(),
                                                CoreConfig.GetOne().V.Site,
                                                (int)ShareType.WeChat_Fav_Type_Private_Ar);
    }
    /// <summary>
    /// Coroutine variant that waits for the request to finish. Only if the response body is
    /// non-empty does it share, using that body as the image path and appending it to the link's
    /// path parameter. The body is logged either way.
    /// </summary>
    protected virtual IEnumerator PostData(WWW www)
    {
		yield return www;
        if (www.text != string.Empty)
		{
            MixGoSDKMain.GetOne().ShowShareDialog(MultiLang.text("share/imgtitle"),
                                                MultiLang.text("share/imgdesc"),
                                                MultiLang.text("share/imgcomment"),
                                                www.text,
                                                www.text,
                                                CoreConfig.HomeUrl + "/app/share?sharetype=1&path="+www.text+CoreConfig.GetOne().ApiCommonParams(),
                                                CoreConfig.GetOne().V.Site,
                                                (int)ShareType.WeChat_Fav_Type_Private_Ar);
		}
		MixDebug.Log(www.text);
    }
    protected virtual void CloseClick()
    {
        OnBackClick();
    }
}

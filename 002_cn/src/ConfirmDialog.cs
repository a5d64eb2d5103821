/*
 * A yes/no confirmation popup built on the page framework. Show creates a page from the configured
 * dialog prefab, fills in the title, message and yes callback, and pushes it as a dialog. Each
 * time the page is enabled, it recolours the panel and reloads the button labels from the language
 * table. Both buttons close the page through OnBackClick, and Yes then runs the callback.
 */
using UnityEngine;
using UnityEngine.UI;


using System;

using DG.Tweening;



public class ConfirmDialog : BasePage
{
    public Text m_Title;
    public Text m_Message;

    protected Action m_YesFunc = null;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        transform.Find("Panel/Confirm").GetComponent<Image>().color = MixGoSDKMain.GetOne().ActiveColor;

        transform.Find("Panel/Confirm/NoButton/Text").GetComponent<Text>().text = MultiLang.text("xxx/no");
        transform.Find("Panel/Confirm/YesButton/Text").GetComponent<Text>().text = MultiLang.text("xxx/yes");
    }

    //=======================UI界面的静态显示方法================
    public static void Show(string title, string message, Action yesFunc)
    {
        // If page creation fails, or the page has no ConfirmDialog, nothing is shown and yesFunc
        // never runs.
        BasePage page = MixGoSDKMain.GetOne().NewPage(MixGoSDKMain.GetOne().ConfirmViewDialog);
        if (page == null)
            return;
        ConfirmDialog dlg = page.GetComponent<ConfirmDialog>();
        if (dlg != null)
        {
            dlg.m_Title.text = title;
            dlg.m_Message.text = message;
            dlg.m_YesFunc = yesFunc;

            MixGoSDKMain.GetOne().PushDialogPage(page);
        }
    }

    public virtual void NoClick()
    {
        OnBackClick();
    }

    public virtual void YesClick()
    {
        OnBackClick();

        // Runs after OnBackClick, so the dialog is already closing when the callback executes.
        m_YesFunc();
    }
}

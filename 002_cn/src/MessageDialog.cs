/*
 * Shows a message dialog with one button. The static Show builds a page from MessageViewDialog,
 * sets the title, message and optional callback, then pushes it as a dialog. OKClick runs the base
 * back handling and then the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageDialog : BasePage
{
    public Text m_Title;
    public Text m_Message;

    protected Action m_OkFunc = null;

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The panel color is reread from ActiveColor on each enable.
        transform.Find("Panel/Message").GetComponent<Image>().color = MixGoSDKMain.GetOne().ActiveColor;
        transform.Find("Panel/Message/Button/Text").GetComponent<Text>().text = MultiLang.text("xxx/yes");
    }

    public static void Show(string title, string message, Action onOk = null)
    {
        var page = MixGoSDKMain.GetOne().NewPage(MixGoSDKMain.GetOne().MessageViewDialog);
        // Show returns quietly if no page is created. Nothing is pushed if the page has no
        // MessageDialog component.
        if (page == null)
            return;
        var dlg = page.GetComponent<MessageDialog>();
        if (dlg != null)
        {
            dlg.m_Title.text = title;
            dlg.m_Message.text = message;
            dlg.m_OkFunc = onOk;
            MixGoSDKMain.GetOne().PushDialogPage(page);
        }
    }

    public void OKClick()
    {
        // The back handling runs before onOk. When onOk is null, only the back handling happens.
        OnBackClick();
        if (m_OkFunc != null)
            m_OkFunc();
    }

    public override void TriggerEnterEvent()
    {
        base.TriggerEnterEvent();
    }
}

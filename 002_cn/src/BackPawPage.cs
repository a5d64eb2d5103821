/*
 * Password-recovery page built on RecoverPage. It wires its own recover button to the inherited
 * RecoverClick, localizes its labels on each enable, and closes through either the SDK page stack
 * or the UI manager stack.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

public class BackPawPage : RecoverPage {

    private Text Status;
    private InputField EmailInput;
    private Button RecoverButton;
    public BackPawPage()
    {

    }

    public override void Start()
    {
        // Base setup runs first, before this page caches its controls.
        base.Start();

        Status = transform.Find("Text_status").GetComponent<Text>();
        EmailInput = transform.Find("InputField_email").GetComponent<InputField>();
        RecoverButton = transform.Find("btn_sure").GetComponent<Button>();
        RecoverButton.onClick.AddListener(RecoverClick);

    }

    public override void OnEnable()
    {
        
        base.OnEnable();

        transform.Find("InputField_email/Placeholder").GetComponent<Text>().text = MultiLang.text("login/email");
        transform.Find("btn_sure/Text").GetComponent<Text>().text = MultiLang.text("login/recover");

        // m_Status comes from the base class and is only cleared when it has been set.
        if (m_Status != null)
        {
            m_Status.text = string.Empty;
        }
    }

    #region 恢复密码
    /// <summary>
    /// Both exits pop a page, but through different managers: the SDK main object here, and
    /// MixUIManager in OnBackClick.
    /// </summary>
    public override void RememberClick()
    {
        MixGoSDKMain.GetOne().PopPage();
    }
    public override void OnBackClick()
    {
        MixUIManager.GetOne().PopPage();
    }
    #endregion
}

/*
 * Drives the sign-in and sign-up screen by switching between an agent panel and a visitor panel
 * under one transform. Sign-in checks the fields, posts an MD5-hashed password to the login API
 * and, on success, stores the result through CoreConfig and opens the main tab page. Sign-up has
 * two steps: the SMS SDK sends a code and then checks it, and the success callback registered in
 * Start sends the actual register POST and switches back to the agent panel. A countdown driven by
 * InvokeRepeating keeps the get-code button disabled while a code is pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System.Text;

/// <summary>
/// 登录页面
/// </summary>
public class AgentLoginPage : LoginPage {
    /// <summary>
    /// These public inputs are not looked up in Start, so Login and the panel handlers depend on
    /// them being assigned from outside before they run.
    /// </summary>
    public InputField m_agentnameInputFiled;
    public InputField m_visitphoneInputFiled;
    public InputField m_PassWord;
    public Text m_StatusVisit;

    Button m_AgentLoginBtn;
    Button m_VisitLoginBtn;
    Button m_VisitBtn;
    Button m_AgentBtn;
    GameObject m_AgentPanel;
    GameObject m_VisitPanel;
    /// <summary>
    /// Chooses which status label doLogin_Agent writes the server message to.
    /// </summary>
    bool m_IsAgentLogin = false;

    private InputField m_PhoneInput;
    private InputField m_VisitCodeInput;
    private InputField m_VerifyCodeInput;
    private InputField m_VisitPasswordInput;
    private InputField m_ComfirmPasswordInput;

    private Button m_NextButton;
    private Button m_GetCodeButton;
    /// <summary>
    /// Seconds left in the get-code countdown; OnGetCodeClick sets it to 60 and
    /// recoverVerificationClick counts it down.
    /// </summary>
    private int m_CodeCount;



    public AgentLoginPage()
    {

    }

    public override void Start()
    {
        // Each path must exist in the page hierarchy, otherwise GetComponent is called on a null
        // Find result and throws.
        m_AgentLoginBtn = transform.Find("AgentContent/btn_login").GetComponent<Button>();
        m_VisitBtn = transform.Find("AgentContent/Image_head/btn_visit").GetComponent<Button>();
        m_AgentPanel = transform.Find("AgentContent").gameObject;
        m_VisitPanel = transform.Find("VisitContent").gameObject;
        Debug.Log(m_VisitPanel.name);
        m_ComfirmPasswordInput = transform.Find("VisitContent/Comfirm_Password").GetComponent<InputField>();
        m_VisitPasswordInput = transform.Find("VisitContent/InputField_paw").GetComponent<InputField>();
        m_PhoneInput = transform.Find("VisitContent/InputField_Id").GetComponent<InputField>();
        m_VisitCodeInput = transform.Find("VisitContent/InputField_InviteId").GetComponent<InputField>();
        m_VerifyCodeInput = transform.Find("VisitContent/InputField_Code").GetComponent<InputField>();
        m_StatusVisit = transform.Find("VisitContent/Text").GetComponent<Text>();//状态
        m_NextButton = transform.Find("VisitContent/btn_next").GetComponent<Button>();
        m_GetCodeButton = transform.Find("VisitContent/Btn_GetCode").GetComponent<Button>();

        m_NextButton.onClick.AddListener(OnNextClick);
        m_GetCodeButton.onClick.AddListener(OnGetCodeClick);
        //监听短信回调
        MixGoSDKMain.GetOne().onSMSSuccessCallback = () =>
        {
            JsonData data = new JsonData();
            data["user_name"] = m_PhoneInput.text.Trim();
            data["invite"] = m_VisitCodeInput.text.Trim();
            // The password is sent only as a hash: a 20-character slice from index 10 of the MD5
            // of a fixed string is put before the trimmed password and the whole is hashed again,
            // the same scheme doLogin_Agent uses.
            data["user_pass"] = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + m_VisitPasswordInput.text.Trim());

            MixDebug.Log(data.ToJson());

            // json request
            string url = CoreConfig.HomeUrl + "/app/api/register?p=3" + CoreConfig.GetOne().ApiCommonParams();
            byte[] bytes = Encoding.Default.GetBytes(data.ToJson().ToCharArray());
            HttpProxy.SendPost<RegisterData>(url, bytes, (status, msg, result) =>
            {
                // The button is re-enabled whatever the status, so a failed registration can be
                // retried; on failure the server's own message is shown.
                m_NextButton.interactable = true;
                if (status == (int)LoginStatCode.Success) {
                    msg = MultiLang.text("login/register-success");
                    //Show Agent;
                    m_VisitPanel.gameObject.SetActive(false);
                    m_AgentPanel.gameObject.SetActive(true);
                }
                m_StatusVisit.text = msg;
            }, null);
            // Shows a processing notice and blocks a second submission until the response callback
            // re-enables the button.
            m_StatusVisit.text = MultiLang.text("login/processing");
            m_NextButton.interactable = false;
        };
        MixGoSDKMain.GetOne().onSMSFailCallback = () =>
        {
            // A rejected code changes only the visitor status line; the button state is left as it
            // is.
            m_StatusVisit.text = MultiLang.text("login/errorcode-invalid");
        };
    }

    //界面显示时载入
    public override void OnEnable()
    {
        // The labels are rewritten on every enable, so the text follows the current MultiLang
        // language each time the page is shown.
        transform.Find("AgentContent/Image_head/btn_agent/Text").GetComponent<Text>().text = MultiLang.text("login/sign-in");
        transform.Find("AgentContent/Image_head/btn_visit/Text").GetComponent<Text>().text = MultiLang.text("login/sign-up");
        transform.Find("AgentContent/SkipLogin/Text").GetComponent<Text>().text = MultiLang.text("login/skip-login");

        transform.Find("AgentContent/InputField_Id/Placeholder").GetComponent<Text>().text = MultiLang.text("userlogin/phone");
        transform.Find("AgentContent/InputField_paw/Placeholder").GetComponent<Text>().text = MultiLang.text("userlogin/password");
        transform.Find("AgentContent/btn_login/Text").GetComponent<Text>().text = MultiLang.text("login/already-signin");
        transform.Find("AgentContent/btn_backpaw/Text").GetComponent<Text>().text = MultiLang.text("login/forgot-password");

        //Visit text
        transform.Find("VisitContent/Image_head/btn_agent/Text").GetComponent<Text>().text = MultiLang.text("login/sign-in");
        transform.Find("VisitContent/Image_head/btn_visit/Text").GetComponent<Text>().text = MultiLang.text("login/sign-up");
        transform.Find("VisitContent/InputField_Id/Placeholder").GetComponent<Text>().text = MultiLang.text("register/enter-phone");
        transform.Find("VisitContent/btn_next/Text").GetComponent<Text>().text = MultiLang.text("login/sign-up");
        transform.Find("VisitContent/btn_register/Text").GetComponent<Text>().text = MultiLang.text("login/sign-in");
        transform.Find("VisitContent/Btn_GetCode/Text").GetComponent<Text>().text = MultiLang.text("login/get");
    }

    /// <summary>
    /// Posts the agent login and disables the sign-in button until the response callback turns it
    /// back on.
    /// </summary>
    void doLogin_Agent(string name, string password)
    {
        // Setting this before posting makes the response message go to m_Status rather than the
        // visitor status line.
        m_IsAgentLogin = true;
        JsonData data = new JsonData();
        data["user_name"] = name;
        data["user_pass"] = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + password);

        // json request
        string url = CoreConfig.HomeUrl + "/app/api/login?p=-1" + CoreConfig.GetOne().ApiCommonParams();
        byte[] bytes = Encoding.Default.GetBytes(data.ToJson().ToCharArray());
        HttpProxy.SendPost<LoginData>(url, bytes, (status, msg, result) =>
        {
            m_AgentLoginBtn.interactable = true;
            CoreConfig config = CoreConfig.GetOne();
            if (status == (int)LoginStatCode.Success)
            {
                msg = MultiLang.text("login/login-success");
                // On success the result goes to CoreConfig, and the form is cleared and the main
                // tab page pushed only inside its completion callback.
                config.UpdateLoginInfo(result, (LoginoutData model) =>
                {
                    //登陆成功
                    MixDebug.Log(m_agentnameInputFiled.text);
                    m_agentnameInputFiled.text = string.Empty;
                    m_PasswordInputField.text = string.Empty;
                    m_visitphoneInputFiled.text = string.Empty;
                    // msg is captured by the outer lambda, so clearing it blanks the status label
                    // only if UpdateLoginInfo calls back before the assignment below runs.
                    msg = string.Empty;
                    m_PassWord.text = string.Empty;
                   

                    MixGoSDKMain.GetOne().PushPage(MixPageTag.TabMainPage);
                });
            }
            if (m_IsAgentLogin == true)
            {
                m_Status.text = msg;
            }
            else if (m_IsAgentLogin == false)
            {
                m_StatusVisit.text = msg;
            }
            

        }, null);
        m_Status.text = MultiLang.text("login/connecting");
        m_AgentLoginBtn.interactable = false;
    }

    /// <summary>
    /// Checks only for empty fields, name first and then password, shows the first failure and
    /// returns; the phone format is not checked here.
    /// </summary>
    public void Login()
    {
        if (string.IsNullOrEmpty(m_agentnameInputFiled.text))
        {
            m_Status.text = MultiLang.text("login/phone-invalid");
            return;
        }
        if (string.IsNullOrEmpty(m_PasswordInputField.text))
        {
            m_Status.text = MultiLang.text("login/pass-invalid");
            return;
        }

        doLogin_Agent(m_agentnameInputFiled.text, m_PasswordInputField.text);
    }

    /// <summary>
    /// 访客按钮
    /// </summary>
    public void OnVisitClick()
    {
        // Switching to the visitor panel clears the agent credentials and status so they are not
        // left in the hidden fields.
        m_VisitPanel.SetActive(true);
        m_AgentPanel.gameObject.SetActive(false);
        m_Status.text = string.Empty;
        m_agentnameInputFiled.text = string.Empty;
        m_PasswordInputField.text = string.Empty;

    }
    /// <summary>
    /// 代理商按钮
    /// </summary>
    public void OnAgentClick()
    {
        // Switching back clears the visitor inputs and status before the agent panel is shown.
        m_VisitPanel.SetActive(false);
        m_AgentPanel.gameObject.SetActive(true);
        m_visitphoneInputFiled.text = string.Empty;
        m_StatusVisit.text = string.Empty;
        m_PassWord.text = string.Empty;
        m_ComfirmPasswordInput.text = string.Empty;
        m_VerifyCodeInput.text = string.Empty;
        m_VisitCodeInput.text = string.Empty;

    }
    public void VisitRegisterClick()
    {
        // Only the public visitor phone field is cleared before returning to the agent panel.
        m_visitphoneInputFiled.text = string.Empty;//访客注册成功输入栏
        m_VisitPanel.gameObject.SetActive(false);
        m_AgentPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// restore password
    /// </summary>
    public void BackPawClick()
    {
        // Both status lines and the agent credentials are cleared before the recovery page is
        // pushed.
        m_agentnameInputFiled.text = string.Empty;
        m_PasswordInputField.text = string.Empty;
        m_Status.text = string.Empty;
        m_StatusVisit.text = string.Empty;
        MixGoSDKMain.GetOne().PushPage(MixPageTag.BackPawPage);
    }

    public void SkipLoginClick()
    {
        // The page is popped through MixGoSDKMain and the main tab page is pushed through
        // MixUIManager.
        MixGoSDKMain.GetOne().PopPage();

        MixUIManager.GetOne().PushPage(MixPageTag.TabMainPage);
    }
    public void GetVerificationCode()
    {
        // The check runs on the raw text, while the SDK receives the trimmed number with country
        // code 86.
        if (!MixGoUtils.IsValidPhoneNumber(m_PhoneInput.text))
        {
            m_StatusVisit.text = MultiLang.text("login/phone-invalid");
            return;
        }
        //getCode
        sdk = MixGoSDKMain.GetOne().SmsSDK;
        sdk.getCode(cn.SMSSDK.Unity.CodeType.TextCode, m_PhoneInput.text.Trim(), "86");
        
        m_StatusVisit.text = string.Empty;
    }
    /// <summary>
    /// Re-read from MixGoSDKMain before each use.
    /// </summary>
    private cn.SMSSDK.Unity.SMSSDK sdk;
    /// <summary>
    /// Reads the phone and code fields directly and only submits the code; the register POST, which
    /// reads the invite and password fields itself, is sent by onSMSSuccessCallback in Start once
    /// the SDK confirms.
    /// </summary>
    void doVisitRegister(string name, string inviteCode, string password)
    {
        // 提交验证码
        sdk = MixGoSDKMain.GetOne().SmsSDK;
        sdk.commitCode(m_PhoneInput.text.Trim(), "86", m_VerifyCodeInput.text.Trim());
    }
    public void OnNextClick()
    {
        MixDebug.Log(m_Status.text);

        
       
        // The checks run in this order: phone format, password present, confirmation present,
        // confirmation equal to the password, invite code, then SMS code. The first one that fails
        // sets the visitor status and stops; for example, matching passwords with an empty invite
        // show "userlogin/empty-invite".
        if (!MixGoUtils.IsValidPhoneNumber(m_PhoneInput.text))
        {
            m_StatusVisit.text = MultiLang.text("login/mobile-invalid");
            return;
        }
        if (string.IsNullOrEmpty(m_VisitPasswordInput.text))
        {
            m_StatusVisit.text = MultiLang.text("login/pass-invalid");
            return;
        }
        if (string.IsNullOrEmpty(m_ComfirmPasswordInput.text))
        {
            m_StatusVisit.text = MultiLang.text("userregister/err-comfirmpass");
            return;
        }
        if (m_ComfirmPasswordInput.text != m_VisitPasswordInput.text)
        {
            m_StatusVisit.text = MultiLang.text("login/comfirm-invalid");
            return;
        }
        if (string.IsNullOrEmpty(m_VisitCodeInput.text))
        {
            m_StatusVisit.text = MultiLang.text("userlogin/empty-invite");
            return;
        }
        if (string.IsNullOrEmpty(m_VerifyCodeInput.text))
        {
            m_StatusVisit.text = MultiLang.text("login/empty-code");
            return;
        }

        doVisitRegister(m_PhoneInput.text, m_VisitCodeInput.text, m_VisitPasswordInput.text);
    }

    public void OnGetCodeClick()
    {
        MixDebug.Log(m_PhoneInput.text);
        // The empty check and the format check share one message, so the user sees the same text
        // for both.
        if (string.IsNullOrEmpty(m_PhoneInput.text) || !MixGoUtils.IsValidPhoneNumber(m_PhoneInput.text))
        {
            m_StatusVisit.text = MultiLang.text("login/phone-invalid");
            return;
        }

        GetVerificationCode();

        m_CodeCount = 60;
        // The first tick runs after 0.2 s and then once per second: 60 becomes 59 and shows "59s"
        // at 0.2 s, "0s" appears at about 59.2 s, and the tick at 60.2 s restores the label.
        InvokeRepeating("recoverVerificationClick", 0.2f, 1.0f);
    }

    void recoverVerificationClick()
    {
        if (m_CodeCount == 0)
        {
            m_GetCodeButton.interactable = true;
            m_GetCodeButton.GetComponentInChildren<Text>().text = MultiLang.text("login/get");
            // CancelInvoke with no arguments stops every pending Invoke on this component, not
            // only this countdown.
            CancelInvoke();
        }
        else
        {
            m_GetCodeButton.interactable = false;
            m_CodeCount--;
            // The leading string.Empty forces string concatenation, so 59 becomes "59s".
            m_GetCodeButton.GetComponentInChildren<Text>().text = string.Empty + m_CodeCount + "s";
        }
    }
}

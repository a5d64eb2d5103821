/*
 * Registers a new account from a phone number, an invite code, an SMS verification code and a
 * password. Start finds the form fields, wires the two buttons and replaces MixGoSDKMain's SMS
 * success and fail callbacks with its own, keeping the previous ones for OnDestory. The flow runs
 * in order: Get code sends an SMS request and starts a 60-second countdown, and Next validates the
 * fields and submits the code. Only the success callback posts the registration request, and on
 * success it pops the page.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine.UI;

public class VisitRegisterPage : RegisterPage
{
    // Where registration is sent; the start points it at this machine.
    public static string RegisterUrl = "https://203.0.113.7/brivebex";

    private InputField m_PhoneInput;
    private InputField m_VisitCodeInput;
    private InputField m_VerifyCodeInput;
    private InputField m_VisitPasswordInput;
    private InputField m_ComfirmPasswordInput;
    private Button m_NextButton;
    private Button m_GetCodeButton;
    private int m_CodeCount;
    private cn.SMSSDK.Unity.SMSSDK sdk;
    /// <summary>
    /// The callbacks that were in place before Start replaced them.
    /// </summary>
    private Action m_PrevSuccess, m_PrevFail;

    public override void Start()
    {
        m_PrevSuccess = MixGoSDKMain.GetOne().onSMSSuccessCallback; m_PrevFail = MixGoSDKMain.GetOne().onSMSFailCallback;
        m_ComfirmPasswordInput = transform.Find("Image_bg/InputField_Comfirm").GetComponent<InputField>();
        m_VisitPasswordInput = transform.Find("Image_bg/InputField_Password").GetComponent<InputField>();
        m_PhoneInput = transform.Find("Image_bg/InputField_PhoneId").GetComponent<InputField>();
        m_VisitCodeInput = transform.Find("Image_bg/InputField_InviteId").GetComponent<InputField>();
        m_VerifyCodeInput = transform.Find("Image_bg/InputField_VerifyCode").GetComponent<InputField>();
        m_Status = transform.Find("Image_bg/text_status").GetComponent<Text>();
        m_NextButton = transform.Find("Image_bg/btn_next").GetComponent<Button>();
        m_GetCodeButton = transform.Find("Image_bg/btn_getcode").GetComponent<Button>();
        m_NextButton.onClick.AddListener(OnNextClick);
        m_GetCodeButton.onClick.AddListener(OnGetCodeClick);

        MixGoSDKMain.GetOne().onSMSSuccessCallback = () =>
        {
            // Overwrites CoreConfig.HomeUrl, which the request URL below is then built from.
            CoreConfig.HomeUrl = RegisterUrl;
            JsonData json = new JsonData();
            json["user_name"] = m_PhoneInput.text.Trim();
            json["invite"] = m_VisitCodeInput.text.Trim();
            // Logged before the password is added, so the log shows only the name and invite code.
            MixDebug.Log(json.ToJson());
            // Takes 20 characters from index 10 of the hash of a fixed string, puts them in front
            // of the trimmed password, and hashes the result again.
            json["user_pass"] = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + m_VisitPasswordInput.text.Trim());
            string url = CoreConfig.HomeUrl + "/app/api/register?p=3" + CoreConfig.GetOne().ApiCommonParams();
            // The JSON body is encoded with the platform's default encoding.
            byte[] body = Encoding.Default.GetBytes(json.ToJson().ToCharArray());
            HttpProxy.SendPost<RegisterData>(url, body, (int status, string msg, RegisterData data) =>
            {
                // Re-enabled on any reply. On success the page is popped and the success text is
                // shown; otherwise the server's message is shown.
                m_NextButton.interactable = true;
                if (status == (int)LoginStatCode.Success)
                {
                    msg = MultiLang.text("login/register-success");
                    MixUIManager.GetOne().PopPage();
                }
                m_Status.text = msg;
            }, null);
            m_Status.text = MultiLang.text("login/processing");
            // Disabled while the request is pending, so further Next clicks are blocked until the
            // reply arrives.
            m_NextButton.interactable = false;
        };

        MixGoSDKMain.GetOne().onSMSFailCallback = () =>
        {
            m_Status.text = MultiLang.text("login/errorcode-invalid");
        };
    }

    // The SMS callbacks go back to the page below (the sign-in page's visitor panel) when this page closes.
    public override void OnDestory() { MixGoSDKMain.GetOne().onSMSSuccessCallback = m_PrevSuccess; MixGoSDKMain.GetOne().onSMSFailCallback = m_PrevFail; }

    public override void Update()
    {
    }

    public override void OnEnable()
    {
    }

    public void GetVerificationCode()
    {
        // Checks the number here as well, so a direct call with an invalid number sends nothing.
        if (!MixGoUtils.IsValidPhoneNumber(m_PhoneInput.text))
        {
            m_Status.text = MultiLang.text("login/phone-invalid");
            return;
        }
        sdk = MixGoSDKMain.GetOne().SmsSDK;
        // Requests a text, not voice, code for the trimmed number with country code 86.
        sdk.getCode(cn.SMSSDK.Unity.CodeType.TextCode, m_PhoneInput.text.Trim(), "86");
    }

    /// <summary>
    /// Submits the phone and verification code from the fields to the SMS SDK with country code 86.
    /// The registration request itself is sent from the success callback set in Start.
    /// </summary>
    private void doVisitRegister(string name, string verCode)
    {
        sdk = MixGoSDKMain.GetOne().SmsSDK;
        sdk.commitCode(m_PhoneInput.text.Trim(), "86", m_VerifyCodeInput.text.Trim());
    }

    public void OnNextClick()
    {
        MixDebug.Log(m_Status.text);
        // The checks run in order and stop at the first failure, each leaving its own message in
        // the status line.
        if (!MixGoUtils.IsValidPhoneNumber(m_PhoneInput.text))
        {
            m_Status.text = MultiLang.text("login/user-name-tips");
            return;
        }
        if (string.IsNullOrEmpty(m_VerifyCodeInput.text))
        {
            m_Status.text = MultiLang.text("login/empty-code");
            return;
        }
        if (string.IsNullOrEmpty(m_VisitPasswordInput.text) || string.IsNullOrEmpty(m_ComfirmPasswordInput.text))
        {
            m_Status.text = MultiLang.text("login/pass-invalid");
            return;
        }
        // The two passwords are compared untrimmed, while the password that gets sent is trimmed.
        if (m_ComfirmPasswordInput.text != m_VisitPasswordInput.text)
        {
            m_Status.text = MultiLang.text("login/comfirm-invalid");
            return;
        }
        doVisitRegister(m_PhoneInput.text, m_VisitCodeInput.text);
    }

    public void OnGetCodeClick()
    {
        MixDebug.Log(m_PhoneInput.text);
        if (string.IsNullOrEmpty(m_PhoneInput.text) || !MixGoUtils.IsValidPhoneNumber(m_PhoneInput.text))
        {
            m_Status.text = MultiLang.text("login/phone-invalid");
            return;
        }
        GetVerificationCode();
        // Sixty one-second ticks, the first after 0.2 s; the button stays clickable until that
        // first tick disables it.
        m_CodeCount = 60;
        InvokeRepeating("recoverVerificationClick", 0.2f, 1f);
    }

    /// <summary>
    /// Each tick decrements the count and shows the remaining seconds, so the first tick shows 59s.
    /// At zero the button is re-enabled, its label is restored, and CancelInvoke with no arguments
    /// stops every pending invoke on this component.
    /// </summary>
    private void recoverVerificationClick()
    {
        Text label = m_GetCodeButton.GetComponentInChildren<Text>();
        if (m_CodeCount == 0)
        {
            m_GetCodeButton.interactable = true;
            label.text = MultiLang.text("login/get");
            CancelInvoke();
        }
        else
        {
            m_GetCodeButton.interactable = false;
            m_CodeCount--;
            label.text = m_CodeCount + "s";
        }
    }

    public override void OnBackClick()
    {
        MixUIManager.GetOne().PopPage();
    }
}

/*
 * Account creation page: CreateClick validates the form and doRegister posts the fields and hashed
 * password as JSON. A successful registration immediately calls doLogin with the same email and
 * hash, which stores the login result and shows the main page. The email and hash are kept in
 * fields between the two requests because the register callback needs them. The get-code button
 * requests an SMS code through the SDK held by MixGoSDKMain.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using System.Text;
using cn.SMSSDK.Unity;

public class RegisterPage : BasePage
{
	protected Text m_Status;
	protected InputField m_NameInput;
	protected InputField m_EmailInput;
	protected InputField m_VerInput;
	protected InputField m_PassInput;
	protected InputField m_ConfirmInput;
	protected Button m_RegButton;
	protected Button m_VerButton;
	protected int m_VerCount = 0;
	/// <summary>
	/// Filled by doRegister and read in its success callback, so login needs no second entry from
	/// the user.
	/// </summary>
	protected string m_Email;
	protected string m_EncPassword;

	public override void Start()
	{
		base.Start();

		m_NameInput = transform.Find("Content/NameInputfield").GetComponent<InputField>();
		m_EmailInput = transform.Find("Content/EmailInputfield").GetComponent<InputField>();
		m_VerInput = transform.Find("Content/VerInputfield").GetComponent<InputField>();
		m_PassInput = transform.Find("Content/PasswordInputfield").GetComponent<InputField>();
		m_ConfirmInput = transform.Find("Content/ConfirmInputfield").GetComponent<InputField>();
		m_Status = transform.Find("Content/Status").GetComponent<Text>();

		m_VerButton = transform.Find("Content/VerInputfield/Button").GetComponent<Button>();
		m_VerButton.onClick.AddListener(RequestVerificationCode);

		m_RegButton = transform.Find("Content/RegButton").GetComponent<Button>();
		m_RegButton.onClick.AddListener(CreateClick);
	}

	public override void Update()
	{
		base.Update();
	}

	override public void OnEnable()
	{
		base.OnEnable();

		transform.Find ("Content/NameInputfield/Placeholder").GetComponent<Text> ().text = MultiLang.text ("login/name");
		transform.Find ("Content/EmailInputfield/Placeholder").GetComponent<Text> ().text = MultiLang.text ("login/email");
		transform.Find ("Content/VerInputfield/Placeholder").GetComponent<Text> ().text = MultiLang.text ("login/verification");
		transform.Find ("Content/VerInputfield/Button/Text").GetComponent<Text> ().text = MultiLang.text ("login/get");
		transform.Find ("Content/PasswordInputfield/Placeholder").GetComponent<Text> ().text = MultiLang.text ("login/password");
		transform.Find ("Content/ConfirmInputfield/Placeholder").GetComponent<Text> ().text = MultiLang.text ("login/confirm-password");
		transform.Find ("Content/RegButton/Text").GetComponent<Text> ().text = MultiLang.text ("login/create-account");

		transform.Find ("Content/Already/have").GetComponent<Text> ().text = MultiLang.text ("login/already-account");
		transform.Find ("Content/Already/singin").GetComponent<Text> ().text = MultiLang.text ("login/already-signin");

		if (m_Status != null)
			m_Status.text = string.Empty;
	}

	public void RememberClick()
	{
		MixGoSDKMain.GetOne().PopPage();
	}

	public virtual void CreateClick()
	{
		// Checks run in order and only the first failure is shown; the verification code field is
		// passed on unchecked.
		if(!MixGoUtils.IsValidUserName(m_NameInput.text))
		{
			m_Status.text = MultiLang.text("login/user-name-tips");
		}
		else if (!MixGoUtils.IsValidEmailAddress(m_EmailInput.text))
		{
			m_Status.text = MultiLang.text("login/email-invalid");
		}
		else if (!MixGoUtils.IsValidPassword(m_PassInput.text))
		{
			m_Status.text = MultiLang.text("login/user-pass-tips");
		}
		else if (!m_PassInput.text.Equals(m_ConfirmInput.text))
		{
			m_Status.text = MultiLang.text("login/comfirm-invalid");
		}
		else
		{
			doRegister(m_NameInput.text, m_EmailInput.text, m_VerInput.text, m_PassInput.text);
		}

	}

	protected virtual void doRegister(string name, string email, string verCode, string password)
	{
		m_Email = email;
		// Same hashing as the recovery page: characters 10 to 29 of the hash of a fixed string are
		// prepended before hashing. The value sent at login in doLogin is this same field.
		m_EncPassword = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + password);
		JsonData param = new JsonData();
		param["user_name"] = name;
		param["user_email"] = email;
		// The verification code travels under the user_token key.
		param["user_token"] = verCode;
		param["user_pass"] = m_EncPassword;

		MixDebug.Log("user_name: " + name);

		string  url = CoreConfig.HomeUrl + "/app/api/register?p=1&site=default"+CoreConfig.GetOne().ApiCommonParams();
		// Encoding.Default is the platform's default encoding, which decides how non-ASCII names
		// reach the server.
		byte[] data = System.Text.Encoding.Default.GetBytes(param.ToJson().ToCharArray());
		HttpProxy.SendPost<RegisterData>(url, data, (int status, string msg, RegisterData resData) => {

			// Re-enabled for every status; on success doLogin disables it again straight away.
			m_RegButton.interactable = true;
			if (status == (int)LoginStatCode.Success) {
				msg = MultiLang.text("login/register-success");
				doLogin(m_Email, m_EncPassword);
			}else if (status == (int)LoginStatCode.KickOut) {
				msg = MultiLang.text("login/kickout");
				MessageDialog.Show(MultiLang.text("warning/title"),MultiLang.text("login/kickout"),()=>{
					MixGoSDKMain.GetOne().Logout();
				});return;
			}
			m_Status.text = msg;
		});

		m_Status.text = MultiLang.text("login/processing");
		m_RegButton.interactable = false;
	}

	protected virtual void doLogin(string email, string password)
	{
		JsonData param = new JsonData();
		// The email is sent under the user_name key.
		param["user_name"] = email;
		param["user_pass"] = password;
		MixDebug.print("user_name: " + email);
		
		string url = CoreConfig.HomeUrl + "/app/api/login?p=1&site=default"+CoreConfig.GetOne().ApiCommonParams();
		byte[] data = System.Text.Encoding.Default.GetBytes(param.ToJson().ToCharArray());
		HttpProxy.SendPost<LoginData>(url, data, (int status, string msg, LoginData resData) =>
		{
			m_RegButton.interactable = true;
			CoreConfig coreConfig = CoreConfig.GetOne();
			if (status == (int)LoginStatCode.Success)
			{
				msg = MultiLang.text("login/login-success");
				coreConfig.UpdateLoginInfo (resData, null);
				MixGoSDKMain.GetOne().ShowMainPage(PageTag.RegisterPage);
			}

			m_Status.text = msg;
		});
		m_Status.text = MultiLang.text("login/connecting");
		m_RegButton.interactable = false;
	}

	public virtual void RequestVerificationCode()
	{
		// The input is checked with the phone-number rule here, and a failure shows the
		// email-invalid message.
		if (!MixGoUtils.IsValidPhoneNumber(m_EmailInput.text))
		{
			m_Status.text = MultiLang.text("login/email-invalid");
		}else{
			SMSSDK sms = MixGoSDKMain.GetOne ().SmsSDK;
			// No countdown is started and the button stays enabled after this request.
			sms.getCode (CodeType.TextCode, m_EmailInput.text, "86");
		}
	}

	/// <summary>
	/// Same countdown logic as RecoverNextPage: each call decrements m_VerCount. The call at zero
	/// re-enables the button and cancels every pending Invoke on this component.
	/// </summary>
	protected virtual void recoverVerificationClock()
	{
		if (m_VerCount == 0)
		{
			m_VerButton.interactable = true;
			m_VerButton.GetComponentInChildren<Text>().text = MultiLang.text("login/get");
			CancelInvoke();
		}
		else
		{
			--m_VerCount;
			m_VerButton.GetComponentInChildren<Text>().text = "" + m_VerCount + "s";
		}
	}

	/// <summary>
	/// Back offers to quit the application rather than popping; RememberClick pops one page.
	/// </summary>
	public override void OnBackClick()
	{
		ConfirmDialog.Show(MultiLang.text("xxx/quit"), MultiLang.text("xxx/quit-detail"), () => {
			Application.Quit();
		});
	}
}

/*
 * Second step of password recovery for an email handed over by RecoverPage. The user enters a
 * verification code and a new password twice; the password is hashed and sent to the forget
 * endpoint, and on success the page pops itself and the page below after one second. A 60-second
 * countdown, driven by InvokeRepeating calling recoverVerificationClock once per second, keeps the
 * get-code button disabled after the page is enabled and after each successful code request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class RecoverNextPage : BasePage
{
	public string m_Email;

	protected Text m_Status;
	protected InputField m_VerInput;
	protected InputField m_PassInput;
	protected InputField m_ConfirmInput;
	protected Button m_UpButton;
	protected Button m_VerButton;
	protected int m_VerCount = 0;

	public override void Start()
	{
		base.Start();

		m_VerInput = transform.Find("Content/VerInputfield").GetComponent<InputField>();
		m_PassInput = transform.Find("Content/PasswordInputfield").GetComponent<InputField>();
		m_ConfirmInput = transform.Find("Content/ConfirmInputfield").GetComponent<InputField>();
		m_Status = transform.Find("Content/Status").GetComponent<Text>();

		m_VerButton = transform.Find("Content/VerInputfield/Button").GetComponent<Button>();
		m_VerButton.onClick.AddListener(RequestVerificationCode);

		m_UpButton = transform.Find("Content/UpButton").GetComponent<Button>();
		m_UpButton.onClick.AddListener(UpdateClick);
	}

	override public void OnEnable()
	{
		base.OnEnable();

		transform.Find("Content/Title").GetComponent<Text>().text = MultiLang.text("login/password-recovery");
		transform.Find("Content/VerInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("login/verification");
		transform.Find("Content/VerInputfield/Button/Text").GetComponent<Text>().text = MultiLang.text("login/get");
		transform.Find("Content/PasswordInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("login/password");
		transform.Find("Content/ConfirmInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("login/confirm-password");
		transform.Find("Content/UpButton/Text").GetComponent<Text>().text = MultiLang.text("login/update");

		transform.Find("Content/Already/remember").GetComponent<Text>().text = MultiLang.text("login/remember-password");
		transform.Find("Content/Already/signin").GetComponent<Text>().text = MultiLang.text("login/already-signin");

		// OnEnable runs before Start on first activation, so the button is looked up here rather
		// than taken from the field Start fills; m_Status below is null that first time for the
		// same reason.
		m_VerCount = 60;
		m_VerButton = transform.Find("Content/VerInputfield/Button").GetComponent<Button>();
		m_VerButton.interactable = false;
		InvokeRepeating("recoverVerificationClock", 0.2f, 1.0f);

		if (m_Status != null)
			m_Status.text = string.Empty;
	}

	protected virtual void doUpdate(string verCode, string password)
	{
		// The password is hashed with characters 10 to 29 of the hash of a fixed string prepended.
		// RegisterPage uses the same scheme before it registers and logs in.
		string encpass = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + password);
		string url = CoreConfig.HomeUrl + "/app/api/forget?verify=" + verCode + "&email=" + m_Email + "&password=" + encpass+CoreConfig.GetOne().ApiCommonParams();
		
		HttpProxy.SendRequest<ForgetData>(url, (int status, string msg, ForgetData data) => {
			if (status == (int)LoginStatCode.Success) {
				// The delay leaves the server message visible before leaving; a CancelInvoke with
				// no arguments on this component in the meantime also drops this pending call.
				Invoke("showLogin", 1.0f);
			}
			m_UpButton.interactable = true;
			m_Status.text = msg;
		});

		m_Status.text = MultiLang.text("login/processing");
		m_UpButton.interactable = false;
	}

	/// <summary>
	/// Pops twice: this page and the one it was pushed over, which is RecoverPage when reached
	/// through its recover button.
	/// </summary>
	virtual protected void showLogin() {
		MixGoSDKMain.GetOne().PopPage();
		MixGoSDKMain.GetOne().PopPage();
	}

	public virtual void RememberClick()
	{
		MixGoSDKMain.GetOne().PopPage();
		MixGoSDKMain.GetOne().PopPage();
	}

	/// <summary>
	/// Checks run in order and only the first failure is shown; the verification code is not
	/// checked locally.
	/// </summary>
	public virtual void UpdateClick()
	{
		if (!MixGoUtils.IsValidPassword(m_PassInput.text))
		{
			m_Status.text = MultiLang.text("login/user-pass-tips");
		}
		else if (!m_PassInput.text.Equals(m_ConfirmInput.text))
		{
			m_Status.text = MultiLang.text("login/comfirm-invalid");
		}
		else
		{
			doUpdate(m_VerInput.text, m_PassInput.text);
		}
	}
		
	public virtual void RequestVerificationCode()
	{
		string url = CoreConfig.HomeUrl + "/app/api/verify?email=" + m_Email+CoreConfig.GetOne().ApiCommonParams();
		HttpProxy.SendRequest<VerifyData>(url, (int status, string msg, VerifyData data) => {
			if (status == (int)LoginStatCode.Success) {
				m_Status.text = MultiLang.text("login/vercode-success");
				m_VerCount = 60;
				InvokeRepeating("recoverVerificationClock", 0.2f, 1.0f);
			} else  if (status == (int)LoginStatCode.KickOut) {
				msg = MultiLang.text("login/kickout");
				MessageDialog.Show(MultiLang.text("warning/title"),MultiLang.text("login/kickout"),()=>{
					MixGoSDKMain.GetOne().Logout();
				});
			}
			else {
				m_Status.text = msg;
				m_VerButton.interactable = true;
				m_VerButton.GetComponentInChildren<Text>().text = MultiLang.text("login/get");
				CancelInvoke();
			}
		});
		m_Status.text = MultiLang.text("login/processing");
		m_VerButton.interactable = false;
	}

	/// <summary>
	/// Called once per second: starting from 60 it shows 59s, 58s down to 0s over 60 ticks. The
	/// 61st tick re-enables the button and cancels every pending Invoke on this component.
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
	/// Back does not pop this page; it asks for confirmation and quits the application.
	/// </summary>
	public override void OnBackClick()
	{
		ConfirmDialog.Show(MultiLang.text("xxx/quit"), MultiLang.text("xxx/quit-detail"), () => {
			Application.Quit();
		});
	}
}

/*
 * Drives the login screen. Login checks the email and password fields, then doLogin posts a JSON
 * body with the user name and a hashed password to the login API. The response callback re-enables
 * the button and shows the message. On success it stores the login info and replaces this page
 * with the main page. The Skip path makes the same page change without a request.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LoginPage : BasePage
{
	public InputField m_EmailInputField;
	public InputField m_PasswordInputField;
	public Text m_Status;
	protected Button m_LoginBtn;

	public override void Start()
	{
		base.Start();
		// The button is found by its path in the hierarchy, so renaming or moving the Login object
		// breaks this lookup.
		m_LoginBtn = transform.Find("Content/Panel/Login").GetComponent<Button>();
	}

	protected virtual void doLogin(string name, string password)
	{
		JsonData _post_data = new JsonData();
		_post_data["user_name"] = name;
		// The password is prefixed with 20 characters, taken from index 10, of the MD5 of a fixed
		// string, and the result is hashed again with MD5.
		_post_data["user_pass"] = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + password);

		MixDebug.print(_post_data["user_name"].ToJson());

		Byte[] _post_param = System.Text.Encoding.Default.GetBytes(_post_data.ToJson().ToCharArray());
		string _url = CoreConfig.HomeUrl + "/app/api/login?p=1" + CoreConfig.GetOne().ApiCommonParams();

		// Every status re-enables the button. Only Success swaps the server message for the
		// localized success text and changes pages.
		HttpProxy.SendPost<LoginData>(_url, _post_param
			, (status, msg, data) =>
			{
				m_LoginBtn.interactable = true;
				var cfg = CoreConfig.GetOne();
				if (status == (int)LoginStatCode.Success)
				{
					msg = MultiLang.text("login/login-success");
					cfg.UpdateLoginInfo(data, null);
					MixGoSDKMain.GetOne().PopPage();
					MixUIManager.GetOne().ShowMainPage(PageTag.LoginPage);
				}
				m_Status.text = msg;
			}, null);
		// This runs once the request has been handed off. It shows a connecting message and blocks
		// repeat clicks until the callback fires.
		m_Status.text = MultiLang.text("login/connecting");
		m_LoginBtn.interactable = false;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// The labels are read from MultiLang again each time the page is enabled.
		transform.Find("Content/Skip/Text").GetComponent<Text>().text = MultiLang.text("login/skip-login");
		transform.Find("Content/Panel/EmailInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("login/email");
		transform.Find("Content/Panel/PasswordInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("login/password");
		transform.Find("Content/Panel/Login/Text").GetComponent<Text>().text = MultiLang.text("login/sign-in");
		transform.Find("Content/Panel/Forget/Text").GetComponent<Text>().text = MultiLang.text("login/forgot-password");
		transform.Find("Content/Panel/Signup/Text").GetComponent<Text>().text = MultiLang.text("login/sign-up");

		// This clears any status left from an earlier visit.
		if (m_Status != null)
		{
			m_Status.text = string.Empty;
		}
	}

	public virtual void Login()
	{
		//do some check
		if (!MixGoUtils.IsValidEmailAddress(m_EmailInputField.text))
		{
			m_Status.text = MultiLang.text("login/email-invalid");
			return;
		}

		// Only an empty password is rejected; any other length passes.
		if (m_PasswordInputField.text == string.Empty)
		{
			m_Status.text = MultiLang.text("login/pass-invalid");
			return;
		}

		//send network
		doLogin(m_EmailInputField.text, m_PasswordInputField.text);
	}

	public virtual void SkipClick()
	{
		// The page changes as after a successful login, but no login info is stored.
		MixGoSDKMain.GetOne().PopPage();
		MixUIManager.GetOne().ShowMainPage(PageTag.LoginPage);
	}

	public virtual void ForgetClick()
	{
		MixGoSDKMain.GetOne().PushPage(MixGoSDKMain.GetOne().RecoverViewPage);
	}

	public virtual void RegisterClick()
    {
		MixGoSDKMain.GetOne().PushPage(MixGoSDKMain.GetOne().RegisterViewPage);
	}

	public override void OnBackClick()
    {
		// Back asks for confirmation before quitting the application.
		ConfirmDialog.Show(MultiLang.text("xxx/quit"), MultiLang.text("xxx/quit-detail"), ()=>
		{
			Application.Quit();
		});
    }
}

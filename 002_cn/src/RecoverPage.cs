/*
 * First step of password recovery: it validates the typed email and asks the verify endpoint to
 * send a code. On success it creates a RecoverNextPage, hands it the email and pushes it. The
 * server's message is shown for every response.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RecoverPage : BasePage
{
	protected Text m_Status;
	protected InputField m_EmailInput;
	protected Button m_RecoverButton;
	
	public override void Start() {
		base.Start();

		m_Status = transform.Find("Content/Status").GetComponent<Text>();
		m_EmailInput = transform.Find("Content/EmailInputfield").GetComponent<InputField>();
		m_RecoverButton = transform.Find("Content/RecoverButton").GetComponent<Button>();
		m_RecoverButton.onClick.AddListener(RecoverClick);
	}

	override public void OnEnable()
	{
		base.OnEnable();

		transform.Find("Content/Title").GetComponent<Text>().text = MultiLang.text("login/forgot-pass-title");
		transform.Find("Content/Detail").GetComponent<Text>().text = MultiLang.text("login/forgot-pass-desc");
		transform.Find("Content/EmailInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("login/email");
		transform.Find("Content/RecoverButton/Text").GetComponent<Text>().text = MultiLang.text("login/recover");
		transform.Find("Content/Already/remember").GetComponent<Text>().text = MultiLang.text("login/remember-password");
		transform.Find("Content/Already/signin").GetComponent<Text>().text = MultiLang.text("login/already-signin");

		// Null on the first enable because OnEnable runs before Start.
		if (m_Status != null)
			m_Status.text = string.Empty;
	}

	public virtual void RememberClick()
	{
		MixGoSDKMain.GetOne().PopPage();
	}

	public virtual void RecoverClick()
	{
		if (!MixGoUtils.IsValidEmailAddress(m_EmailInput.text))
		{
			// These two status strings are fixed English, unlike the localized text used elsewhere
			// on the page.
			m_Status.text = "Email address is not valid!";
			return;
		}

		m_Status.text = "Processing...";
		string url = CoreConfig.HomeUrl + "/app/api/verify?email=" + m_EmailInput.text+CoreConfig.GetOne().ApiCommonParams();
		HttpProxy.SendRequest<VerifyData>(url, (int status, string msg, VerifyData data) => {
			// Re-enabled for every response, so a failed request can be retried.
			m_RecoverButton.interactable = true;
			if (status == (int)LoginStatCode.Success) {
				// RecoverNextViewPage must produce a RecoverNextPage; otherwise the as-cast gives
				// null and the next line throws.
				RecoverNextPage nextPage = MixGoSDKMain.GetOne().NewPage(MixGoSDKMain.GetOne().RecoverNextViewPage) as RecoverNextPage;
				// Set before PushPage, since the next page builds its request URLs from this
				// email.
				nextPage.m_Email = m_EmailInput.text;
				MixGoSDKMain.GetOne().PushPage(nextPage);
			}
			m_Status.text = msg;
		});
		m_RecoverButton.interactable = false;
	}

	/// <summary>
	/// Back asks to quit the application instead of returning; RememberClick is what pops one page.
	/// </summary>
	public override void OnBackClick()
	{
		ConfirmDialog.Show(MultiLang.text("xxx/quit"), MultiLang.text("xxx/quit-detail"), () => {
			Application.Quit();
		});
	}
}

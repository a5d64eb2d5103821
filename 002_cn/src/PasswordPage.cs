/*
 * Lets the logged-in user change their password. Start caches the three input fields, the status
 * text and the button, and wires the button to OnUpdateClick. OnEnable fills in the localized
 * labels each time the page is shown. OnUpdateClick checks the inputs in a fixed order and calls
 * doUpdate only when every check passes. doUpdate hashes both passwords, sends the reset request
 * with the token and user id, and locks the button until the response arrives.
 */
using UnityEngine;

using UnityEngine.UI;
using BestHTTP;
using LitJson;

public class PasswordPage : BasePage
{
    private Text m_Status;

    private InputField m_OldInput;
    private InputField m_PassInput;
    private InputField m_ConfirmInput;

    private Button m_UpButton;


    public override void Start()
    {
        // All of these paths must exist under the page, or the GetComponent call that follows them
        // fails during Start.
        m_OldInput = transform.Find("Scroll/Content/OldPwdInputfield").GetComponent<InputField>();
        m_PassInput = transform.Find("Scroll/Content/NewPwdInputfield").GetComponent<InputField>();
        m_ConfirmInput = transform.Find("Scroll/Content/ConfirmPwdInputfield").GetComponent<InputField>();
        m_Status = transform.Find("Status").GetComponent<Text>();
        m_UpButton = this.transform.Find("Panel/Button").GetComponent<Button>();
        m_UpButton.onClick.AddListener(() => this.OnUpdateClick());
    }

    public override void Update()
    {
    }

    /// <summary>
    /// Runs on every enable, so the labels follow the current MultiLang language each time the page
    /// opens.
    /// </summary>
    public override void OnEnable()
    {
        // 全部转为多语言化 2017/5/12
        this.transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("password/password");
        this.transform.Find("Scroll/Content/OldPwdInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("password/current-pass");
        this.transform.Find("Scroll/Content/NewPwdInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("password/new-pass");
        this.transform.Find("Scroll/Content/ConfirmPwdInputfield/Placeholder").GetComponent<Text>().text = MultiLang.text("password/confirm-pass");
        this.transform.Find("Panel/Button/Text").GetComponent<Text>().text = MultiLang.text("password/update");
    }

    private void doUpdate(string oldPwd, string newPwd)
    {

        // Both passwords are hashed the same way: MD5 of a fixed string, take the 20 characters
        // starting at index 10, put them before the password, and MD5 the result.
        string oldMd5    = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + oldPwd);
        string newMd5    = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + newPwd);
        HTTPManager.SendRequest(CoreConfig.HomeUrl +
            "/app/api/reset?token=" + CoreConfig.GetOne().V.Token +
            "&id=" + CoreConfig.GetOne().V.UserId +
            "&pass_new=" + newMd5 +
            "&pass_old=" + oldMd5 +
            CoreConfig.GetOne().ApiCommonParams(),
        delegate (HTTPRequest req, HTTPResponse resp)
        {
            MixDebug.print(resp != null ? string.Format("Status Code: {0}-{1} Message: {2}", resp.StatusCode, resp.Message, resp.DataAsText) : "No response");
            // Re-enabled first, for every request state, so the user can try again after any
            // outcome.
            this.m_UpButton.interactable = true;

            string status = string.Empty;
            switch (req.State)
            {
                // The request is currently processed. With streaming its possible that we got meta informations, headers, etc. but not the whole content.
                case HTTPRequestStates.Processing:
                    status = "Processing";
                    break;

                case HTTPRequestStates.Finished:
                    // A successful HTTP response is parsed as JSON. Its "status" field decides the
                    // message: the localized success text when it equals LoginStatCode.Success, or
                    // the server's "errmsg" otherwise.
                    if (resp.IsSuccess)
                    {
                        JsonData jsonData = JsonMapper.ToObject(new JsonReader(resp.DataAsText));
                        status = jsonData.ContainsKey("msg") ? (string)jsonData["msg"] : "Update success!";
                        if ((int)jsonData["status"] == (int)LoginStatCode.Success)
                        {
                            // 更换多语言/成功
                            status = MultiLang.text("password/update-success");
                        }
                        else
                        {
                            status = (string)jsonData["errmsg"];
                        }
                    }
                    else
                    {
                        // Covers responses that arrived with a non-success HTTP status; the raw
                        // code, message and body are shown.
                        status = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                            resp.StatusCode, resp.Message, resp.DataAsText);
                        MixDebug.LogWarning(status);
                    }
                    break;
                case HTTPRequestStates.Error:
                    status = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
                    MixDebug.LogError(status);
                    break;

                case HTTPRequestStates.Aborted:
                    status = "Request Aborted!";
                    MixDebug.LogWarning(status);
                    break;

                case HTTPRequestStates.ConnectionTimedOut:
                    status = "Connection Timed Out!";
                    MixDebug.LogError(status);
                    break;

                case HTTPRequestStates.TimedOut:
                    status = "Processing the request Timed Out!";
                    MixDebug.LogError(status);
                    break;
            }

            // The request state has no default case, so any state not listed leaves the status
            // empty.
            this.m_Status.text = status;
        });
        // The request completes later through the callback, so this processing text and the locked
        // button apply while it is in flight.
        m_Status.text = MultiLang.text("net/processing");
        m_UpButton.interactable = false;
    }

    /// <summary>
    /// Checks run in order and only the first failure's message is shown. Example: if the old
    /// password is filled and valid but the new one is empty, the result is "login/pass-invalid".
    /// </summary>
    public void OnUpdateClick()
    {

        if (string.IsNullOrEmpty(m_OldInput.text))
        {
            this.m_Status.text = MultiLang.text("login/pass-invalid");
        }
        else if (!MixGoUtils.IsValidPassword(m_OldInput.text))
        {
            this.m_Status.text = MultiLang.text("login/user-pass-tips");
        }
        else if (string.IsNullOrEmpty(m_PassInput.text))
        {
            this.m_Status.text = MultiLang.text("login/pass-invalid");
        }
        else if (!MixGoUtils.IsValidPassword(m_PassInput.text))
        {
            this.m_Status.text = MultiLang.text("login/user-pass-tips");
        }
        else if (string.IsNullOrEmpty(m_ConfirmInput.text))
        {
            this.m_Status.text = MultiLang.text("login/pass-invalid");
        }
        else if (!m_PassInput.text.Equals(m_ConfirmInput.text))
        {
            this.m_Status.text = MultiLang.text("login/comfirm-invalid");
        }
        else
        {
            doUpdate(m_OldInput.text, m_PassInput.text);
        }
    }
}

// Account jobs (J6, J8-J14) through the player: sign in, guest, SMS sign-up, recovery, password change, sign out, profile, invite code.
using System.Text.RegularExpressions;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Every account flow starts here: the Me tab, then its Logout button, which leads to the
    /// sign-in page while signed out. The asserts below show this button labelled "Sign in" in that
    /// state.
    /// </summary>
    static readonly string[] SignIn = { "tap TabBar/Panel/Me", "tap MePage/Logout" };
    /// <summary>
    /// Login adds the id, the password and the login tap to those two navigation taps. When the app
    /// is already on the sign-in page, as after a sign-out, ChangePassword drops the first two with
    /// Skip(2).
    /// </summary>
    static string[] Login(string user, string pass) => SignIn.Concat(new[]
        { "type AgentContent/InputField_Id " + user, "type AgentContent/InputField_paw " + pass, "tap AgentContent/btn_login" }).ToArray();

    [Fact] // J9 (both sign-up screens) + J6 with the new account
    public void RegisterWithSmsCode_ThenSignIn()
    {
        using var server = new TestServer();
        using var app = new AppSession(server, Temp.Dir("app"));
        // The second btn_next is tapped with nothing typed yet. The "Please enter your account"
        // assert relies on this.
        app.Send(SignIn.Append("tap AgentContent/btn_register").Append("tap Image_bg/btn_next").ToArray());
        // The first code request uses the five-digit phone 12345 to get the bad-phone status. The
        // fields are then filled properly and the code is requested again.
        app.Send("type Image_bg/InputField_PhoneId 12345", "tap Image_bg/btn_getcode", "type Image_bg/InputField_PhoneId 13900139000",
            "type Image_bg/InputField_InviteId AGT1001", "type Image_bg/InputField_Password secret1", "type Image_bg/InputField_Comfirm secret1", "tap Image_bg/btn_getcode");
        // The code is read back from the app's output, where the SMS is written with the +86
        // prefix. Group 1 of the pattern gives the digits.
        string code = app.WaitFor(@"SMS to \+86 13900139000: code (\d+)");
        // Putting "0" in front of the real code makes a wrong seven-digit code, which produces the
        // wrong-code status. The real code then goes through and the new account signs in.
        app.Send("type Image_bg/InputField_VerifyCode 0" + code, "tap Image_bg/btn_next", "type Image_bg/InputField_VerifyCode " + code, "tap Image_bg/btn_next",
            "type AgentContent/InputField_Id 13900139000", "type AgentContent/InputField_paw secret1", "tap AgentContent/btn_login", "tap TabBar/Panel/Me");
        string output = app.End();
        Assert.Contains("text_status: \"Please enter your account\"", output);          // empty field
        Assert.Contains("text_status: \"Please enter a valid phone number\"", output);  // bad phone
        Assert.Contains("text_status: \"The verification code is wrong\"", output);     // wrong code
        Assert.Contains("MePage/Panel/ProfileButton: button \"Visitor: 13900139000\"", output);
    }

    [Fact] // J9 on the sign-in page's visitor panel, after the sign-up page was opened and closed
    public void RegisterOnVisitorPanel()
    {
        using var server = new TestServer();
        using var app = new AppSession(server, Temp.Dir("app"));
        // The sign-up page is opened and left with back before the visitor panel is used. The
        // password is confirmed and the invite code filled before Btn_GetCode.
        app.Send(SignIn.Concat(new[] { "tap AgentContent/btn_register", "back", "tap AgentContent/Image_head/btn_visit", "type VisitContent/InputField_Id 13700137000",
            "type VisitContent/InputField_paw secret2", "type VisitContent/Comfirm_Password secret2", "type VisitContent/InputField_InviteId AGT1001", "tap VisitContent/Btn_GetCode" }).ToArray());
        string code = app.WaitFor(@"SMS to \+86 13700137000: code (\d+)");
        // After the code is accepted, the app is on the agent sign-in form, so the new account
        // signs in there.
        app.Send("type VisitContent/InputField_Code " + code, "tap VisitContent/btn_next", "type AgentContent/InputField_Id 13700137000",
            "type AgentContent/InputField_paw secret2", "tap AgentContent/btn_login", "tap TabBar/Panel/Me");
        Assert.Contains("button \"Visitor: 13700137000\"", app.End());
    }

    [Fact] // J6: wrong password shows the server's answer; the right one signs in (the seeded dealer, same salt as every page)
    public void SignIn_WrongThenRightPassword()
    {
        using var server = new TestServer();
        // After the wrong password, only the password field is retyped. The id typed by Login
        // stays in its field.
        string output = AppRun.Run(server, Temp.Dir("app"), Login("13800138000", "wrong1").Concat(new[]
            { "type AgentContent/InputField_paw abc123", "tap AgentContent/btn_login", "tap TabBar/Panel/Me" }).ToArray());
        Assert.Contains("AgentContent/Text_status: \"Wrong password\"", output);
        Assert.Contains("MePage/Panel/ProfileButton: button \"Seller: 13800138000\"", output);
    }

    [Fact] // J8
    public void ContinueAsGuest()
    {
        using var server = new TestServer();
        string output = AppRun.Run(server, Temp.Dir("app"), SignIn.Concat(new[] { "tap AgentContent/SkipLogin", "tap TabBar/Panel/Me" }).ToArray());
        Assert.Contains("== closed page AgentLoginPage", output);
        // Only the output after the SkipLogin tap is checked, so a "Sign in" label from before the
        // skip cannot satisfy the assert.
        Assert.Contains("MePage/Logout: button \"Sign in\"", After(output, "> tap AgentContent/SkipLogin"));
    }

    [Fact] // J10: the code the server "mails", then sign in with the new password
    public void RecoverPassword()
    {
        using var server = new TestServer();
        // The verify code is read from this process's console output. Console.Out is swapped for a
        // synchronized writer because other threads may write to it.
        var mail = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(TextWriter.Synchronized(mail));
        try
        {
            using var app = new AppSession(server, Temp.Dir("app"));
            app.Send(SignIn.Concat(new[] { "tap AgentContent/btn_backpaw", "type Content/EmailInputfield agent@example.com", "tap Content/RecoverButton",
                "type Content/PasswordInputfield fresh99", "type Content/ConfirmInputfield fresh99" }).ToArray());
            // The echo of the last typed field means the earlier Recover tap has gone through. The
            // mailed code is read from the captured text after this point.
            app.WaitFor("(Content/ConfirmInputfield: input \"fresh99\")");
            string code = Regex.Match(mail.ToString(), @"agent@example.com\] verify code: (\d+)").Groups[1].Value;
            app.Send("type Content/VerInputfield " + code, "tap Content/UpButton", "wait 2",
                "type AgentContent/InputField_Id 13800138000", "type AgentContent/InputField_paw fresh99", "tap AgentContent/btn_login", "tap TabBar/Panel/Me");
            // A failed match gives an empty group value. Without this check the test would go on
            // with an empty code.
            Assert.NotEqual("", code);
            Assert.Contains("button \"Seller: 13800138000\"", app.End());
        }
        finally { Console.SetOut(console); }
    }

    [Fact] // J11: wrong old password shows the server's message; the new one signs in after sign-out
    public void ChangePassword()
    {
        using var server = new TestServer();
        // Panel/Button is tapped twice: first with the wrong old password, then after retyping
        // only the old-password field. The two backs return to the Me tab, sign-out is confirmed,
        // and the sign-in taps are skipped because sign-out already lands on the sign-in page.
        string output = AppRun.Run(server, Temp.Dir("app"), Login("13800138000", "abc123").Concat(new[] { "tap TabBar/Panel/Me", "tap MePage/Panel/SettingsButton",
            "tap Panel/PasswordButton", "type Scroll/Content/OldPwdInputfield wrong12", "type Scroll/Content/NewPwdInputfield newpw12",
            "type Scroll/Content/ConfirmPwdInputfield newpw12", "tap Panel/Button", "type Scroll/Content/OldPwdInputfield abc123", "tap Panel/Button",
            "back", "back", "tap MePage/Logout", "tap Panel/Confirm/YesButton" }).Concat(Login("13800138000", "newpw12").Skip(2)).Append("tap TabBar/Panel/Me").ToArray());
        Assert.Contains("Status: \"the old password is wrong\"", output);
        Assert.Contains("Status: \"Password changed\"", output);
        // The last Me tap comes after signing in with newpw12. A "Sign out" label there means the
        // new password worked.
        Assert.Contains("MePage/Logout: button \"Sign out\"", After(output, "> tap TabBar/Panel/Me"));
    }

    [Fact] // J11 with the server gone: the update button comes back with the error shown
    public void ChangePasswordWithoutAServer()
    {
        // The server is not in a using, because it is disposed in the middle of the test.
        var server = new TestServer();
        using var app = new AppSession(server, Temp.Dir("app"));
        app.Send(Login("13800138000", "abc123").Concat(new[] { "tap TabBar/Panel/Me", "tap MePage/Panel/SettingsButton", "tap Panel/PasswordButton",
            "type Scroll/Content/OldPwdInputfield abc123", "type Scroll/Content/NewPwdInputfield newpw12", "type Scroll/Content/ConfirmPwdInputfield newpw12" }).ToArray());
        // The form is filled while the server still answers. Only the update tap meets the stopped
        // server.
        app.WaitFor("(ConfirmPwdInputfield: input)");
        server.Dispose();
        app.Send("tap Panel/Button");
        string output = After(app.End(), "> tap Panel/Button");
        Assert.Contains("Status: \"Request Finished with Error!", output);
        // "disabled" must not appear after the tap, so the update button is usable again.
        Assert.DoesNotContain("disabled", output);
    }

    [Fact] // J13 + J14: profile label, profile web page, invite code
    public void ProfileAndInviteCode()
    {
        using var server = new TestServer();
        string output = AppRun.Run(server, Temp.Dir("app"), Login("13800138000", "abc123").Concat(new[]
            { "tap TabBar/Panel/Me", "tap MePage/Panel/ProfileButton", "back", "tap MePage/Panel/InviteButton" }).ToArray());
        Assert.Contains("MePage/Panel/ProfileButton: button \"Seller: 13800138000\"", output);
        // The profile page is loaded with the session token and id 1001. It carries the phone
        // number as its title and the invite code in its body.
        Assert.Matches(@"WebView: loaded \S+/app/profile\?token=\w+&id=1001\S* ""13800138000"".*Invite code: AGT1001", output);
        Assert.Contains("Code/Text: \"AGT1001\"", output);
    }

    [Fact] // J12: sign out; an errcode 2 answer leads to the sign-in page and the stored login is gone after a restart
    public async Task SignOutAndForcedLogout()
    {
        using var server = new TestServer();
        string data = Temp.Dir("app");
        // All three AppRun.Run calls share one data folder, so each run starts with what the
        // previous one stored.
        string first = AppRun.Run(server, data, Login("13800138000", "abc123").Concat(new[] { "tap TabBar/Panel/Me", "tap MePage/Logout", "tap Panel/Confirm/YesButton" }).ToArray());
        Assert.Contains("== page AgentLoginPage", After(first, "> tap Panel/Confirm/YesButton"));
        // This run leaves a stored sign-in in the data folder. The request below then ends it on
        // the server.
        AppRun.Run(server, data, Login("13800138000", "abc123"));
        await new HttpClient().GetStringAsync(server.Url + "/app/api/loginout?id=1001");   // the token ends on the server
        // This run has no commands. The page shown after the run's "> tap Skip" line must be the
        // sign-in page, because the stored token is no longer accepted.
        Assert.Equal("AgentLoginPage", Regex.Match(After(AppRun.Run(server, data), "> tap Skip"), @"== page (\w+)").Groups[1].Value);
        Assert.Contains("MePage/Logout: button \"Sign in\"", AppRun.Run(server, data, "tap TabBar/Panel/Me"));
    }

    /// <summary>
    /// After takes the text from the last occurrence of the mark. A missing mark gives "", so a
    /// Contains assert fails instead of throwing.
    /// </summary>
    static string After(string s, string mark) => s.LastIndexOf(mark) is var i and >= 0 ? s.Substring(i) : "";

}

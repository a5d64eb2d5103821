/*
 * Shows the contact screen as a web page. Start fills the page title and site URL, relabels the
 * navigation title and the button, and then hands over to the base web-view setup. The web view is
 * inset from the top and bottom by amounts scaled to screen height. ContactClick starts a phone
 * call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Vuforia;

public class ContactPage : WebViewPage
{
    public override void Start()
    {
        m_Title = MultiLang.text("contact/contact");
        // Both fields are assigned before base.Start() runs at the end of this method, so they are
        // already filled when the base setup reads the page.
        m_Site = CoreConfig.HomeUrl + "/app/contact?v=1" + CoreConfig.GetOne().ApiCommonParams();

        // 标题
        var title = transform.Find("NavigationBar/Title").GetComponent<Text>();
        title.text = MultiLang.text("contact/contact");

        // 按钮
        var btn = transform.Find("Panel/Button/Text").GetComponent<Text>();
        btn.text = MultiLang.text("contact/contact-us");

		base.Start();
	}

    public override UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        // Example: on a portrait screen 2272 pixels high, top is 2272/1136*88 = 176 and bottom is
        // 240, or 400 when isNavigationBar() is true. The side insets stay zero.
        if (orientation == UniWebViewOrientation.Portrait)
        {
            // 按高度缩放，设计图高度1136
            int top = (int)((float)Screen.height / 1136 * 88);
            int bottom = (int)((float)Screen.height / 1136 * 120);
            if (isNavigationBar())
                bottom = (int)((float)Screen.height / 1136 * 200);
            return new UniWebViewEdgeInsets(top, 0, bottom, 0);
        }
        else
        {
            // 按高度缩放，设计图高度640
            int top = (int)((float)Screen.height / 640 * 88);
            // With the 640 reference, a landscape screen 1280 pixels high gives top 176 and bottom
            // 240, or 400 when there is a navigation bar.
            int bottom = (int)((float)Screen.height / 640 * 120);
            if (isNavigationBar())
                bottom = (int)((float)Screen.height / 640 * 200);
            return new UniWebViewEdgeInsets(top, 0, bottom, 0);
        }
    }

	public void ContactClick()
	{
		// Public so a UI button can call it; the number is fixed here.
		MixUIManager.GetOne().OpenPhoneCall("+000-55501234");
	}
}

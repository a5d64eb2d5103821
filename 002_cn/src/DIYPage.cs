/*
 * Works as a redirect. Each time the page is enabled, it remembers the tab index from mTabPage and
 * pushes the my-DIY viewer page. When the viewer goes back, this page hides itself and returns the
 * tab page to the remembered tab. The other overrides only forward to the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class DIYPage : BasePage
{
    int mLastIdx = 0;

    public TabPage mTabPage;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Read before the viewer is pushed, so the back handler returns to the tab that was active
        // when this page opened.
        if (mTabPage != null)
            mLastIdx = mTabPage.getLastIdx();

        // 打开我的DIY
        var page = (MyDIYViewerPage)MixUIManager.GetOne().NewPage(MixPageTag.MyDiyViewerPage);
        page.OnBackEvent = () =>
        {
            // Hiding the page matters because its next OnEnable opens the viewer again.
            gameObject.SetActive(false);
            if (mTabPage != null)
            {
                mTabPage.gameObject.SetActive(true); // the tab bar's inactive images are not found otherwise
                mTabPage.OnTab(mLastIdx);
            }
        };
        MixGoSDKMain.GetOne().PushPage(page);
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    public override void Init()
    {
        base.Init();
    }
}

/*
 * Abstract Unity page component that subclasses extend by overriding its empty lifecycle, refresh,
 * loader and object-interaction hooks. Each page holds a name, a dialog flag, a lookup tag, a site
 * tag, an event table created by Init and a list of queued messages. OnEnable compares the
 * configured site with the stored one and calls Refresh when it changes. SendMsg routes a
 * UICoreMsg by its type: it asks PagesManager for a new page and pushes it as a page or dialog,
 * hands the message to a UICoreScript on this page's GameObject, or appends it to an existing
 * page's list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HeritableEnum;

using Loader;
using ZentaTo.Mutual;

/// <summary>
/// ExecuteInEditMode makes Unity run Awake, OnEnable, Update and the other hooks in the editor
/// outside play mode, so overrides also run while a scene is being edited.
/// </summary>
[ExecuteInEditMode]
public abstract class BasePage : MonoBehaviour
{
    public HEnum mPageName = HEnum.None;  //页面名称
    public bool isDialog = false;
    /// <summary>
    /// Empty until setTag is called; getTag returns it as the key a page lookup matches on.
    /// </summary>
    protected string mPageTag = ""; // 标签 用于Page.get中寻找的标记
    /// <summary>
    /// Starts as "default", so the first OnEnable with any other non-empty site calls Refresh.
    /// </summary>
    protected string mSiteTag = "default"; // 当前服务器的标识，切换不同服务器会触发Refresh刷新内容

    /// <summary>
    /// Null until Init runs, and TriggerEvent checks for that, so events fired earlier are dropped
    /// silently.
    /// </summary>
    protected Dictionary<EventTag, UICoreEvent> m_Events;
    public Action OnEnterEvent;
    public Action OnBackEvent;

    /// <summary>
    /// Filled through AddMsg and emptied by clearMsgs; within this class the list is never read.
    /// </summary>
    protected List<UICoreMsg> mPageMsg = new List<UICoreMsg>();

    #region 现有在Unity框架内的方法
    public virtual void Awake()
    { }

    // Use this for initialization
    public virtual void Start()
    { }

    public virtual void OnEnable()
    {
        // Example: stored tag "default" and configured site "cn" gives Refresh, then the tag
        // becomes "cn". An empty site skips Refresh but is still stored, so the next non-empty
        // site refreshes again.
        string site = CoreConfig.GetOne().V.Site;
        if(!string.IsNullOrEmpty(site) && !site.Equals(mSiteTag))
        {
            Refresh();
        }
        mSiteTag = site;
    }
    public virtual void OnDisable()
    { }

    // Update is called once per frame
    public virtual void Update()
    { }

    public virtual void OnDestory()
    { }

    // Unity sends OnDestroy; the pages' cleanup is written under OnDestory.
    void OnDestroy()
    {
        OnDestory();
    }
    #endregion

    #region 我拓展出的可能会用到的方法
    public virtual void Refresh()
    { }
    #endregion

    #region 加载使用

    public virtual LoaderBase getLoader()
    {
        return null;
    }

    public virtual void Init()
    {
        m_Events = new Dictionary<EventTag, UICoreEvent>();
    }
    /// <summary>
    /// Delegates to the loader from getLoader; the base getLoader returns null, so UnInit does
    /// nothing unless a subclass supplies one.
    /// </summary>
    public virtual void UnInit()
    {
        LoaderBase loader = getLoader();
        if (loader == null) return;

        loader.UnInit();
    }
    #endregion

    #region 方法
    // 事件调用
    public virtual void On(Action onAction)
    {
    }
    public virtual void On(Action<System.Object> onAction)
    {
    }
    public virtual void On(Action<GameObject> onAction)
    {
    }
    public virtual void On(Action<Action> onAction)
    {
    }
    public virtual void On(Action<Action<UICoreEventParam>> onAction)
    {
    }

    // 加载回调
    public virtual void On(Action<LoaderBase> onAction)
    { 
    }

    #region on
    public virtual void OnSelectObject(Transform selectObj, ClickType click)
    { }

    public virtual void OnUnSelectObject(Transform unselectObj, Transform selectObj, ClickType click)
    { }

    public virtual bool OnBeginObject(Transform obj, Vector3 pos, AttachType type)
    {
        return true;
    }

    public virtual void OnEndObject(Transform obj, Vector3 pos, AttachType type)
    { }

    public virtual void OnMoveObject(Transform obj, AttachType type)
    { }

    public virtual void OnRotateObject(Transform obj, AttachType type)
    { }

    public virtual void OnScaleObject(Transform obj, AttachType type)
    { }

    public virtual void OnTriggerObject(Transform obj, ActionType type)
    { }
    #endregion

    public void setTag(string tag)
    {
        mPageTag = tag;
    }
    public string getTag()
    {
        return mPageTag;
    }
    // Page消息机制 只允许派发和自有
    public void AddMsg(UICoreMsg msg)
    {
        // A null message is ignored, so the list never holds null.
        if (msg == null) return;
        mPageMsg.Add(msg);
    }
    public void clearMsgs()
    {
        mPageMsg.Clear();
    }
    // 向Page分发Event消息
    public virtual void TriggerEnterEvent()
    {
        if(OnEnterEvent != null)
        {
            OnEnterEvent();
        }
    }
    public virtual void TriggerBackEvent()
    {
        if(OnBackEvent != null)
        {
            OnBackEvent();
        }
    }
    /// <summary>
    /// Only events whose name is a key in m_Events and whose mFunc is set are run; this overload
    /// passes an empty list, never null.
    /// </summary>
    public virtual void TriggerEvent(EventTag name)
    {
        if (m_Events != null && m_Events.ContainsKey(name))
        {
            MixDebug.Log("Find Call Func:" + name);
            if (m_Events[name].mFunc != null) m_Events[name].mFunc.Invoke(new List<UICoreEventParam>());
        }
    }
    public virtual void TriggerEvent(EventTag name, UICoreEventParam param)
    {
        if (m_Events != null && m_Events.ContainsKey(name))
        {
            MixDebug.Log("Find Call Func:" + name);
            if (m_Events[name].mFunc != null) m_Events[name].mFunc.Invoke(new List<UICoreEventParam>() { param });
        }
    }
    public virtual void TriggerEvent(EventTag name, List<UICoreEventParam> param)
    {
        if (m_Events != null && m_Events.ContainsKey(name))
        {
            MixDebug.Log("Find Call Func:" + name);
            if (m_Events[name].mFunc != null) m_Events[name].mFunc.Invoke(param);
        }
    }
    // 消息派发
    public virtual void SendMsg(UICoreMsg.MsgType type, HEnum name, UICoreMsg msg)
    {
        // NEWPAGE keeps the new page's own isDialog to choose the dialog stack or the page stack,
        // while NEWSINGLE and NEWDIALOG overwrite the flag first.
        if (type == UICoreMsg.MsgType.NEWPAGE)
        {
            BasePage page = PagesManager.GetOne().NewPage(name);
            // NewPage has already run here, so a null msg returns after the page is created but
            // before it is pushed.
            if (page == null || msg == null) return;
            page.AddMsg(msg);
            if (page.isDialog)
            {
                PagesManager.GetOne().PushDialogPage(page);
            }
            else
            {
                PagesManager.GetOne().PushPage(page);
            }
        }
        else if (type == UICoreMsg.MsgType.NEWSINGLE)
        {
            BasePage page = PagesManager.GetOne().NewPage(name);
            if (page == null || msg == null) return;
            page.AddMsg(msg);
            page.isDialog = false;
            PagesManager.GetOne().PushPage(page);
        }
        else if (type == UICoreMsg.MsgType.NEWDIALOG)
        {
            BasePage page = PagesManager.GetOne().NewPage(name);
            if (page == null || msg == null) return;
            page.AddMsg(msg);
            page.isDialog = true;
            PagesManager.GetOne().PushDialogPage(page);
        }
        else if (type == UICoreMsg.MsgType.NEWSCRIPT)
        {
            // 脚本界面不会切换 不会执行设置信息 初始化等操作
            Type scriptType = Type.GetType((string)name);//字符串转为类
            Debug.Log("script Type:" + scriptType + ";name=" + (string)name);
            // The component is looked up on this page's GameObject, so repeated NEWSCRIPT messages
            // with the same name reuse one script. The name must convert to a type name that
            // Type.GetType can resolve.
            UICoreScript script = (UICoreScript)gameObject.GetComponent(scriptType);//通过类获得组建
            if (script == null)
            {
                script = (UICoreScript)gameObject.AddComponent(scriptType);//如果没有组建就添加
            }
            if (script != null)
            {
                // No page switch or null check on msg happens on this path; the script receives
                // the message as given.
                script.HandleMsg(msg);//获取script的脚本组建并调用组件更新显示数据
            }
        }
        else
        {
            // Every other type, such as NONE, EXIT, Async or Sync, is appended to an existing page
            // that getPage finds by name.
            BasePage page = PagesManager.GetOne().getPage(name);
            if (page == null || msg == null) return;
            page.AddMsg(msg);
        }
    }
    #endregion

    #region 系统界面切换调用方法
    //返回键Call
    public virtual void OnBackClick()
    {
        // The back key closes whichever page is on top of the PagesManager stack, not necessarily
        // this one.
        PagesManager.GetOne().PopPage();
    }


    // 界面设置为前台、后台时调用
    public virtual void OnSetFront()
    { }

    public virtual void OnSetBackground()
    { }

    #endregion

    public virtual void HandleJumpUrl(List<KeyValuePair<string, string>> param)
    {

    }

}

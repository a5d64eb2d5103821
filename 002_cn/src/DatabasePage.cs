/*
 * A page that manages data-package downloads and activates downloaded Vuforia databases. Init
 * fetches the object tracker, registers activeDatabase for the "activeDatabase" string event, and
 * initialises the download component with this page and the AR camera. activeDatabase loads the
 * dataset at the given absolute path and activates it on the tracker, initialising the tracker
 * first if none is held.
 */
using UnityEngine;
using UnityEngine.UI;


using DG.Tweening;

using Vuforia;



/// <summary>
/// 数据包管理界面
/// </summary>
public class DatabasePage : BasePage
{
    protected Loader.DownloadGlobal m_loader;
    protected ObjectTracker mTracker;
    protected System.Collections.Generic.List<string> mActived = new System.Collections.Generic.List<string>();
    // Use this for initialization
    public DatabasePage()
    {
    }

    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }


    //=======================数据包下载界面方法实现================
    public override void Init()
    {
        base.Init();

        // This may be null; activeDatabase then initialises an ObjectTracker on demand.
        mTracker = MixGoSDKMain.GetOne().getObjectTracker();


        m_loader = GetComponent<Loader.DownloadGlobal>();

        // A string UI event named "activeDatabase" is routed to activeDatabase, and its string
        // parameter carries the database path.
        m_Events.Add(EventTag.UICOREEVENT_STRING, new StringEvent("activeDatabase", activeDatabase));

        if (m_loader != null)
        {
            m_loader.Init(this, MixGoSDKMain.GetOne().getARCamera());
        }
        else
        {
            MixDebug.LogError("Error Downloag Global Init!");
        }
    }

    public override void UnInit()
    {
        base.UnInit();
        // If activeDatabase runs after this, it initialises and fetches the tracker again itself.
        mTracker = null;
    }

    public override void TriggerEnterEvent()
    {
        base.TriggerEnterEvent();
    }

    public override void TriggerBackEvent()
    {
        base.TriggerBackEvent();
    }

    //激活数据库

    public virtual void activeDatabase(StringParam param)
    {
        // A new DataSet is created on every call instead of reusing one, so each activation adds
        // its own dataset to the tracker.
        DataSet dataSet = null;
        string databasePath = param.stringParam;

        MixDebug.Log("Active Database:" + param.stringParam);

        if (VuforiaRuntimeUtilities.IsVuforiaEnabled() && !string.IsNullOrEmpty(databasePath) && !mActived.Contains(databasePath))
        {
            if (string.IsNullOrEmpty(databasePath))
            {
                return;
            }
            if (dataSet == null)
            {
				if (mTracker == null) {
					TrackerManager.Instance.InitTracker<ObjectTracker>();
                    mTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
				}
                if (mTracker != null)
                {
                    dataSet = mTracker.CreateDataSet();
                }

                if (dataSet == null)
                {
                    MixDebug.LogError("create dataset fail!");
                    return;
                }
            }
            // STORAGE_ABSOLUTE treats the path as a full file-system path. If the load fails,
            // nothing is activated.
            if (dataSet.Load(databasePath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE) && mTracker != null)
            {
                mTracker.ActivateDataSet(dataSet);
                mActived.Add(databasePath);
                MixDebug.Log("Active Success at:" + databasePath);
            }
        }
    }

}

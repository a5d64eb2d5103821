/*
 * Polls every frame until Vuforia is running and the static DataBasePath is set, then loads that
 * absolute-path dataset into the object tracker and activates it. The tracker and dataset are
 * created once and reused if a load fails; after a successful load the component stops trying.
 */
using UnityEngine;
using Vuforia;

/// <summary>
/// 这个脚本用来加载Vuforia的图像数据库
/// </summary>
public class DatabaseLoader : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; setting it later still takes effect on the next frame while nothing
    /// has been loaded.
    /// </summary>
    public static string DataBasePath;
    bool mLoaded;
    DataSet mDataset;
    ObjectTracker mTracker;
    private void Update()
    {
        if (VuforiaRuntimeUtilities.IsVuforiaEnabled() && !mLoaded)
        {
            string dataBasePath = DataBasePath;
            if (string.IsNullOrEmpty(dataBasePath))
            {
                return;
            }
            if (mDataset == null)
            {
                mTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
                mDataset = mTracker.CreateDataSet();
            }
            if (mDataset.Load(dataBasePath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                //这个是个硬要素，如果数据库被Load过一次，可以休息了
                mLoaded = true;
                if (mTracker != null)
                {
                    mTracker.ActivateDataSet(mDataset);
                }
               
            }
        }
    }
}

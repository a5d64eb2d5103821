/*
 * Starts loading the front resources of every scene cached under the current image id, one
 * coroutine per resource, without the sliced runner.
 */
using System.Collections.Generic;

namespace TaskQueue
{
    /// <summary>
    /// Local Pake  Front (Texture ,XML) Res
    /// </summary>
    //path =（Application.dataPath+Save_Zip_Dir）
    public class LocalFrontTask : FrontTask
    {
        public LocalFrontTask(string path)
        {
            isPureTask = true;
            DataPath = path;
        }

        public override void InitTask(TaskDesc desc, MemCache.TaskTable table)
        {
            mTaskDesc = desc;
            mTaskTable = table;
            // mFrontTask starts empty, and this class's StartTask adds nothing to it.
            mFrontTask = new List<TaskContent<ResouseDesc>>();
        }
        public override void StartTask()
        {
            var scenes = mTaskTable.getCacheOrNew(mTaskDesc.img_id).getScenes();
            foreach (var scene in scenes)
            {
                var fronts = scene.frontLists;
                foreach (var front in fronts)
                {
                    // Each front carries its own context to DownloadFrontRes: the image id, the
                    // parent scene and scene names, and the front count of its scene, e.g. every
                    // front of a 3-front scene gets MODELID 3.
                    front.Reserve1 = mTaskDesc.img_id;
                    front.Reserve2 = scene.parentSceneName;
                    front.Reserve3 = scene.sceneName;
                    front.MODELID = fronts.Count;
                    mTaskDesc.coroutine_task_event(DownloadFrontRes, mTaskDesc, front);
                }
            }
        }

    }

}

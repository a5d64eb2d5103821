/*
 * Loads a stage's config text from a local file named after the image id instead of downloading
 * it, then finishes the stage at once. InitTask prepares platform and table data and a fresh
 * config container. StartTask reads ConfigPath + img_id + ".txt", stores its text (empty when the
 * file is missing), signals that the config is done and reports itself finished so the chain can
 * move on.
 */
using System.IO;
using System.Threading.Tasks;
namespace TaskQueue
{
    /// <summary>
    /// Local Packege Config Task Local Data
    /// </summary>
    ///  File path by  （ Application.dataPath + Local_Zip_Path ）
    public class LocalConfigTask : ConfigTask
    {
        private string ConfigPath;
        public LocalConfigTask(string path)
        {
            ConfigPath = path;
        }
        public override void InitTask(TaskDesc desc, MemCache.TaskTable table)
        {
            mTaskDesc = desc;
            mTaskTable = table;
            InitPlatform();
            InitTaskTable(desc.img_id);
            configTask = new TaskContent<string>();
        }

        public override void StartTask()
        {
            string img_id = mTaskDesc.img_id;

            if (File.Exists(ConfigPath + img_id + ".txt"))
            {
                string result = File.ReadAllText(ConfigPath + img_id + ".txt");
                if (string.IsNullOrEmpty(result))
                {
                    setConfigData(mTaskDesc.img_id, "");
                }
                else
                {
                    setConfigData(mTaskDesc.img_id, result);
                }
            }
            else
            {
                MixDebug.LogError("Path is not found!" + ConfigPath + img_id + ".txt");
                setConfigData(mTaskDesc.img_id, "");
            }

            setOnConfigDone(configTask.data);
            // wid -1 because no queued item exists; the base counters decide whether this ends the
            // stage.
            OnTaskFinished(-1, 0, "Finished!");
        }
    }
}

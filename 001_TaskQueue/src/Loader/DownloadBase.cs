/*
 * Acts as the Unity component base for AR content loaders. It keeps one TaskTable shared by every
 * instance, starts a chain of download tasks for an AR id, and ticks whichever task is current
 * from Update. It also exposes the cached targets, configs and scenes that the tasks produce.
 * RunTasks packs callbacks, coroutine launchers and an instantiate hook into a TaskDesc, points
 * mCurTask at mConfigTask, and lets each task hand off to a successor through taskSwitch_event.
 * The selected target lives in mPickObject, whose name encodes the AR id and a UI setting that
 * ClearCache and SwitchScene(bool) read back. Scene switching toggles the active children under a
 * cache's rootContainer, and pointer and gesture events are forwarded to the page given to Init.
 */
using UnityEngine;
using LitJson;
using MemCache;
using TaskQueue;
using ZentaTo.Mutual;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

namespace Loader
{
    public class DownloadBase : LoaderBase
    {
        //支持不同平台的target目录资源
        private static KeyValuePair<RuntimePlatform, string>[] SUPPORT_TARGETS = {
					new KeyValuePair<RuntimePlatform, string> ( RuntimePlatform.Android, "android" ),
					new KeyValuePair<RuntimePlatform, string> ( RuntimePlatform.IPhonePlayer, "ios" ),
					new KeyValuePair<RuntimePlatform, string> ( RuntimePlatform.WindowsEditor, "x64" ),
					new KeyValuePair<RuntimePlatform, string> ( RuntimePlatform.WebGLPlayer, "webgl" )
				};

        //需要复制到Target中的资源文件夹
        static string[] ASSET_DIRS = { "models", "resources/textures" };
        //Target目录名
        public static string FIXED_TARGET_NAME = "TargetParent";

        public enum ClearFlag
        {
            /// <summary>
            /// With a selected target, this value fails the flag &gt;= 0 test in ClearCache, so
            /// nothing is cleared there. With no selected target, ClearCache still clears
            /// everything.
            /// </summary>
            CLEAR_NONE = -1,

            /// <summary>
            /// Zero is not a bit, so ClearCache tests it by equality. It only takes effect when
            /// passed alone, never combined with other bits.
            /// </summary>
            CLEAR_GLOBAL_CONFIG = 0,    //泛缓存

            CLEAR_TARGET_OBJECT = 1,    //具体target中与清理标志比对保存的缓存
            CLEAR_TARGET_PRS = 1 << 1,  
            CLEAR_TARGET_CONFIG = 1 << 2,  
            CLEAR_TARGET_INDEX = 1 << 3,  

            CLEAR_EXCEPT_OBJECT = 1 << 4, //具体target中除了与清理标志比对保存的缓存
            CLEAR_EXCEPT_PRS = 1 << 5,
            CLEAR_EXCEPT_CONFIG = 1 << 6,
            CLEAR_EXCEPT_INDEX = 1 << 7,

            /// <summary>
            /// Equals 15, the low four bits. ClearCache then runs the four per-target clears for
            /// the selected id.
            /// </summary>
            CLEAR_TARGET_MODE = ( CLEAR_TARGET_OBJECT | CLEAR_TARGET_PRS | CLEAR_TARGET_CONFIG | CLEAR_TARGET_INDEX ),
            /// <summary>
            /// Equals 240, the high four bits. These select the clearExcept calls on the task table
            /// rather than the clearTarget ones.
            /// </summary>
            CLEAR_EXCEPT_MODE = ( CLEAR_EXCEPT_OBJECT | CLEAR_EXCEPT_PRS | CLEAR_EXCEPT_CONFIG | CLEAR_EXCEPT_INDEX ),

            /// <summary>
            /// Equals 255, which is also what CLEAR_TARGET_MODE | CLEAR_EXCEPT_MODE gives.
            /// ClearCache treats this exact value as a request for a full clear rather than testing
            /// its bits.
            /// </summary>
            CLEAR_ALL = ( CLEAR_TARGET_OBJECT | CLEAR_TARGET_PRS | CLEAR_TARGET_CONFIG | CLEAR_TARGET_INDEX | CLEAR_EXCEPT_OBJECT | CLEAR_EXCEPT_PRS | CLEAR_EXCEPT_CONFIG | CLEAR_EXCEPT_INDEX ),
        }

        public enum LoadType
        {
            LOAD_NONE = 0,
            LOAD_FRONT = 1,
            LOAD_BACK = 2,
            LOAD_INIT = 3,
            LOAD_GLOBAL = 4,
            LOAD_TEMPLATE = 5,
            LOAD_DATABASE = 6,
        }
       
        public Camera mCamera;   //虚拟摄像机
        protected Camera ARCamera; //AR摄像机(虚实融合)
        //挂载真实世界物体
        protected GameObject mPickObject;
        public GameObject mTargetContainer;

        protected string mRuntimePlatform = "android"; //当前运行环境

        protected int mColliderType = 1;
        protected int mGestureType = 1;
        /// <summary>
        /// UnInit passes this flag to ClearCache. The default is a full clear unless setClearFlag
        /// has changed it.
        /// </summary>
        protected int mClearFlag = (int)ClearFlag.CLEAR_ALL;

        /// <summary>
        /// Null unless a subclass assigns it. RunTasks calls InitTask on it directly, so it must be
        /// set before RunTasks is used.
        /// </summary>
        protected ConfigTask mConfigTask = null;
        protected FrontTask mFrontTask = null;
        protected BackgroundTask mBackTask = null;
        /// <summary>
        /// The task Update ticks each frame. RunTasks sets it to mConfigTask, and the tasks move it
        /// on through taskSwitch_event. While it is non-null, RunTasks refuses to start another
        /// chain.
        /// </summary>
        protected ISuccessorTask mCurTask = null;
        /// <summary>
        /// Static, so every loader instance reads and clears the same caches.
        /// </summary>
        public static TaskTable mTaskTable = new TaskTable();
        protected BasePage mBasePage = null;

        /// <summary>
        /// Given to each TaskDesc as its config. All task chains started by this instance therefore
        /// see the same switches object.
        /// </summary>
        protected TaskConfig mTaskSwitches = new TaskConfig(); //运行时识别判断的开关缓存

        static DownloadBase()
        {
            // The task table calls this hook to remove GameObjects it owns. A null object is
            // ignored rather than handed to Destroy.
            mTaskTable.DestoryEvent = delegate( GameObject obj )
            {
                if ( obj == null )
                {
                    return;
                }
                MixDebug.Log( "Destory name:" + obj.name );
                Destroy( obj );
            };
        }

        /// <summary>
        /// These three delegates are copied into the TaskDesc when RunTasks starts. Reassigning
        /// them afterwards does not change the callbacks of a chain already running.
        /// </summary>
        public System.Action<DownloadBase.LoadType, string> OnBeforeEvent;
        public System.Action<DownloadBase.LoadType, string, int> OnAfterEvent;
        public System.Action<DownloadBase.LoadType, string, long, long> OnUpdateEvent;

        public DownloadBase ()
        {
        }

        ~DownloadBase ()
        {
        }

        public virtual void Start ()
        {
        }

        //要求在子类引用这个基类Update，否则可能存在问题
        public virtual void Update ()
        {
            // No task runs until RunTasks has started one. Init also resets this to null.
            if ( mCurTask != null )
            {
                mCurTask.UpdateTask();
            }
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        public virtual void OnDestory()
        {
        }

        // Unity sends OnDestroy; the pages' cleanup is written under OnDestory.
        void OnDestroy()
        {
            OnDestory();
        }

        public virtual void Init ( BasePage page, Camera camera )
        {
            // Dropping the current task here lets a later RunTasks start a fresh chain.
            mCurTask = null;
            mBasePage = page;      //Downloader的运行环境，例如GamePage
            ARCamera = camera;

            foreach ( KeyValuePair<RuntimePlatform, string> p in SUPPORT_TARGETS )
            {
                if ( Application.platform == p.Key )
                {
                    mRuntimePlatform = p.Value;
                    break;
                }
            }
        }

        public override void UnInit ()
        {
            // Uses the stored mClearFlag. For example, a flag of 15 with a selected target only
            // clears that target's four per-target caches, while 255 clears everything.
            ClearCache( mClearFlag );
        }

        public virtual void BackClick ()
        {
        }

        public virtual void setColliderType ( int type )
        {
            mColliderType = type;
        }

        public virtual void setGestureType ( int type )
        {
            mGestureType = type;
        }

        public virtual GameObject getTargetParent ()
        {
            return mTargetContainer;
        }

        public void setTarget ( GameObject obj )
        {
            mPickObject = obj;
        }

        public GameObject getTarget ( string id )
        {
            // The id is checked first so that an unknown id returns null instead of reaching
            // getCacheOrNew.
            if ( !mTaskTable.HasCache ( id ) )
            {
                return null;
            }
            else
            {
                return mTaskTable.getCacheOrNew ( id ).rootContainer;
            }
        }

        /// <summary>
        /// Get the instance of the selected TargetParent
        /// </summary>
        /// <returns>If none TargetParent selected, it will return null.</returns>
        public virtual GameObject getSelectTarget ()
        {
            return mPickObject;
        }

        /// <summary>
        /// Gets the attributes of the selected TargetParent
        /// </summary>
        /// <returns>See KeyValuePair<string, int> return, key is AR id string, and value means Config"s UI_setting. If the value is -1, 
        /// it represents the default config. Or it will use the config to operate and display UI memu.</returns>
        public virtual KeyValuePair<string, int> getSelectTargetId ()
        {
            // Returns the pair the selected object's name encodes. For example, a name of 32 or
            // more characters such as "<32-char id>_2" yields (id, 2). A long name without an
            // underscore yields (name, -1). Anything shorter than 32 characters yields ("", -1).
            if ( mPickObject == null )
            {
                return new KeyValuePair<string, int> ( "", -1 );
            }
            else
            {
                string name = mPickObject.name;
                if ( name.Length < 32 )
                {
                    return new KeyValuePair<string, int> ( "", -1 );
                }
                else
                {
                    if ( !name.Contains ( "_" ) )
                    {
                        return new KeyValuePair<string, int> ( name, -1 );
                    }
                    else
                    {
                        // Only the first two underscore-separated parts are read. int.Parse throws
                        // if the second part is not an integer.
                        string[] names = name.Split ( '_' );
                        return new KeyValuePair<string, int> ( names[ 0 ], int.Parse ( names[ 1 ] ) );
                    }
                }
            }
        }

        /// <summary>
        /// Remove the selected TargetParent from screen.
        /// </summary>
        public virtual void removeTarget ()
        {
            if ( mPickObject != null )
            {
                // Only the reference is dropped; the GameObject itself stays in the scene.
                mPickObject = null;
            }
        }

        public virtual int getClearFlag ()
        {
            return mClearFlag;
        }

        public virtual void setClearFlag ( int flag = (int)ClearFlag.CLEAR_ALL )
        {
            mClearFlag = flag;
        }

        public virtual Camera getCamera ()
        {
            return mCamera;
        }

        public virtual Camera getARCamera ()
        {
            return ARCamera;
        }

        /// <summary>
        ///  Get the config data including settings.
        /// </summary>
        /// <returns>See ConfigData struct</returns>
        public virtual ConfigData getConfigData ( string id )
        {
            return mTaskTable.getCacheOrNew ( id ).configData;
        }

        /// <summary>
        /// Get the current displaying scene"s index in scene list.
        /// </summary>
        /// <param name="id">AR id string</param>
        /// <returns>the index integer</returns>
        public virtual int getCurSceneIdx ( string id )
        {
            // An id with no scenes reports index 0 rather than asking the cache.
            DataCache dc = mTaskTable.getCacheOrNew ( id );
            if ( dc.getScenes ().Count <= 0 )
            {
                return 0;
            }
            return dc.getCurSceneIdx ();
        }

        public virtual int getAllSceneCnt ( string id )
        {
            return mTaskTable.getCacheOrNew ( id ).getScenes ().Count;
        }

        /// <summary>
        /// Get the names of all scenes in scene list.
        /// </summary>
        /// <param name="id">AR id string</param>
        /// <returns>The name list as List<string></returns>
        public virtual List<string> getAllSceneNames ( string id )
        {
            List<string> names = new List<string>();
            foreach ( SceneData scene in mTaskTable.getCacheOrNew ( id ).getScenes () )
            {
                names.Add ( scene.sceneName );
            }
            return names;
        }

        public virtual string getRunPlatform ()
        {
            return mRuntimePlatform;
        }

        public virtual void setPlatform ( string platform )
        {
            mRuntimePlatform = platform;
        }

        /// <summary>
        /// Clear current cache settings and TargetParent instances.
        /// </summary>
        /// <param name="flag">Clear cache flags as ClearFlag</param>
        public virtual void ClearCache ( int flag = (int)ClearFlag.CLEAR_ALL )
        {
            // The empty key returned for no selection, or for an object whose name is too short,
            // sends the call down the full-clear branch.
            string targetId = getSelectTargetId().Key;

            // A full clear happens either when nothing usable is selected or when flag is exactly
            // CLEAR_ALL. Otherwise each bit below is tested on its own.
            if ( string.IsNullOrEmpty ( targetId ) || ( flag == (int)ClearFlag.CLEAR_ALL ) )
            {
                mTaskTable.clearGlobalConfig ();
                mTaskTable.clearAllCacheSafe ();
            }
            else if ( flag >= 0 )
            {
                MixDebug.Log ( "target:" + targetId );
                if ( (int)ClearFlag.CLEAR_GLOBAL_CONFIG == flag )
                {
                    mTaskTable.clearGlobalConfig ();
                }
                // The clearTarget calls run in the order PRS, config, object, index, whatever
                // order the bits are written in.
                if ( ( flag & (int)ClearFlag.CLEAR_TARGET_PRS ) != 0 )
                {
                    mTaskTable.clearTargetPRS ( targetId, true );
                }
                if ( ( flag & (int)ClearFlag.CLEAR_TARGET_CONFIG ) != 0 )
                {
                    mTaskTable.clearTargetConfig ( targetId, true );
                }
                if ( ( flag & (int)ClearFlag.CLEAR_TARGET_OBJECT ) != 0 )
                {
                    mTaskTable.clearTargetObject ( targetId, true );
                }
                if ( ( flag & (int)ClearFlag.CLEAR_TARGET_INDEX ) != 0 )
                {
                    mTaskTable.clearTargetIndex ( targetId, true );
                }

                if ( ( flag & (int)ClearFlag.CLEAR_EXCEPT_PRS ) != 0 )
                {
                    mTaskTable.clearExceptPRS ( targetId );
                }
                if ( ( flag & (int)ClearFlag.CLEAR_EXCEPT_CONFIG ) != 0 )
                {
                    mTaskTable.clearExceptConfig ( targetId );
                }
                if ( ( flag & (int)ClearFlag.CLEAR_EXCEPT_OBJECT ) != 0 )
                {
                    mTaskTable.clearExceptObject ( targetId );
                }
                if ( ( flag & (int)ClearFlag.CLEAR_EXCEPT_INDEX ) != 0 )
                {
                    mTaskTable.clearExceptIndex ( targetId );
                }
            }
            // Runs after every branch, including the no-op case of CLEAR_NONE, so assets freed
            // from the caches are released from memory.
            Resources.UnloadUnusedAssets ();
        }


        public virtual bool SwitchScene ( string id, int cloned, bool isRight )
        {
            MixDebug.Log ( "SwitchScene:" + id + ";direct:" + isRight );
            DataCache curDc = mTaskTable.getCacheOrNew ( id );
            // A non-negative cloned value switches inside that clone's cache instead of the main
            // one. getClearedCache can return null, which the next check handles.
            if ( cloned >= 0 )
            {
                curDc = mTaskTable.getClonedCache ( id, cloned );
            }
            if ( curDc == null )
            {
                return false;
            }

            if ( curDc.getScenes ().Count <= 0 )
            {
                return false;
            }

            // The current scene is read before switchScene moves the index, so both the outgoing
            // and the incoming scene are known.
            SceneData lastScene = curDc.getCurScene ();
            SceneData nextScene = curDc.switchScene ( isRight );
            if ( nextScene == null || lastScene == null )
            {
                return false;
            }

            MixDebug.Log ( "SwitchScene to:" + lastScene.sceneName );

            if ( curDc.rootContainer != null )
            {
                // Children of rootContainer are looked up by scene name. If either is missing, it
                // is skipped, and the method still returns true.
                Transform LastTransform = curDc.rootContainer.transform.Find ( lastScene.sceneName );
                Transform NextTransform = curDc.rootContainer.transform.Find ( nextScene.sceneName );

                if ( LastTransform != null )
                {
                    LastTransform.gameObject.SetActive ( false );
                }
                if ( NextTransform != null )
                {
                    NextTransform.gameObject.SetActive ( true );
                }
                return true;
            }

            return false;
        }

        //名称切换最后一个的设置为可激活的
        public virtual bool SwitchScene ( string id, string name )
        {
            DataCache curDc = mTaskTable.getCacheOrNew ( id );
            if ( curDc.getScenes ().Count <= 0 )
            {
                return false;
            }

            SceneData nextScene = curDc.switchScene ( name );
            if ( nextScene == null )
            {
                return false;
            }

            MixDebug.Log ( "SwitchScene to:" + nextScene.sceneName );

            if ( curDc.rootContainer != null )
            {
                // Every child is deactivated, and the loop does not stop at a match. With two
                // children named "Room" and "room", the later one is the one activated. If nothing
                // matches, all children end up inactive while the method still returns true.
                Int32 cnt = curDc.rootContainer.transform.childCount;
                Transform NextTransform = null;
                for ( Int32 i = 0; i < cnt; i++ )
                {
                    Transform child = curDc.rootContainer.transform.GetChild ( i );
                    if ( child.name.ToLower().Equals ( name.ToLower() ) )
                    {
                        NextTransform = child;
                    }
                    child.gameObject.SetActive ( false );
                }
                if ( NextTransform != null )
                {
                    NextTransform.gameObject.SetActive ( true );
                }
                return true;
            }
            else
            {
                MixDebug.LogError ( "Switch Target is Null!" );
                return false;
            }
        }

        public virtual bool SwitchScene ( string id, int idx )
        {
            DataCache curDc = mTaskTable.getCacheOrNew ( id );
            if ( curDc.getScenes ().Count <= 0 )
            {
                return false;
            }

            SceneData nextScene = curDc.getScene ( idx );
            if ( nextScene == null )
            {
                return false;
            }

            MixDebug.Log ( "SwitchScene to:" + nextScene.sceneName );

            // Unlike the other overloads, this one activates the scene's own gameTarget rather
            // than looking up a child by name. It fails unless both gameTarget and rootContainer
            // exist.
            if ( nextScene.gameTarget != null && curDc.rootContainer != null )
            {
                Int32 cnt = curDc.rootContainer.transform.childCount;
                for ( Int32 i = 0; i < cnt; i++ )
                {
                    curDc.rootContainer.transform.GetChild ( i ).gameObject.SetActive ( false );
                }
                MixDebug.Log ( "SwitchScene do:" + nextScene.gameTarget + ";count:" + cnt );
                nextScene.gameTarget.SetActive ( true );
                return true;
            }
            return false;
        }

        public virtual void SwitchScene ( bool isRight )
        {
            // Acts on the main cache (cloned = -1) of whatever target is selected. With no
            // selection, the key is "", which goes to getCacheOrNew.
            KeyValuePair<string, int> id = getSelectTargetId ();
            SwitchScene ( id.Key, -1, isRight );
        }

        public virtual void OnFirstCreate ()
        {
        }

        public virtual void OnNonFirstCreate ()
        {
        }

        public virtual void OnSelectObject ( Transform selectObj, ClickType click )
        {
            if ( mBasePage != null )
            {
                mBasePage.OnSelectObject ( selectObj, click );
            }
        }

        public virtual void OnUnSelectObject ( Transform unselectObj, Transform selectObj, ClickType click )
        {
            if ( mBasePage != null )
            {
                mBasePage.OnUnSelectObject ( unselectObj, selectObj, click );
            }
        }

        /// <summary>
        /// Without a page, the begin event is allowed by returning true. With a page, the page's
        /// answer is passed through.
        /// </summary>
        public virtual bool OnBeginObject ( Transform obj, Vector3 pos, AttachType type )
        {
            if ( mBasePage != null )
            {
                return mBasePage.OnBeginObject ( obj, pos, type );
            }
            return true;
        }

        public virtual void OnEndObject ( Transform obj, Vector3 pos, AttachType type )
        {
            if ( mBasePage != null )
            {
                mBasePage.OnEndObject ( obj, pos, type );
            }
        }

        public virtual void OnMoveObject ( Transform obj, AttachType type )
        {
            if ( mBasePage != null )
            {
                mBasePage.OnMoveObject ( obj, type );
            }
        }

        public virtual void OnRotateObject ( Transform obj, AttachType type )
        {
            if ( mBasePage != null )
            {
                mBasePage.OnRotateObject ( obj, type );
            }
        }

        public virtual void OnScaleObject ( Transform obj, AttachType type )
        {
            if ( mBasePage != null )
            {
                mBasePage.OnScaleObject ( obj, type );
            }
        }

        public virtual void OnTriggerObject ( Transform obj, ActionType type )
        {
            if ( mBasePage != null )
            {
                mBasePage.OnTriggerObject ( obj, type );
            }
        }

        //这里的path以/结尾
        protected string extractLastName ( string path )
        {
            // Returns the part after the last '/' or '\'. For example, "a/b/c.png" gives "c.png",
            // and "dir/sub/" gives "". A path with neither separator is returned unchanged.
            if ( path == "" )
            {
                return "";
            }
            if ( !path.Contains ( "\\" ) && !path.Contains ( "/" ) )
            {
                return path;
            }
            return path.Substring ( path.LastIndexOfAny ( new char[] { '/', '\\' } ) + 1 );
        }

        /// <summary>
        /// Returns everything before the last separator, so "a/b/c.png" gives "a/b". As with
        /// extractLastName, a path with no separator comes back whole.
        /// </summary>
        protected string extractPrefix ( string path )
        {
            if ( path == "" )
            {
                return "";
            }
            if ( !path.Contains ( "\\" ) && !path.Contains ( "/" ) )
            {
                return path;
            }
            return path.Substring ( 0, path.LastIndexOfAny ( new char[] { '/', '\\' } ) );
        }

        /// <summary>
        /// Expects the last segment to contain a dot. For example, "models/car.fbx" becomes
        /// "car.fbx" and then "car".
        /// </summary>
        protected string extractWithoutExt ( string path )
        {
            path = extractLastName ( path );

            return path.Substring ( 0, path.LastIndexOf ( '.' ) );
        }

        protected void reGetActiveMats ( GameObject targetModel )
        {
            List<Renderer> rs = new List<Renderer>();
            List<Material> mats = new List<Material>();
            // Mesh and skinned renderers are gathered into one list. Only those whose own
            // GameObject is activeSelf contribute materials.
            MeshRenderer[] mrs = targetModel.GetComponentsInChildren<MeshRenderer>();
            SkinnedMeshRenderer[] smrs = targetModel.GetComponentsInChildren<SkinnedMeshRenderer>();
            if ( mrs.Length > 0 )
            {
                rs.AddRange ( mrs );
            }
            if ( smrs.Length > 0 )
            {
                rs.AddRange ( smrs );
            }
            mats.Clear ();
            foreach ( Renderer r in rs )
            {
                if ( r.gameObject.activeSelf == true )
                {
                    mats.AddRange ( r.materials );
                }
            }
        }

        protected void AddObjectColliders ( GameObject obj )
        {
            if ( obj == null )
            {
                return;
            }
            // Includes inactive children because of the true argument. Each call adds one more
            // BoxCollider to every MeshRenderer's object.
            foreach ( MeshRenderer mr in obj.GetComponentsInChildren<MeshRenderer>( true ) )
            {
                mr.gameObject.AddComponent<BoxCollider>();
            }
        }

        /// <summary>
        /// Get the bounds of the model
        /// </summary>
        /// <returns>The bounds of the model.</returns>
        /// <param name="obj">GameObject that wants to get bounds.</param>
        public Bounds GetGroupBounds ( GameObject obj )
        {
            // Rotation is zeroed while measuring so the world-space renderer bounds line up with
            // the object's own axes. It is restored before returning.
            Quaternion quaternion = obj.transform.rotation;
            obj.transform.rotation = Quaternion.Euler ( 0, 0, 0 );

            // Starting from a zero-size box at the object's position means that position is always
            // inside the result, even if no renderer passes the filter.
            Bounds bounds = new Bounds ( obj.transform.position, Vector3.zero );

            // Skips renderers using the "Custom/SimpleAlpha" shader, materials whose name starts
            // with "shadow" in any case or with "MW_shadowmap", and any renderer named "VLand".
            foreach ( Renderer render in obj.GetComponentsInChildren<Renderer>() )
            {
                //Particle effects & vLand not used;
                if ( !render.sharedMaterial.shader.name.Equals ( "Custom/SimpleAlpha" ) &&
                   !render.sharedMaterial.name.ToLower ().StartsWith ( "shadow" ) &&
                   !render.sharedMaterial.name.StartsWith ( "MW_shadowmap" ) &&
                   !render.name.Equals ( "VLand" ) )
                {
                    bounds.Encapsulate ( render.bounds );
                }

            }

            // The centre becomes an offset from the object's position, while the size is divided
            // per axis by lossyScale. For example, a world size of (4,4,4) on an object scaled 2
            // gives (2,2,2).
            Vector3 localPos = bounds.center - obj.transform.position;
            bounds.center = localPos;
            Vector3 scale = obj.transform.lossyScale;
            bounds.size = new Vector3 ( bounds.size.x / scale.x, bounds.size.y / scale.y, bounds.size.z / scale.z );

            MixDebug.Log ( "The local bounds of this model is " + bounds );

            obj.transform.rotation = quaternion;

            return bounds;
        }
        
        public virtual void TestTasks(string targetId)
        {
        }
        
        public virtual void RunTasks ( string id, Action<string, int> onSuccess, Action<string, long, long> onUpdate, Action<string, int, string> onFail )
        {
            MixDebug.Log ( "Run Tasks!" );

            // Only one task chain runs at a time. A second call while mCurTask is set returns
            // without calling any of the callbacks.
            if ( mCurTask != null )
            {
                return;
            }

            // The -1, -1 pair is reported before any work starts.
            onUpdate ( id, -1, -1 );

            MixDebug.Log ( "New Net Task!" + id );
            TaskDesc taskDesc = new TaskDesc ();
            taskDesc.img_id = id;
            taskDesc.config = mTaskSwitches;
            taskDesc.downSuccess_event = onSuccess;
            taskDesc.downUpdate_event = onUpdate;
            taskDesc.downFail_event = onFail;
            taskDesc.before_event = this.OnBeforeEvent;
            taskDesc.after_event = this.OnAfterEvent;
            taskDesc.update_event = this.OnUpdateEvent;
            // These hooks give tasks access to this component's GameObject, Object.Instantiate and
            // StartCoroutine. Coroutines started through them therefore live on this
            // MonoBehaviour.
            taskDesc.self_event = delegate ()
            {
                return this.gameObject;
            };
			
        	taskDesc.initialize_event = delegate ( UnityEngine.Object obj )
            {
                return (UnityEngine.GameObject)UnityEngine.Object.Instantiate ( obj );
            };

            taskDesc.coroutine_str_event = delegate ( Func<string, IEnumerator> routine, string param )
            {
                this.StartCoroutine ( routine ( param ) );
            };
            taskDesc.coroutine_strint_event = delegate ( Func<string, int, IEnumerator> routine, string p1, int p2 )
            {
                this.StartCoroutine ( routine ( p1, p2 ) );
            };
            taskDesc.coroutine_task_event = delegate ( Func<TaskDesc, ResouseDesc, IEnumerator> routine, TaskDesc p1, ResouseDesc p2 )
            {
                this.StartCoroutine ( routine ( p1, p2 ) );
            };

            // A task hands control to its successor by calling this. Update then ticks the new
            // task from the next frame.
            taskDesc.taskSwitch_event = delegate ( ISuccessorTask next )
            {
                mCurTask = next;
            };

            // mCurTask is set before StartTask, so the config task is already the one Update ticks
            // when it starts.
            mCurTask = mConfigTask;
            mConfigTask.InitTask ( taskDesc, mTaskTable );
            mConfigTask.StartTask ();
        }

        public void DumpAllCaches ()
        {
            // Dumps both the regular caches and the clone caches of the shared static table.
            DownloadBase.mTaskTable.DumpCaches ();
            DownloadBase.mTaskTable.DumpCloneCaches ();
        }

        public void DumpCache ( string id )
        {
            DownloadBase.mTaskTable.DumpCache ( id );
        }

        public void DumpCloneCache ( string id )
        {
            DownloadBase.mTaskTable.DumpCloneCache ( id );
        }
    }
}

/*
 * Drives the command state machine from Unity's frame loop. Start builds a gesture manager bound
 * to this GameObject, then enters and starts an idle state, and Update ticks whichever state is
 * current. GetOne finds the scene instance on its first call and caches it; GetGestureMgr reads
 * the manager through it, so it returns null before Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using ZentaTo.Mutual;

namespace ZentaTo.Mutual
{
    public class RalraToStateMachine : MonoBehaviour
    {
        /*当前状态*/
        private RalraToCmdState curState;

        /*空闲状态*/
        private RalraToCmdState idleState;

        /*手势管理器*/
        private GestureManager mGestureManager;

        /*状态池*/
        private List<RalraToCmdState> mStates;

        /*创建状态机实例*/
        private static RalraToStateMachine mInstance;
        /*获取类实例*/
        public static RalraToStateMachine GetOne()
        {
            // Later calls reuse the cached instance without searching the scene.
            if (mInstance == null)
            {
                mInstance = FindObjectOfType<RalraToStateMachine>();
            }
            return mInstance;
        }
        /*获取手势管理器实例*/
        public static GestureManager GetGestureMgr()
        {
            return RalraToStateMachine.GetOne().mGestureManager;
        }
        // Use this for initialization
        void Start()
        {
            /*创建管理器获取手势*/
            mGestureManager = new GestureManager();
            /*初始化手势*/
            mGestureManager.initGesture(this.gameObject);
            idleState = new RalraToCmdState();
            curState = idleState;
            curState.Start();
        }

        // Update is called once per frame
        void Update()
        {
            if(curState != null) curState.Update();
        }
    }
   
}

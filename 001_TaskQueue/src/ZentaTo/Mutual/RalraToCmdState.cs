/*
 * One state in the command machine, holding a name, a command, enter and leave callbacks, and a
 * map from command to next state. Start and Update forward to the command and do nothing while
 * none is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZentaTo.Mutual
{
    public class RalraToCmdState
    {
        /*当前状态名称*/
        private string name;

        /*当前状态下需要执行的命令*/
        private RalraToCmd cmd;

        /*当前状态可以跳转到的下一个状态*/
        private Dictionary<RalraToCmd, RalraToCmdState> nextStates;

        /** 状态进入时的回调函数 */
        public Action onEnterEvent;
        
        /** 状态离开时的回调函数 */
        public Action onLeaveEvent;
        public void Start()
        {
            if (this.cmd != null) this.cmd.Start();
        }
        public void Update()
        {
            if(this.cmd != null) this.cmd.Update();
        }
    }
}

/*
 * Command hierarchy run by the states. The abstract base offers virtual Start and Update hooks,
 * which a state forwards from its own Start and Update. File, text, image, video and audio
 * commands inherit both hooks unchanged, while play, scale, rotate and move override them with
 * empty bodies.
 */
using UnityEngine;

namespace ZentaTo.Mutual
{
	public class FileCmd : RalraToCmd
	{
		public FileCmd()
		{

		}
	}

	public class TextCmd : RalraToCmd
	{
		public TextCmd()
		{

        }
    }
    public class ImageCmd : RalraToCmd
    {
        public ImageCmd()
        {
        }
    }
    public class VideoCmd : RalraToCmd
    {
        public VideoCmd()
        {
        }
    }
    public class AudioCmd : RalraToCmd
    {
        public AudioCmd()
        {
        }
    }

    public class AnimAction : ICmdCond
    {
        public AnimAction()
        {
        }
        /// <summary>
        /// Returns false for every transform, so this condition never reports a trigger.
        /// </summary>
        public bool isTrigger(Transform obj)
        {
            return false;
        }
    }

	public class PlayCmd : RalraToCmd
	{
        public override void Start()
        {
            
        }
        public override void Update()
        {
        }
    }

    public class ScaleCmd : RalraToCmd
    {
        public override void Start()
        {
            
        }
        public override void Update()
        {
        }
    }
    public class RotateCmd : RalraToCmd
    {
        public override void Start()
        {
            
        }
        public override void Update()
        {
        }
    }
    public class MoveCmd : RalraToCmd
    {
        public override void Start()
        {
            
        }
        public override void Update()
        {
        }
    }
    
    /// <summary>
    /// Carries a command code, a trigger condition and a parameter object; subclasses override only
    /// the two hooks.
    /// </summary>
    public abstract class RalraToCmd
	{
        /*命令编码*/
        protected int cmdCode;

        /*外部是否触发此命令*/
        private ICmdCond cmdCond;

        /*传递参数*/
        private UICoreEventParam cmdParam;
        public virtual void Start()
        {
            
        }
        public virtual void Update()
        {
        }
    }
    public class ActionType : HeritableEnum.HEnum
    {
        /// <summary>
		/// 顶级类型,无任何手势
		/// </summary>
		public static ActionType ACTION_NOE = new ActionType("ACTION_NONE", "ACTION");
        /// <summary>
        /// Protected, so only this class and its subclasses can create values, each passing a name
        /// and a type string to the base.
        /// </summary>
        protected ActionType(string name, string type): base(name, type)
		{

        }
    }
}

/*
 * Position, rotation, scale and parent transform for placing an object. It has identity defaults,
 * a copy constructor, and index access 0 to 3 through getParam.
 */
using UnityEngine;



    public class PosData : UICoreEventParam
    {
        public Vector3 pos;
        public Quaternion rot;
        public Vector3 scale;
        public Transform parent;

        public PosData()
        {
            pos = new Vector3(0, 0, 0);
            rot = Quaternion.identity;
            scale = new Vector3(1, 1, 1);
            parent = null;
        }

        /// <summary>
        /// The vectors and the quaternion are value types rebuilt component by component, so the
        /// copy is independent; parent stays the same Transform reference. A null source leaves
        /// every field at its zero value.
        /// </summary>
        public PosData(PosData other)
        {
            if (other == null)
            {
                return;
            }
            pos = new Vector3(other.pos.x, other.pos.y, other.pos.z);
            rot = new Quaternion(other.rot.x, other.rot.y, other.rot.z, other.rot.w);
            scale = new Vector3(other.scale.x, other.scale.y, other.scale.z);
            parent = other.parent;
        }

        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return pos;
                case 1: return rot;
                case 2: return scale;
                case 3: return parent;
            }
            return null;
        }
    }

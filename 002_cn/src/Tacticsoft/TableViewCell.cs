/*
 * Base for list rows. It remembers which JSON objects it last showed, so subclasses can skip
 * rebuilding when the same objects are bound again. InitCell and InitDoubleCell set needReinit,
 * which overriding subclasses check right after calling the base method.
 */
using LitJson;
using UnityEngine;

namespace Tacticsoft
{
    /// <summary>
    /// 各行のリストを定義するクラス
    /// データバインディングなどをここで行う
    /// </summary>
    public class TableViewCell : MonoBehaviour
	{
        /// <summary>
        /// 再利用プールから取得するアイテムの名前
        /// </summary>
        public virtual string reuseIdentifier
        {
            get
            {
                return this.GetType().Name;
            }
        }
        private JsonData m_LeftRaw;
        private JsonData m_RightRaw;
        /// <summary>
        /// True only when the latest Init call received objects different from those already bound.
        /// </summary>
        protected bool needReinit;

        /// <summary>
        /// 単数の列表示用
        /// </summary>
        /// <param name="data">データバインディングで行する情報</param>
        public virtual void InitCell(JsonData data)
        {
            // This compares references, not values, so an equal but newly parsed JsonData still
            // triggers a rebuild.
            if (m_LeftRaw == data) {
                needReinit = false;
                return;
            }
            m_LeftRaw = data;
            needReinit = true;
        }

        public virtual void InitDoubleCell(JsonData leftData, JsonData rightData)
        {
            // Both sides must be the very same objects to skip; a change on either side rebuilds
            // the whole row.
            if (m_LeftRaw == leftData && m_RightRaw == rightData)
            {
                needReinit = false;
                return;
            }
            m_LeftRaw = leftData;
            m_RightRaw = rightData;
            needReinit = true;
        }

        /// <summary>
        /// 各行の視認性が変更された時にコールバック
        /// </summary>
        public virtual void NotifyBecameVisible()
        {
            
        }

	}
}

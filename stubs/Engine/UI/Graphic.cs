// Stand-in for UnityEngine.UI Graphic, MaskableGraphic, Text, Image, RawImage and GraphicRegistry (uGUI): what they show.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        /// <summary>
        /// Depth here is the graphic's index in a depth-first walk of its canvas's children, cached
        /// per canvas and frame; uGUI reads it from the CanvasRenderer instead.
        /// </summary>
        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();
        public Canvas canvas => GetComponentInParent<Canvas>();

        static Canvas s_DepthCanvas; static int s_DepthFrame; static readonly Dictionary<Graphic, int> s_Depths = new Dictionary<Graphic, int>();
        public int depth
        {
            get
            {
                var c = canvas;
                if (c == null || !IsActive()) return -1;
                if (s_DepthCanvas != c || s_DepthFrame != Time.frameCount)
                {
                    s_DepthCanvas = c; s_DepthFrame = Time.frameCount; s_Depths.Clear();
                    foreach (var g in c.GetComponentsInChildren<Graphic>()) s_Depths[g] = s_Depths.Count;
                }
                return s_Depths.TryGetValue(this, out var d) ? d : -1;
            }
        }

        /// <summary>
        /// Raycast here ignores the point and asks no ICanvasRaycastFilter, unlike uGUI.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => IsActive();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public static class GraphicRegistry
    {
        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas) =>
            canvas == null ? new List<Graphic>() : new List<Graphic>(canvas.GetComponentsInChildren<Graphic>());
    }
}

/*
 * Shows the fill of a linked Filled Image as a truncated whole percentage in the Text on the same
 * object. For example, fillAmount 0.456 shows "45%". It runs in edit mode too. When the image
 * isn't Filled or isn't linked, the text keeps its last value.
 */
using UnityEngine.UI;
using UnityEngine;

namespace UIComponent
{
    [ExecuteInEditMode]
    public class UIProgressText : MonoBehaviour
    {
        Text mProgressText;
        public Image mProgressBar;

        ~UIProgressText()
        {
        }

        // Use this for initialization
        void Awake()
        {
            mProgressText = this.GetComponent<Text>();
            mProgressText.text = "0%";
        }

        void Update()
        {
            if (mProgressBar != null && mProgressText != null)
            {
                if (mProgressBar.type == Image.Type.Filled)
                {
                    int percent = (int)(mProgressBar.fillAmount * 100);
                    mProgressText.text = percent + "%";
                }
            }
        }
    }
}

/*
 * Lays out dimension lines and labels for a box-shaped model. Child objects tagged with
 * ModelLineType are gathered once. CalcDimensions then moves this object to a corner derived from
 * the width, height and depth fields, sets each tagged LineRenderer along one axis with small end
 * ticks, and fills and places the TextMesh labels. Setting isTriggerCal makes the next Update run
 * the layout once and clear the flag; SetDimensionText refreshes only the label strings.
 */
using UnityEngine;

/// <summary>
/// Update also runs in the editor, so setting isTriggerCal in the Inspector redraws the layout
/// outside play mode.
/// </summary>
[ExecuteInEditMode]
public class AutoLine : MonoBehaviour
{
    /// <summary>
    /// Cached child markers; both public methods fill it lazily while it is still null.
    /// </summary>
    private ModelLineType[] mTypes;
    public bool isTriggerCal = false;

    public float mLineWidth = 1;
    public float mLineHeight = 1;
    public float mLineDepth = 1;
    public string mTextWidth = "100cm";
    public string mTextHeight = "100cm";
    public string mTextDepth = "100cm";
    public Vector3 mInitPos = new Vector3(0,0,0);

    void Start()
    {
        mTypes = gameObject.GetComponentsInChildren<ModelLineType>();
    }

    // Update is called once per frame
    void Update()
    {
        // Cleared after one layout so the lines are not recomputed every frame.
        if(isTriggerCal == true)
        {
            CalcDimensions();
            isTriggerCal = false;
        }
    }

    /// <summary>
    /// 用于在生成的时候刷新文字的内容
    /// </summary>
    public void SetDimensionText()
    {
        if (mTypes == null)
        {
            mTypes = gameObject.GetComponentsInChildren<ModelLineType>();
        }
        // Each text marker's object needs a TextMesh; the other marker types are skipped here.
        if (mTypes != null && mTypes.Length > 0)
        {
            foreach (ModelLineType type in mTypes)
            {
                switch (type.type)
                {
                    case ModelLineType.MLineType.LINE_TEXT_WIDTH:
                        type.gameObject.GetComponent<TextMesh>().text = mTextWidth;
                        break;
                    case ModelLineType.MLineType.LINE_TEXT_DEPTH:
                        type.gameObject.GetComponent<TextMesh>().text = mTextDepth;
                        break;
                    case ModelLineType.MLineType.LINE_TEXT_HEIGHT:
                        type.gameObject.GetComponent<TextMesh>().text = mTextHeight;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public void CalcDimensions()
    {
        if (mTypes == null)
        {
            mTypes = gameObject.GetComponentsInChildren<ModelLineType>();
        }
        if (mTypes != null && mTypes.Length > 0)
        {
            // Example: width 2, height 1, depth 4 gives local position (1, -0.5, -2), and the
            // lines below run from there along -x, +y and +z by the full sizes.
            mInitPos = new Vector3(mLineWidth / 2, -mLineHeight / 2, -mLineDepth / 2);
            gameObject.transform.localPosition = mInitPos;
            foreach (ModelLineType type in mTypes)
            {
                switch (type.type)
                {
                    case ModelLineType.MLineType.LINE_WIDTH:
                        // Main lines start at zero and span one full size each: width toward -x,
                        // height toward +y, depth toward +z.
                        type.gameObject.GetComponent<LineRenderer>().SetPositions(new Vector3[] { new Vector3(0, 0, 0), new Vector3(-mLineWidth, 0, 0) });
                        break;
                    case ModelLineType.MLineType.LINE_DEPTH:
                        type.gameObject.GetComponent<LineRenderer>().SetPositions(new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 0, mLineDepth) });
                        break;
                    case ModelLineType.MLineType.LINE_HEIGHT:
                        type.gameObject.GetComponent<LineRenderer>().SetPositions(new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, mLineHeight, 0) });
                        break;
                    case ModelLineType.MLineType.LINE_WIDTH_RIGHT:
                        // End ticks sit at the far end of each main line; the width and depth
                        // ticks rise 0.03 in y, and the height tick steps 0.02 along x and z.
                        type.gameObject.GetComponent<LineRenderer>().SetPositions(new Vector3[] { new Vector3(-mLineWidth, 0, 0),
                            new Vector3(-mLineWidth, 0.03f, 0) });
                        break;
                    case ModelLineType.MLineType.LINE_DEPTH_RIGHT:
                        type.gameObject.GetComponent<LineRenderer>().SetPositions(new Vector3[] { new Vector3(0, 0, mLineDepth),
                            new Vector3(0, 0.03f, mLineDepth) });
                        break;
                    case ModelLineType.MLineType.LINE_HEIGHT_RIGHT:
                        type.gameObject.GetComponent<LineRenderer>().SetPositions(new Vector3[] { new Vector3(0, mLineHeight, 0),
                            new Vector3(0.02f, mLineHeight, 0.02f) });
                        break;
                    case ModelLineType.MLineType.LINE_TEXT_WIDTH:
                        type.gameObject.GetComponent<TextMesh>().text = mTextWidth;
                        // Labels sit 0.15 in from the middle of their line toward the start; for
                        // width 2 the width label lands at x = -0.85.
                        type.gameObject.transform.localPosition = new Vector3(-(mLineWidth / 2 - 0.15f), 0, 0);
                        break;
                    case ModelLineType.MLineType.LINE_TEXT_DEPTH:
                        type.gameObject.GetComponent<TextMesh>().text = mTextDepth;
                        type.gameObject.transform.localPosition = new Vector3(0, 0, mLineDepth / 2 - 0.15f);
                        break;
                    case ModelLineType.MLineType.LINE_TEXT_HEIGHT:
                        type.gameObject.GetComponent<TextMesh>().text = mTextHeight;
                        type.gameObject.transform.localPosition = new Vector3(0, mLineHeight / 2 - 0.15f, 0);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}

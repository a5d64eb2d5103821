/*
 * Marker component that tags a child object with its role in the dimension layout: a main line, a
 * text label, or a left or right end tick for width, height or depth.
 */
using UnityEngine;

public class ModelLineType : MonoBehaviour
{
    public enum MLineType
    {
        LINE_WIDTH,
        LINE_HEIGHT,
        LINE_DEPTH,
        LINE_TEXT_WIDTH,
        LINE_TEXT_HEIGHT,
        LINE_TEXT_DEPTH,
        LINE_WIDTH_LEFT,
        LINE_WIDTH_RIGHT,
        LINE_HEIGHT_LEFT,
        LINE_HEIGHT_RIGHT,
        LINE_DEPTH_LEFT,
        LINE_DEPTH_RIGHT,
    }
    public MLineType type;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

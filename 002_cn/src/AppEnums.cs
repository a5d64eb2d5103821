/// <summary>
/// Declares five separate enums. Each member has an explicit integer value, counting up from zero
/// with no gaps, so stored or exchanged numbers map back to the same names.
/// </summary>
public enum ENUM_AVATAR_RESULT
{
    eResult_Failed = 0,
    eResult_Camera = 1,
    eResult_Picture = 2,
    eResult_Cancel = 3,
    eResult_Success = 4,
    eResult_Finish = 5,
}

public enum TechFlag
{
    MODEL_VIEW_FLAG = 0,
    SCAN_VIEW_FLAG = 1,
    DIY_VIEW_FLAG = 2,
}

public enum UniWebViewOrientation
{
    Portrait = 0,
    LandScape = 1,
}

public enum UniWebViewTransitionEdge
{
    None = 0,
    Top = 1,
    Left = 2,
    Bottom = 3,
    Right = 4,
}

public enum UnityARPlaneEventType
{
    NONE = 0,
    FOUND = 1,
    LOST = 2,
    TIMEOUT = 3,
    NOINIT = 4,
    INITED = 5,
    FAIL = 6,
    UPDATE = 7,
}

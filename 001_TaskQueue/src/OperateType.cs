/*
 * Gesture modes set by the loaders through GestureManager.setOperateType: 0 for the DIY placement
 * (DownloadUser), 1 for the 3D viewer (DownloadModel), 2 for the scanned model (DownloadDevice).
 */
public static class OperateType
{
    public const int PLAYER_ROTATE = 0;
    public const int PLAYER_ROTATE_720 = 1;
}

public enum ViewType
{
    AR3D = 0,
    VR720 = 1,
    RUBIK3D = 2,
}

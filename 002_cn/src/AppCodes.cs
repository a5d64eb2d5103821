/*
 * Codes the server answers with (errcode: 0 success, 2 unauthorized, 14 kicked out by another
 * login) and the share kinds that MixGoSDKMain.ShowShareDialog is given.
 */
public enum LoginStatCode
{
    Success = 0,
    KickOut = 14,
}

public enum MixGoError
{
    OK = 0,
    Unauthorized = 2,
    KickOut = 14,
}

public enum ShareType
{
    WeChat_Fav_Type_Private_Ar = cn.sharesdk.unity3d.ContentType.Image,
    WeChat_Fav_Type_Url = cn.sharesdk.unity3d.ContentType.Webpage,
    WeChat_Fav_Type_Ar = cn.sharesdk.unity3d.ContentType.App,
}

public class SENBDLMainCube : UnityEngine.MonoBehaviour
{
}

/// <summary>
/// Message routed by BasePage.SendMsg: MsgType picks the route, and the other fields carry sender,
/// receiver, timing and payload.
/// </summary>
public class UICoreMsg
{
    public enum MsgType
    {
        NONE        = 0,
        EXIT        = 1,
        NEWPAGE     = 2,
        NEWDIALOG   = 3,
        NEWSINGLE   = 4,
        NEWSCRIPT   = 5,
        Async       = 6,
        Sync        = 7,
    }

    public MsgType mType;
    public long mPeriod;
    public string mMsgData;
    public BasePage mFromPage;
    public BasePage mToPage;
    public UICoreEventParam mMessage;
}

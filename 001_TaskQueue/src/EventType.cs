public enum EventType
{
    NONE = 0,   //无
    CALLONE,   //无返回值事件
    CALLBACK   //有返回值事件
}

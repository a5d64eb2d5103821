namespace ZentaTo.Mutual
{

    //挂载时绑定的事件类型
    public enum AttachType
    {
        MOUSE_LEFT = 0,   //鼠标左键
        MOUSE_RIGHT,   //鼠标右键
        MOUSE_MIDDLE,   //鼠标中键
        MOUSE_SCROLL,      //鼠标滚轮
        TOUCH_ONE,     //单指事件
        TOUCH_TWO,     //双指事件
        TOUCH_THREE,   //三指事件
        TOUCH_FOUR,     //四指事件
        TOUCH_FIVE,    //五指事件
    }
}

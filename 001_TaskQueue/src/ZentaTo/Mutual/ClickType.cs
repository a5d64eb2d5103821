namespace ZentaTo.Mutual
{

    //点击类型
    public enum ClickType
    {
        UI = 0,   //UI上
        OBJECT,   //场景物体上
        SHADOW,   //地面阴影像素
        LAND,     //地面非阴影非空白像素
        NONE      //其他区域
    }
}

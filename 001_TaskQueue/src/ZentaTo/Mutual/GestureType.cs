namespace ZentaTo.Mutual
{
    //手势的操作类型    
    public enum GestureType
    {
        NONE_GESTURE = 0,   //无效
        MOUSE_GESTURE,   //鼠标
        TOUCH_GESTURE,   //触屏
        IMAGE_GESTURE,   //图像
        NETWORK_GESTURE,    //网络
        SENSOR_GESTURE,   //传感器
        VOICE_GESTURE,     //语音 
    }

}

namespace VellaLix.Service.Types
{
    /// <summary>
    /// 设施类型
    /// </summary>
    public enum WinDeviceType
    {
        // 注意：添加新设备类型的时候，不要更改主线之前的下标，只能增加
        BRUCE,        //布鲁斯第4代扫地机
        MATRIX,       //矩阵扫地机
        PC_CLIENT,    //拾音器（PC端门迎）
        DISPATCHER_CLIENT,  //物料分发工作站
        APPSDK,             //答疑机
        PC_ASSISTANT,       //桌面助手
        UNKNOWN             //未知类型
    }
}

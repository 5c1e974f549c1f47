namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Every int here starts at -1, except initDelay, which starts at -101, the value its own
    /// comment ties to automatic init delay. audioEQ and exConfigData start as empty strings.
    /// Newtonsoft.Json keeps an initializer when the key is absent, so -1 after reading means the
    /// JSON did not carry the field, unless the sender itself sent -1.
    /// </summary>
    public class AudioConfig
    {
        /// <summary>
        /// -1 lies outside the 0 and 1 switch values documented for fields below, such as
        /// enableTimestamp, so it cannot be read as on or off.
        /// </summary>
        public int enableDigitalAGC = -1;

        public int micfixedgainvalue = -1;
        
        public int enableAnalogAGC = -1;
        
        public int AECMode = -1;
        
        public int ArrayProcessMode = -1;
        
        public int ArrayProcessParam = -1;

        public int enableANS = -1;

        /// <summary>
        /// nemo兼容；设置是否打开回音消除
        /// </summary>
        public int enableEchoSuppress = -1;

        /// <summary>
        /// 三种级别：
        ///0：关闭
        ///1：默认
        ///2：激进
        /// </summary>
        public int echoSuppressLevel = -1;
        
        public int enableNoiseControl = -1;
        
        public int enableNoiseSuppression = -1;

        /// <summary>
        /// Like the switches, this starts at -1, so an unset level stays distinct from level 0.
        /// </summary>
        public int noiseSuppressLevel = -1;
        
        public int enableDRC = -1;
        
        public int enableHowlingDetect = -1;

        /// <summary>
        /// enum: 默认是2，ios是3
        /// AE对齐开关 0或者不传：关闭，1：开启
        /// </summary>
        public int streamAlignment = -1;

        /// <summary>
        /// 时间戳对齐开关：0或者不传为关闭，1，为开启
        /// </summary>
        public int enableTimestamp = -1;
        
        public int enableLongEchoLength = -1;
        
        /// <summary>
        /// int：启用Digital TeslaAEC对DT_RCA算法
        /// </summary>
        public int enableES_DT_RCA = -1;
        
        /// <summary>
        /// int：启用Digital TeslaAEC对DT_HDMI算法
        /// </summary>
        public int enableES_DT_HDMI = -1;

        /// <summary>
        /// string：MCU EQ参数 across,marlboro,reynolds,hamilton,virginia,center, share_facebook  大陆Nemo101T为：reynolds
        /// default:全场景
        /// hamilton:全场景+语音识别
        /// marlboro：全场景+回音消除（噪声消除简单，回音消除好）
        /// reynolds:北美全场景+语音识别
        /// </summary>
        public string audioEQ = string.Empty;
        
        /// <summary>
        /// The enableAEDumper in DeviceConfigs.ConfigInfo is a separate bool field; this one is an
        /// int with -1 as its default.
        /// </summary>
        public int enableAEDumper = -1;

        /// <summary>
        /// 漂移
        /// </summary>
        public int enableDiagClockDrift = -1;

        /// <summary>
        /// 混响
        /// </summary>
        public int enableDiagReverb = -1;

        /// <summary>
        /// 摄音延迟
        /// </summary>
        public int enableDiagInitDelay = -1;

        /// <summary>
        /// 自动initdelay -101
        /// </summary>
        public int initDelay = -101;

        /// <summary>
        /// （会前会中）设置AE中 AECLiteV20 AdaptiveVadEndpoint 起始频率
        /// default 2500
        /// </summary>
        public int lowUsedBand = -1;

        /// <summary>
        /// （会前会中）设置AE中 AECLiteV20 AdaptiveVadEndpoint 结束频率
        /// default 4000
        /// </summary>
        public int highUsedBand = -1;

        /// <summary>
        /// AECLiteV20参数设置：0:默认  1:更好的smearing控制，更少计算量(SDK测试用:1 不能直接发起11)
        /// default 0
        /// </summary>
        public int FBDelayMode = -1;

        /// <summary>
        /// Smart Beam 算法选择。
        /// 取值范围：0-3
        /// 0：音阵插PC，上NPU处理
        /// 1：音阵<----usb----PC，PC处理，Nemo输出Input_0-Input_1 的双通道差分固定波束信号。NPU 处理
        /// ！新增配置（暂时关闭）
        /// default 0
        /// </summary>
        public int BeamformingMethod = -1;

        /// <summary>
        /// 去混响处理方式  0 关闭  1 NPU(需要麒麟985支持)
        /// default 0
        /// </summary>
        public int dereverbMode = -1;

        /// <summary>
        /// 是否开启线上唤醒
        /// 1开启 其他关闭
        /// default 0
        /// </summary>
        public int enableSpeechRecognition = -1;

        /// <summary>
        /// 降噪模式为固定阵列时，是否驱动主麦
        /// 1驱动 其他不驱动
        /// default 0
        /// </summary>
        public int drivenByMic = -1;

        public int enabledDcRemove = -1;

        /// <summary>
        /// 回音消除 窗口历史长度
        /// 有效范围（0.01s，10s）  单位秒
        /// 默认值 0.1
        /// </summary>
        public int spkHistoryLen = -1;

        /// <summary>
        /// InitDelayOption  0:自动 1:喇叭过驱动检测  2:固定  3:外部初始延时(KTV)
        /// </summary>
        public int initDelayOption = -1;

        /// <summary>
        /// AECAudioEffect(0:AECAeDefault 1:AECAeForMusic 2:AECAeForKtv)
        /// </summary>
        public int aeCase = -1;

        /// <summary>
        /// 关闭前声学下发参数
        /// </summary>
        public int disableAudioEffect = -1;

        /// <summary>音阵阵型为四号四阵列时，配置前视窗大小</summary>
        public int forthDelay = -1;

        /// <summary>音阵阵型为四号四阵列时，配置后视窗大小</summary>
        public int backDelay = -1;

        /// <summary>
        /// Defaults to empty rather than null, but an explicit JSON null still replaces it with
        /// null.
        /// </summary>
        public string exConfigData = string.Empty;
    }
}

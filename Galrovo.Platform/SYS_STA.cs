namespace Galrovo.Platform
{
    /// <summary>
    /// 系统状态
    /// </summary>
    public enum SYS_STA
    {
        IDLE = 0,
        PREPARE,
        FIND_NEXT_ENABLED_WP,
        GENERATE_SCAN_NODE,
        RECOGIZING,
        GENERATE_WELD_PATH,
        WELDING,
        WELDING_PAUSE,
        WELDING_CP,
        FINISH,

        READY = IDLE,
        SYS_IDLE = IDLE,
        START = PREPARE,
        PRE_WPDATA_CHK = FIND_NEXT_ENABLED_WP,
        FIND_EN_WP = FIND_NEXT_ENABLED_WP,
        GEN_SCAN = GENERATE_SCAN_NODE,
        LOOP_RECOG = RECOGIZING,
        SYS_RECOG = RECOGIZING,
        SYS_CALI = GENERATE_WELD_PATH,
        GEN_WELD = GENERATE_WELD_PATH,
        WELD_MOTION = WELDING,
        AUTO = WELDING,
        RUN = WELDING,
        MOTION_INIT = WELDING,
        PAUSE = WELDING_PAUSE,
        WAIT_CONTINUE = WELDING_PAUSE,
        POINT_SETTING = WELDING_PAUSE,
        TEACHING = WELDING_PAUSE,
        MANUAL_ACTION = WELDING_CP,
        NO_EN_WP = FINISH,
        PROCESS_FINISH = FINISH,
    }




}

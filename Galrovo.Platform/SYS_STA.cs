/*
 * System states, with IDLE at 0 and the rest taking consecutive values up to FINISH at 9.
 */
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
        RECOGNIZING,
        GENERATE_WELD_PATH,
        WELDING,
        WELDING_PAUSE,
        WELDING_CP,
        FINISH
    }




}

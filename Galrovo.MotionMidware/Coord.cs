/*
 * Declares the value types that the motion layer passes around. These are a coordinate of seven
 * integers for position, rotation and id, and enums that name coordinate kinds, axes, panel
 * inputs, axis direction settings and a system speed.
 */
namespace Galrovo.MotionMidware
{
    /// <summary>
    /// 机械坐标（0.1mm / 0.1度）
    /// </summary>
    public struct Coord
    {
        public int id;
        public int x;
        public int y;
        public int z;
        public int rx;
        public int ry;
        public int rz;

        /// <summary>
        /// Coord is a struct, so returning this gives the caller its own value, and changing the
        /// result leaves the original untouched.
        /// </summary>
        public Coord copy()
        {
            return this;
        }

        public override string ToString()
        {
            // The id is left out of the text, so two coordinates with different ids but the same
            // position print alike, e.g. (10,0,0,0,0,0).
            return "(" + x + "," + y + "," + z + "," + rx + "," + ry + "," + rz + ")";
        }
    }

    /// <summary>
    /// 运动指令的坐标类型
    /// </summary>
    public enum CoordType
    {
        TCP,
        SPACE,
        RELAT,
        RELAT_WITH_CP,
        WELD_NODE,
        QCLEAN,
        WORK_AREA
    }

    public enum AxisType
    {
        X = 0,
        Y = 1,
        Z = 2,
        /// <summary>
        /// ALL takes the next value after Z, which is 3, so it lies outside the 0..2 values of the
        /// single axes.
        /// </summary>
        ALL,
    }

    /// <summary>
    /// 面板输入
    /// </summary>
    public enum InputType
    {
        START,
        STOP,
        RESET,
        RSTCMP,
        BTN_X_FWD,
        BTN_X_REV,
        BTN_Y_FWD,
        BTN_Y_REV,
        BTN_Z_FWD,
        BTN_Z_REV,
    }

    /// <summary>
    /// 轴方向配置
    /// </summary>
    public enum AxisCfgPara
    {
        X_POS,
        X_NEG,
        Y_POS,
        Y_NEG,
        Z_POS,
        Z_NEG
    }

    /// <summary>
    /// 系统速度（pps）
    /// </summary>
    public enum SysSpeed
    {
        SysSpeed001 = 1000,
    }
}

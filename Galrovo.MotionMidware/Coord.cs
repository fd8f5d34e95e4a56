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

        public Coord copy()
        {
            return this;
        }

        public override string ToString()
        {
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
        ALL,

        x = X,
        y = Y,
        X_AXIS = X,
        Y_AXIS = Y,
        Z_AXIS = Z,
        ALL_AXIS = ALL,
        AXIS_TYPE_X = X,
        AXIS_TYPE_Y = Y,
        AXIS_TYPE_Z = Z,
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

        AXIS_X_ADD = BTN_X_FWD,
        AXIS_X_MINUS = BTN_X_REV,
        AXIS_Y_ADD = BTN_Y_FWD,
        AXIS_Y_MINUS = BTN_Y_REV,
        AXIS_Z_ADD = BTN_Z_FWD,
        AXIS_Z_MINUS = BTN_Z_REV,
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

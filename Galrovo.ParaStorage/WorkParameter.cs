namespace Galrovo.ParaStorage
{
    /// <summary>
    /// Key names for stored parameters. Every member is a const string, so its value is copied into
    /// each calling assembly at compile time. A changed value takes effect there only after those
    /// callers are rebuilt. String equality is ordinal and case-sensitive by default, and some
    /// values are shared: BP_WELD_SPEED and WP_WELD_SPEED are both "WeldSpeed".
    /// </summary>
    public class WorkParameter
    {
        #region 工作参数

        #region 基本工作参数

        /// <summary>
        /// 设备类型
        /// </summary>
        public const string BP_DEVICE_TYPE = "DeviceType";

        /// <summary>
        /// 通讯IP地址
        /// </summary>
        public const string TRANS_IP = "Transip";

        /// <summary>
        /// 通讯端口
        /// </summary>
        public const string TRANS_PORT = "TransPort";

        /// <summary>
        /// 割炬编号
        /// </summary>
        public const string ROBOT_IC = "RobotIc";

        /// <summary>
        /// 焊头号(左焊头/右焊头)
        /// </summary>
        public const string BP_HEAD_NO = "HeadNo";

        /// <summary>
        /// 割炬是否角度校准
        /// </summary>
        public const string BP_WK_GUN_ADJUST = "GunAdjust";

        public const string BP_WORK_AUTO_FIRE = "AutoFire";

        public const string BP_WORK_INIT_OFFSET_X = "WkInitOfsX";

        public const string BP_WORK_INIT_OFFSET_Y = "WkInitOfsY";

        public const string BP_WORK_INIT_OFFSET_Z = "WkInitOfsZ";

        public const string BP_GUN_UP_DIS = "GunUPDis";

        public const string BP_GUN_REF_HEIGHT = "GunRefHeight";

        /// <summary>
        /// 割炬校准方式：2D/3D
        /// </summary>
        public const string WP_CALIB_METHOD = "CalibMethod";

        public const string BP_WORK_POSE = "WorkPose";

        /// <summary>
        /// 当前姿态
        /// </summary>
        public const string BP_WORK_POSE_ID = "WorkPoseID";

        /// <summary>
        /// 扫描方向。当SCAN_NODE=2时为扫哪个方向获取安装角度
        /// </summary>
        public const string BP_SCAN_DIR = "ScanDir";

        /// <summary>
        /// 是否正向
        /// </summary>
        public const string BP_IS_POSITIVE = "IsPos";

        /// <summary>
        /// X轴角度解算系数
        /// </summary>
        public const string BP_SCAN_ANGLE_X = "ScanAgX";

        /// <summary>
        /// Y轴角度解算系数
        /// </summary>
        public const string BP_SCAN_ANGLE_Y = "ScanAgY";

        /// <summary>
        /// Z轴角度解算系数
        /// </summary>
        public const string BP_SCAN_ANGLE_Z = "ScanAgZ";

        /// <summary>
        /// 割枪与相机X距离
        /// </summary>
        public const string BP_TORCH_CAMERA_DIS_X = "TorchCamDisX";

        /// <summary>
        /// 割枪与相机Y距离
        /// </summary>
        public const string BP_TORCH_CAMERA_DIS_Y = "TorchCamDisY";

        /// <summary>
        /// 割枪与相机Z距离
        /// </summary>
        public const string BP_TORCH_CAMERA_DIS_Z = "TorchCamDisZ";

        /// <summary>
        /// X轴姿态系数
        /// </summary>
        public const string BP_SCAN_ANGLE_FACTOR_X = "PoseAgFacX";

        /// <summary>
        /// Y轴姿态系数
        /// </summary>
        public const string BP_SCAN_ANGLE_FACTOR_Y = "PoseAgFacY";

        /// <summary>
        /// Z轴姿态系数
        /// </summary>
        public const string BP_SCAN_ANGLE_FACTOR_Z = "PoseAgFacZ";

        /// <summary>
        /// 普通流动速度 50
        /// </summary>
        public const string BP_SPEED_POS = "SpdPos";

        /// <summary>
        /// 寻位运动速度 10
        /// </summary>
        public const string BP_SPEED_SCAN_POS = "SpdScanPos";

        /// <summary>
        /// 普通运动速度 50
        /// </summary>
        public const string BP_SPEED_GOTO_WELD_START_POS = "SpdToWeldStartPos";

        /// <summary>
        /// 割枪下降速度 40
        /// </summary>
        public const string BP_SPEED_GUN_DOWN = "SpdGunDwn";

        /// <summary>
        /// 复位速度 50
        /// </summary>
        public const string BP_SPEED_RESET = "SpdReset";

        /// <summary>
        /// 清枪速度 80
        /// </summary>
        public const string BP_SPEED_CLEAN = "SpdClean";

        /// <summary>
        /// 焊接速度 20
        /// </summary>
        public const string BP_WELD_SPEED = "WeldSpeed";

        /// <summary>
        /// X轴运动控制速度
        /// </summary>
        public const string BP_SPEED_X_POS = "SpdXPos";

        /// <summary>
        /// Y轴运动控制速度
        /// </summary>
        public const string BP_SPEED_Y_POS = "SpdYPos";

        /// <summary>
        /// Z轴运动控制速度
        /// </summary>
        public const string BP_SPEED_Z_POS = "SpdZPos";

        /// <summary>
        /// 腰部旋转速度 20
        /// </summary>
        public const string BP_SPEED_CP = "SpdCp";

        /// <summary>
        /// 切割电流
        /// </summary>
        public const string BP_SPEED_WELD_AMP = "SpdAMP";

        /// <summary>
        /// 切割电压
        /// </summary>
        public const string BP_SPEED_WELD_VOL = "SpdVOL";

        /// <summary>
        /// 是否使能清枪 1
        /// </summary>
        public const string BP_ENABLE_CLEAN_GUN = "EnableClnGun";

        /// <summary>
        /// 示教盒开 SIO 通道的 X轴坐标 2 [ DI3.6 ] 示教盒开 SIO 通道的Y轴坐标 3 [ DI3.7 ] 示教盒开SIO 通道的Z 轴坐标 4 [ DI3.8 ]
        /// </summary>
        public const string BP_TRM_TP_X = "TrmTpX";
        /// <summary>
        /// Covered by the summary above BP_TRM_TP_X: Y uses SIO channel 3 [DI3.7].
        /// </summary>
        public const string BP_TRM_TP_Y = "TrmTpY";
        /// <summary>
        /// Covered by the summary above BP_TRM_TP_X: Z uses SIO channel 4 [DI3.8].
        /// </summary>
        public const string BP_TRM_TP_Z = "TrmTpZ";

        /// <summary>
        /// 清枪吹气位置x轴对工件原点的偏移（0~1000 mm）100
        /// </summary>
        public const string BP_TRM_CLEAN_X_OFFSET = "TrmClnXOfs";

        /// <summary>
        /// 清枪吹气位置 Y 轴对工件原点的偏移（0~1000 mm） 100
        /// </summary>
        public const string BP_TRM_CLEAN_Y_OFFSET = "TrmClnYOfs";

        /// <summary>
        /// 清枪吹气时割炬 Z 轴对工件的距离（0~200 mm） 50
        /// </summary>
        public const string BP_TRM_CLEAN_DOWN_DIS = "TrmClnDownDis";

        /// <summary>
        /// 剪丝位置X轴对工件原点的偏移（0~1000 mm）100
        /// </summary>
        public const string BP_TRM_CUT_X_OFFSET = "TrmCutXOfs";

        /// <summary>
        /// 剪丝位置Y 轴对工件原点的偏移（0 ~ 1000 mm） 100
        /// </summary>
        public const string BP_TRM_CUT_Y_OFFSET = "TrmCutYOfs";

        /// <summary>
        /// 剪丝时割炬Z轴对工件的距离（0~200 mm） 50
        /// </summary>
        public const string BP_TRM_CUT_DOWN_DIS = "TrmCutDownDis";

        /// <summary>
        /// 喷油位置 X 轴对工件原点的偏移（0~1000 mm） 100
        /// </summary>
        public const string BP_TRM_SPRAY_X_OFFSET = "TrmSprXOfs";

        /// <summary>
        /// 喷油位置 Y 轴对工件原点的偏移（0~1000 mm） 100
        /// </summary>
        public const string BP_TRM_SPRAY_Y_OFFSET = "TrmSprYOfs";

        /// <summary>
        /// 喷雾时割炬 Z轴对工件的距离（0~200 mm） 50
        /// </summary>
        public const string BP_TRM_SPRAY_DOWN_DIS = "TrmSprDownDis";

        /// <summary>
        /// 割炬快速移动时的速度 mm/s 3000
        /// </summary>
        public const string BP_TRM_MOV_SPEED = "TrmMovSpd";

        /// <summary>
        /// 割炬下降速度00 mm/s3000
        /// </summary>
        public const string BP_TRM_GUN_DOWN_SPEED = "TrmGunDownSpd";

        /// <summary>
        /// 送丝时间 ms 50
        /// </summary>
        public const string BP_TRM_FEED_TIME = "TrmFeedTime";

        /// <summary>
        /// 喷油时间 ms 50
        /// </summary>
        public const string BP_TRM_OIL_TIME = "TrmOilTime";

        /// <summary>
        /// 清枪时间 ms 100
        /// </summary>
        public const string BP_TRM_CLEAN_TIME = "TrmClnTime";

        #region dds电机参数

        /// <summary>
        /// -DDS电机一圈多少个脉冲(行程一圈的机械行走距离）60
        /// </summary>
        public const string BP_MOTOR_X_SINGLE_CIRCLE_PULSES = "SglCirPusX";
        /// <summary>
        /// Per-axis copy of the pulses-per-revolution key documented on the X constant.
        /// </summary>
        public const string BP_MOTOR_Y_SINGLE_CIRCLE_PULSES = "SglCirPusY";
        /// <summary>
        /// Per-axis copy of the pulses-per-revolution key documented on the X constant.
        /// </summary>
        public const string BP_MOTOR_Z_SINGLE_CIRCLE_PULSES = "SglCirPusZ";

        /// <summary>
        /// -DDS 电机复位转动是否正向只能为0或1 1
        /// </summary>
        public const string BP_MOTOR_X_RESET_DIR_IS_FORWARD = "ResetDirFwdX";
        /// <summary>
        /// Like the X key, takes only 0 or 1.
        /// </summary>
        public const string BP_MOTOR_Y_RESET_DIR_IS_FORWARD = "ResetDirFwdY";
        /// <summary>
        /// Takes only 0 or 1, as for X.
        /// </summary>
        public const string BP_MOTOR_Z_RESET_DIR_IS_FORWARD = "ResetDirFwdZ";

        /// <summary>
        /// Separate from the ResetDirFwd keys above, so each axis has both a reset direction key
        /// and a forward flag key.
        /// </summary>
        public const string BP_MOTOR_X_RESET_DIR = "ResetDirX";
        public const string BP_MOTOR_Y_RESET_DIR = "ResetDirY";
        public const string BP_MOTOR_Z_RESET_DIR = "ResetDirZ";

        /// <summary>
        /// - DDS请勿修改任何位数，两位整数六位小数，数据为正 36.000000
        /// </summary>
        public const string BP_MOTOR_X_SINGLE_CIRCLE_DIS = "SglCirDisX";
        /// <summary>
        /// Same fixed format as the X key: two integer digits and six decimals, positive, as in
        /// 36.000000. A value of 100 or more does not fit.
        /// </summary>
        public const string BP_MOTOR_Y_SINGLE_CIRCLE_DIS = "SglCirDisY";
        /// <summary>
        /// Two integer digits and six decimals, positive, as for X.
        /// </summary>
        public const string BP_MOTOR_Z_SINGLE_CIRCLE_DIS = "SglCirDisZ";

        /// <summary>
        /// -DDS请勿修改任何位数，四位整数六位小数，数据为正 2200.000000
        /// </summary>
        public const string BP_MOTOR_X_TOTAL_DIS = "TotalDisX";
        /// <summary>
        /// Four integer digits and six decimals as for X, as in 2200.000000, so the largest value
        /// that fits is 9999.999999.
        /// </summary>
        public const string BP_MOTOR_Y_TOTAL_DIS = "TotalDisY";
        /// <summary>
        /// Four integer digits and six decimals, positive, as for X.
        /// </summary>
        public const string BP_MOTOR_Z_TOTAL_DIS = "TotalDisZ";

        /// <summary>
        /// -DDS请勿修改任何位数，四位整数六位小数，数据为正 2198.000000
        /// </summary>
        public const string BP_MOTOR_X_RESET_POS_COORD = "ResetPosX";
        /// <summary>
        /// Same four-plus-six digit positive format as X, as in 2198.000000.
        /// </summary>
        public const string BP_MOTOR_Y_RESET_POS_COORD = "ResetPosY";
        /// <summary>
        /// Four integer digits and six decimals, positive, as for X.
        /// </summary>
        public const string BP_MOTOR_Z_RESET_POS_COORD = "ResetPosZ";

        /// <summary>
        /// DDS 复位速度 40.000000
        /// </summary>
        public const string BP_MOTOR_X_JOG_SPEED = "JogSpdX";
        /// <summary>
        /// Per-axis copy of the X key, with 40.000000 as the value given in the X summary.
        /// </summary>
        public const string BP_MOTOR_Y_JOG_SPEED = "JogSpdY";
        /// <summary>
        /// Per-axis copy of the X key, with 40.000000 as given for X.
        /// </summary>
        public const string BP_MOTOR_Z_JOG_SPEED = "JogSpdZ";

        /// <summary>
        /// -DDS 丝杆电机复位时远离撞板的距离? 20.000000
        /// </summary>
        public const string BP_MOTOR_X_STEP_AWAY_LIMIT = "AwyLmtStpX";
        /// <summary>
        /// Per-axis copy of the X key, with 20.000000 as given in the X summary.
        /// </summary>
        public const string BP_MOTOR_Y_STEP_AWAY_LIMIT = "AwyLmtStpY";
        /// <summary>
        /// Per-axis copy of the X key, with 20.000000 as given for X.
        /// </summary>
        public const string BP_MOTOR_Z_STEP_AWAY_LIMIT = "AwyLmtStpZ";

        /// <summary>
        /// DDS 复位速度 40.000000
        /// </summary>
        public const string BP_MOTOR_X_RESET_SPEED = "ResetSpdX";
        /// <summary>
        /// Per-axis copy of the X key, with 40.000000 as given in the X summary.
        /// </summary>
        public const string BP_MOTOR_Y_RESET_SPEED = "ResetSpdY";
        /// <summary>
        /// Per-axis copy of the X key, with 40.000000 as given for X.
        /// </summary>
        public const string BP_MOTOR_Z_RESET_SPEED = "ResetSpdZ";

        #endregion dds电机参数

        /// <summary>
        /// 本地视觉传感器的 IP 地址
        /// </summary>
        public const string BP_DEV_SENSOR_IP = "SensorIP";

        /// <summary>
        /// 视觉端口 6008 ---视觉中断端口，请勿更改
        /// </summary>
        public const string BP_DEV_SENSOR_PORT = "SensorPort";

        /// <summary>
        /// 本地端口 6008 ---本地端口为给相机供电和通讯网口的端口，使用的是此端口，
        /// </summary>
        public const string BP_DEV_LOCAL_PORT = "LocalPort";

        /// <summary>
        /// 视觉扫描模式 2
        /// </summary>
        public const string BP_DEV_COLLECT_DATA_MODE = "ColDataMode";

        /// <summary>
        /// 传感器放置角度 （0° 反向【-90°~90°】 正向【90°~270°】）
        /// </summary>
        public const string BP_DEV_SENSOR_ANGLE = "SensorAngle";

        /// <summary>
        /// 视觉激光区域【0 - 255】 60
        /// </summary>
        public const string BP_DEV_LASER_RANGE = "LaserRange";

        /// <summary>
        /// PLC设备IP Adress
        /// </summary>
        public const string BP_PLC_IP = "PlcIp";

        /// <summary>
        /// PLC IP Port
        /// </summary>
        public const string BP_PLC_PORT = "PlcPort";

        /// <summary>
        /// 手眼标定模式
        /// </summary>
        public const string BP_HAND_EYE_METHOD = "HEMethod";
        public const string BP_HAND_EYE_DATA_ITEM = "HEDataItem";
        public const string BP_HAND_EYE_MATRIX = "HEMatrix";

        /// <summary>
        /// Holds the same string as BP_MOTOR_X_RESET_POS_COORD. Wherever the two share one store,
        /// both constants read and write the same entry.
        /// </summary>
        public const string BP_RESET_POS_X = "ResetPosX";
        /// <summary>
        /// Same string as BP_MOTOR_Y_RESET_POS_COORD.
        /// </summary>
        public const string BP_RESET_POS_Y = "ResetPosY";
        /// <summary>
        /// Same string as BP_MOTOR_Z_RESET_POS_COORD.
        /// </summary>
        public const string BP_RESET_POS_Z = "ResetPosZ";

        /// <summary>
        /// The rotation keys have no DDS counterpart. Only the X, Y and Z reset keys share their
        /// strings with the motor reset coordinates.
        /// </summary>
        public const string BP_RESET_POS_RX = "ResetPosRX";
        public const string BP_RESET_POS_RY = "ResetPosRY";
        public const string BP_RESET_POS_RZ = "ResetPosRZ";

        #endregion 基本工作参数

        #region 工艺信息

        /// <summary>
        /// 工艺组参数
        /// </summary>
        public const string WP_GROUP = "WPGroup";

        /// <summary>
        /// 当前工艺组的ID
        /// </summary>
        public const string WP_GROUP_ID = "WpGroupID";

        /// <summary>
        /// 当前工艺组是否使能
        /// </summary>
        public const string WP_GROUP_ENABLE = "WpGroupEn";

        /// <summary>
        /// 工艺参数
        /// </summary>
        public const string WP_WP = "WP";

        /// <summary>
        /// 工艺编号
        /// </summary>
        public const string WP_WP_NO = "WPNo";

        #region 用于焊接的工艺类型参数，共有1000种工艺

        #region 常用的工艺参数

        /// <summary>
        /// 工艺类型
        /// </summary>
        public const string WP_TYPES = "WPTypes";

        /// <summary>
        /// Differs from WP_TYPES only by the trailing "s"; the two are separate keys.
        /// </summary>
        public const string WP_TYPE = "WPType";

        /// <summary>
        /// 工艺是否可用
        /// </summary>
        public const string WP_ENABLE = "WPEnable";

        /// <summary>
        /// 工艺名字,最多20个字符
        /// </summary>
        public const string WP_WP_NAME = "WPName";

        /// <summary>
        /// 焊接速度
        /// </summary>
        public const string WP_WELD_SPEED = "WeldSpeed";

        /// <summary>
        /// 焊缝塌陷量
        /// </summary>
        public const string WP_SEAM_DROP = "SeamDrop";

        /// <summary>
        /// 割枪的X轴偏移量
        /// </summary>
        public const string WP_OFFSET_X = "WPOffsetX";

        /// <summary>
        /// 割枪的Y轴偏移量
        /// </summary>
        public const string WP_OFFSET_Y = "WPOffsetY";

        /// <summary>
        /// 割枪的Z轴偏移量
        /// </summary>
        public const string WP_OFFSET_Z = "WPOffsetZ";

        /// <summary>
        /// 工艺所用的工件坐标系
        /// </summary>
        public const string WP_WOBJ_ID = "WPObjID";

        /// <summary>
        /// 割枪的X轴运动方向是否为反向
        /// 1 : 反向
        /// 0 : 正向
        /// </summary>
        public const string WP_X_REV = "WPXRev";

        /// <summary>
        /// 割枪的Y轴运动方向是否为反向
        /// 1 : 反向
        /// 0 : 正向
        /// </summary>
        public const string WP_Y_REV = "WPYRev";

        /// <summary>
        /// 割枪的Z轴运动方向是否为反向
        /// 1 : 反向
        /// 0 : 正向
        /// </summary>
        public const string WP_Z_REV = "WPZRev";

        /// <summary>
        /// XYZ轴偏移值是否反操
        /// </summary>
        public const string WP_XY_SWAP = "WPXYSwap";

        #endregion 常用的工艺参数

        #region 焊缝节点的基本坐标值

        public const string WP_POINT = "Pt";

        public const string WP_POINT_ID = "PtID";

        /// <summary>
        /// 点X
        /// </summary>
        public const string WP_POINT_X = "PtX";

        /// <summary>
        /// 点Y
        /// </summary>
        public const string WP_POINT_Y = "PtY";

        /// <summary>
        /// 点Z
        /// </summary>
        public const string WP_POINT_Z = "PtZ";

        #endregion 焊缝节点的基本坐标值

        #region 焊缝轨迹

        /// <summary>
        /// 焊缝边
        /// </summary>
        public const string WP_EDGE = "Edge";

        /// <summary>
        /// 焊缝边ID
        /// </summary>
        public const string WP_EDGE_ID = "EdgeID";

        /// <summary>
        /// 焊缝边运动方向
        /// </summary>
        public const string WP_EDGE_DIR = "EdgeDir";

        /// <summary>
        /// 焊缝边长度
        /// </summary>
        public const string WP_EDGE_LEN = "EdgeLen";

        /// <summary>
        /// 焊缝边的起点ID
        /// </summary>
        public const string WP_START_POINT_ID = "sPtID";

        /// <summary>
        /// 焊缝边的终点ID
        /// </summary>
        public const string WP_END_POINT_ID = "ePtID";

        #endregion 焊缝轨迹

        #region 寻位方式参数

        /// <summary>
        /// 寻位方式
        /// </summary>
        public const string WP_SCAN_NODE = "ScanNode";

        public const string WP_SCAN_TYPE = "ScanType";

        /// <summary>
        /// 物理坐标点ID
        /// </summary>
        public const string WP_SCAN_NODE_ID = "ScanNodeID";

        #endregion 寻位方式参数

        #region 寻位监测时的参数点

        /// <summary>
        /// 已知点位数
        /// </summary>
        public const string WP_RECOG_POINT_NUM = "RecogPtNum";

        /// <summary>
        /// 寻位时所用的已知点位集合
        /// </summary>
        public const string WP_RECOG_POINTS = "RecogPts";

        /// <summary>
        /// Same "Enable" string as WP_PATH_ENABLE. The key alone does not tell a scan-point flag
        /// from a path flag; only the context it is read in does.
        /// </summary>
        public const string WP_SCAN_ENABLE = "Enable";

        public const string WP_RECOG_POINT_ID = "RecogPtID";

        /// <summary>
        /// 点X
        /// </summary>
        public const string WP_SCAN_POS_X = "ScanPosX";

        /// <summary>
        /// 点Y
        /// </summary>
        public const string WP_SCAN_POS_Y = "ScanPosY";

        /// <summary>
        /// 点Z
        /// </summary>
        public const string WP_SCAN_POS_Z = "ScanPosZ";

        /// <summary>
        /// Lower camel case, unlike most keys here, so lookups must use this exact casing.
        /// </summary>
        public const string RETRY_TIMES = "retryTimes";

        /// <summary>
        /// Lower camel case; match the casing exactly.
        /// </summary>
        public const string MOVE_DIR = "moveDir";

        /// <summary>
        /// Lower camel case; match the casing exactly.
        /// </summary>
        public const string MOVE_DIS = "moveDis";

        #endregion 寻位监测时的参数点

        #region 焊缝类型

        /// <summary>
        /// 焊缝类型
        /// </summary>
        public const string WP_GROOVE_TYPE = "GrooveType";

        /// <summary>
        /// 寻位偏差参数
        /// </summary>
        public const string WP_HEIGHT_DIFF = "HighDiff";

        /// <summary>
        /// 是否由高到低
        /// </summary>
        public const string WP_UP_TO_DOWN = "UpToDown";

        /// <summary>
        /// 跨步宽度
        /// </summary>
        public const string WP_STEP_WIDTH = "StepWidth";

        /// <summary>
        /// 焊缝搭接类型
        /// </summary>
        public const string WP_LAP_TYPE = "LapType";

        #endregion 焊缝类型

        #region 常用轨迹图

        /// <summary>
        /// 扫描模式
        /// </summary>
        public const string WP_RECOG_POS = "RecogPos";

        /// <summary>
        /// 轨迹路径
        /// </summary>
        public const string WP_PATH = "Path";

        /// <summary>
        /// 路径 ID
        /// </summary>
        public const string WP_PATH_ID = "PathId";

        /// <summary>
        /// 路径类型
        /// </summary>
        public const string WP_PATH_TYPE = "PathType";

        public const string WP_PATH_REF_ID = "RefID";

        /// <summary>
        /// 路径方向
        /// </summary>
        public const string WP_PATH_DIR = "PathDir";

        public const string WP_PATH_MOVE_TYPE = "MvType";

        /// <summary>
        /// Same string as WP_SCAN_ENABLE.
        /// </summary>
        public const string WP_PATH_ENABLE = "Enable";

        /// <summary>
        /// 割枪的角度
        /// </summary>
        public const string WP_PATH_CP = "PathCP";
        public const string WP_CP_START_X = "CpStartX";
        public const string WP_CP_START_Y = "CpStartY";
        public const string WP_CP_START_Z = "CpStartZ";

        public const string WP_CP_END_X = "CpEndX";
        public const string WP_CP_END_Y = "CpEndY";
        public const string WP_CP_END_Z = "CpEndZ";

        /// <summary>
        /// 起始 X 轴角度位置
        /// </summary>
        public const string WP_START_AGL_X = "StAgX";

        /// <summary>
        /// 起始 Y 轴角度位置
        /// </summary>
        public const string WP_START_AGL_Y = "StAgY";

        /// <summary>
        /// 起始 Z 轴角度位置
        /// </summary>
        public const string WP_START_AGL_Z = "StAgZ";

        /// <summary>
        /// 结束 X 轴角度位置
        /// </summary>
        public const string WP_END_AGL_X = "EdAgX";

        /// <summary>
        /// 结束 Y 轴角度位置
        /// </summary>
        public const string WP_END_AGL_Y = "EdAgY";

        /// <summary>
        /// 结束 Z 轴角度位置
        /// </summary>
        public const string WP_END_AGL_Z = "EdAgZ";

        /// <summary>
        /// 直线焊接的速度
        /// </summary>
        public const string WP_PATH_LW_SPEED = "Speed";

        /// <summary>
        /// 摆动范围
        /// </summary>
        public const string WP_PATH_SW_RANGE = "swRange";

        /// <summary>
        /// 摆动防风
        /// </summary>
        public const string WP_PATH_SW_INTERVAL = "swInterval";

        /// <summary>
        /// 摆动角度
        /// </summary>
        public const string WP_PATH_SW_ANGLE = "swAngle";

        /// <summary>
        /// 摆动速度
        /// </summary>
        public const string WP_PATH_SW_SPEED = "swSpeed";

        /// <summary>
        /// 反正焊 - 向前距离
        /// </summary>
        public const string WP_PATH_RW_FW_DIS = "bfFwDis";

        /// <summary>
        /// 反正焊 - 向前的速度
        /// </summary>
        public const string WP_PATH_RW_FW_SPEED = "bfFwSpeed";

        /// <summary>
        /// 反正焊 - 向后距离
        /// </summary>
        public const string WP_PATH_RW_REV_DIS = "bfRevDis";

        /// <summary>
        /// 反正焊 - 方向速度
        /// </summary>
        public const string WP_PATH_RW_REV_SPEED = "bfRevSpeed";

        /// <summary>
        /// 带停顿摆动焊 - 向前距离
        /// </summary>
        public const string WP_PATH_STW_FW_DIS = "stwFwDis";

        /// <summary>
        /// 带停顿摆动焊 - 向前速度
        /// </summary>
        public const string WP_PATH_STW_FW_SPEED = "stwFwSpeed";

        /// <summary>
        /// 带停顿摆动焊 - 方向距离
        /// </summary>
        public const string WP_PATH_STW_REV_DIS = "stwRevDis";

        /// <summary>
        /// 带停顿摆动焊 - 方向速度
        /// </summary>
        public const string WP_PATH_STW_REV_SPEED = "stwRevSpeed";

        /// <summary>
        /// 带停顿摆动焊 - 停顿时间
        /// </summary>
        public const string WP_PATH_STW_HOLD_TIME = "stwHoldtime";

        /// <summary>
        /// 带停顿摆动焊 - 焊接等待时间
        /// </summary>
        public const string WP_PATH_STW_STOP_TIME = "stwStopTime";

        /// <summary>
        /// 带停顿摆动焊 - 摆动轴
        /// </summary>
        public const string WP_PATH_STW_WEAVE_AXIS = "stwWaveAxis";

        /// <summary>
        /// 带停顿摆动焊 - 单侧摆动幅度
        /// </summary>
        public const string WP_PATH_STW_WEAVE_RANGE = "stwWaveRange";

        /// <summary>
        /// 带停顿摆动焊 - 单侧摆动速度
        /// </summary>
        public const string WP_PATH_STW_WEAVE_SPEED = "stwWaveSpeed";

        /// <summary>
        /// 焊接时的电流
        /// </summary>
        public const string WP_PATH_WELD_AMP = "WeldAmp";

        /// <summary>
        /// 焊接时的电压
        /// </summary>
        public const string WP_PATH_WELD_VOL = "WeldVol";

        /// <summary>
        /// 电弧引燃的时间
        /// </summary>
        public const string WP_PATH_FIRE_ON_TIME = "FIRENOTime";

        /// <summary>
        /// 电弧熄灭的时间
        /// </summary>
        public const string WP_PATH_FIRE_OFF_TIME = "FIREOFFTime";

        #endregion 常用轨迹图

        #endregion 用于焊接的工艺类型参数，共有1000种工艺

        #endregion 工艺信息

        #endregion 工作参数
    }
}

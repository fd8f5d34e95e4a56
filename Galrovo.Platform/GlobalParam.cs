using System;

namespace Galrovo.Platform
{
    /// <summary>
    /// F0 to F3 are .NET numeric format strings, so 12.34f.ToString(F1) gives "12.3". The decimal
    /// separator follows the current culture.
    /// </summary>
    public class GlobalParam
    {
        /// <summary>
        /// 长度测量单位，毫米
        /// </summary>
        public const float LEN_UNIT_SCALE = 10.0f;
        /// <summary>
        /// 角度测量单位，弧度
        /// </summary>
        public const float ANGLE_UNIT_SCALE = 10.0f;

        /// <summary>
        /// 长度精度格式为 整数
        /// </summary>
        public const String F0 = "F0";
        /// <summary>
        ///  长度精度格式为 带1位小数
        /// </summary>
        public const String F1 = "F1";
        /// <summary>
        ///  长度精度格式为 带2位小数
        /// </summary>
        public const String F2 = "F2";
        /// <summary>
        /// 长度精度格式为 带3位小数
        /// </summary>
        public const String F3 = "F3";


        /// <summary>
        /// 轨迹识别方法最大允许误差
        /// </summary>
        public const int RECOG_MAX_DEVIATION = 30;

    }
}

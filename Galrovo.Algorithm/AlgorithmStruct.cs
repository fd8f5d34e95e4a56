using System;

namespace Galrovo.Algorithm
{
    /// <summary>
    /// 算法：点位转换，YT相关
    /// </summary>
    public enum AlgLapFuncType
    {
        /// <summary>
        /// 原HL小基板，记录时，全部带上点编号"HL0、PC-HL0"..
        /// </summary>
        [Platform.EnumDescription("HLSmall")]
        FinalHLSmall,

        /// <summary>
        /// The description text matches the member name for every entry except FinalHLSmall, which
        /// is shown as "HLSmall".
        /// </summary>
        [Platform.EnumDescription("HLBig")]
        HLBig,

        [Platform.EnumDescription("HNBig")]
        HNBig,

        [Platform.EnumDescription("NLBig")]
        NLBig,
        //普通项目
        [Platform.EnumDescription("CMN")]
        CMN,

        /// <summary>
        /// Values are implicit and count from 0 at FinalHLSmall, so NLBigSS is 5 and HLBigCK is 8.
        /// Adding or reordering members shifts every later number, including any that are already
        /// stored as integers.
        /// </summary>
        [Platform.EnumDescription("NLBigSS")]
        NLBigSS,

        [Platform.EnumDescription("HNBigSS")]
        HNBigSS,

        [Platform.EnumDescription("HLSmallCK")]
        HLSmallCK,

        [Platform.EnumDescription("HLBigCK")]
        HLBigCK
    }

    /// <summary>
    /// 相机手眼关系标定方式
    /// </summary>
    public enum CalibFunc
    {
        //超声波的M*N矩阵
        Galrovo = 1,
        //R*M*N矩阵
        Dalriza = 2
    }

    /// <summary>
    /// 姿态表达解析方式
    /// </summary>
    public enum PoseDsp
    {
        /// <summary>
        /// 于三维坐标中状态标准的四元数
        /// </summary>
        Qty=1,

        /// <summary>
        /// 按顺序旋转XYZ轴的欧拉角
        /// </summary>
        Euler=2
    }

    /// <summary>
    /// 视觉扫描坐标的类型
    /// </summary>
    public enum ScanType
    {
        /// <summary>
        /// 不须识图，仅定位
        /// </summary>
        [Platform.EnumDescription("定位")]
        POSITION,

        /// <summary>
        /// 不须移动，仅识图
        /// </summary>
        [Platform.EnumDescription("识别")]
        RECOGNITION,

        /// <summary>
        /// 先定位与识图
        /// </summary>
        [Platform.EnumDescription("定位识别")]
        POS_REC
    }

    /// <summary>
    /// 在上面还是下面识别
    /// </summary>
    public enum RecogPosition
    {
        /// <summary>
        /// 在低平台上面识别
        /// </summary>
        [Platform.EnumDescription("低平台点")]
        LowPlainPoint = 0,
        /// <summary>
        /// 在高平台上面识别
        /// </summary>
        [Platform.EnumDescription("高平台点")]
        HighPlainPoint = 1,
        /// <summary>
        /// 在高平台上面低位识别
        /// </summary>
        [Platform.EnumDescription("高台低位")]
        HighPlainLowPos = 2,

        /// <summary>
        /// 在低平台上面高位识别
        /// </summary>
        [Platform.EnumDescription("低台高位")]
        LowPlainHighPos = 3,
    }

    /// <summary>
    /// 与转换点云格式相关
    /// </summary>
    public struct ConvertData
    {
        //存储图片数据
        public float[,] data;

        //点云数据的数量
        public Int32 dataNum;
    }
}

namespace Galrovo.Platform
{
    /// <summary>
    /// Scan-stage results use the 1000 range and V3 trajectory-planning results the 2000 range.
    /// Success is 1000, not 0, so test against SUCCESS rather than zero; the leading number in each
    /// summary is not the value.
    /// </summary>
    public class ErrorCode
    {
        /// <summary>
        /// 0 - 执行成功
        /// </summary>
        public const int SUCCESS = 1000;
        /// <summary>
        /// 1 - 扫描结果中分割间隙检验失败
        /// </summary>
        public const int SCAN_RESULT_ERROR = 1001;
        /// <summary>
        /// 2 - 扫描点数量不足，最短扫描点不足6个
        /// </summary>
        public const int SCAN_RESULT_NOT_ENOUGH = 1002;
        /// <summary>
        /// 3 - 根据扫描结果检索ScanPath，但无匹配的规则
        /// </summary>
        public const int SCAN_NO_NODE = 1003;
        /// <summary>
        /// 4 - 根据拐点集来确定工件位姿失败
        /// </summary>
        public const int SCAN_NO_POSE = 1004;
        /// <summary>
        /// 5 - 根据扫描结果检索ScanPath，连续多次无结果
        /// </summary>
        public const int SCAN_GENERATE_NODE_FAILED = 1005;
        /// <summary>
        /// 6 - 轨迹规划V3方法 - 生成目标轨迹异常，超过了容忍范围
        /// </summary>
        public const int PATH_EXCEED_MAX_POINTS_DEVIATION = 2001;
        /// <summary>
        /// 7 - 轨迹规划V3方法 - 未发现原始轨迹
        /// </summary>
        public const int PATH_NO_BASIC_PATH = 2002;
        /// <summary>
        /// 8 - 轨迹规划V3方法 - 边数量不足
        /// </summary>
        public const int PATH_NO_ENOUGH_EDGE = 2003;

    }
}

using Galrovo.Platform;

namespace Galrovo.Algorithm 
{

    /// <summary>
    /// 枚举搜索方向
    /// </summary>
    public enum SearchDirection
    {
        /// <summary>
        /// 从低到高
        /// </summary>
        [EnumDescription("从低到高")]
        DownToUp,
        /// <summary>
        /// 从高到低
        /// </summary>
        [EnumDescription("从高到低")]
        UpToDown,
        /// <summary>
        /// 双向
        /// </summary>
        [EnumDescription("双向")]
        TwoWay,
    }
}

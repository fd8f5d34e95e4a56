/*
 * Path element kinds, each labelled through EnumDescription for display via ToDescription.
 */
namespace Galrovo.Platform
{
    /// <summary>
    /// 路径元素类型
    /// </summary>
    public enum PathType
    {
        [EnumDescription("点")]
        POINT = 0,
        [EnumDescription("边")]
        EDGE = 1,
        [EnumDescription("过渡点")]
        TRANSIT_POINT = 2
    }
}

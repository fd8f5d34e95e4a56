/*
 * Enumerations for workpiece groups, groove types, move types and workpiece types, each member
 * tagged with an EnumDescription label that ToDescription returns in place of the member name.
 */
namespace Galrovo.Platform
{
    /// <summary>
    /// 工件类型分组
    /// </summary>
    public enum EnumWPTypeGroup
    {
        /// <summary>
        /// Values 0 to 7 are given explicitly, so adding or moving a member leaves the others'
        /// numbers unchanged.
        /// </summary>
        [EnumDescription("直缝")]
        LINE = 0,
        [EnumDescription("铰链板")]
        END_FRAME = 1,
        [EnumDescription("角件槽钢")]
        HINGE_U = 2,
        [EnumDescription("加强板")]
        GUSSET_PLATE = 3,
        [EnumDescription("角柱修补")]
        CORNER_REPAIR = 4,
        [EnumDescription("门板")]
        DOOR_PANEL = 5,
        [EnumDescription("底架")]
        BASE_FRAME = 6,
        [EnumDescription("顶部")]
        Roof = 7,
    }


    /// <summary>
    /// 槽型类型: 拼接、搭接、角接
    /// </summary>
    public enum GrooveType
    {
        /// <summary>
        /// Every member has a label, so ToDescription never falls back to the member name for a
        /// defined value.
        /// </summary>
        [EnumDescription("拼接")]
        Panel = 0,
        [EnumDescription("搭接")]
        Lap = 1,
        [EnumDescription("角接")]
        Corner = 2
    }

    /// <summary>
    /// 移动方式类型 - 直线、摆动、往复
    /// </summary>
    public enum MoveType
    {
        /// <summary>
        /// Values 0 to 3; a cast from any other integer has no label, and ToDescription gives back
        /// its number as text.
        /// </summary>
        [EnumDescription("直线焊")]
        STRAIGHT = 0,
        [EnumDescription("摆焊")]
        SWING =1,                       // 正弦摆动
        [EnumDescription("往复焊")]
        BACK_FORTH = 2,
        [EnumDescription("堆焊")]
        BUILD_UP = 3,
    }


    /// <summary>
    /// 工件类型
    /// </summary>
    public enum WPType
    {
        /// <summary>
        /// Values run 0 to 19 with no gaps; in places the labels differ from the member names, and
        /// ToDescription returns the label.
        /// </summary>
        [EnumDescription("间断焊")]
        BREAK_LINE=0,                // 间断焊
        [EnumDescription("直线焊")]
        STRAIGHT_LINE = 1,           //  直线焊
        [EnumDescription("铰链板")]
        HINGE_PLATE=2,               // 铰链板
        [EnumDescription("锁座")]
        LOCK_BRACKET = 3,            // 锁座
        [EnumDescription("门楣角件")]
        DOOR_HEAD_CORNER = 4,        // 门楣角件
        [EnumDescription("门槛角件")]
        DOOR_SILL_CORNER = 5,        // 门槛角件
        [EnumDescription("U型槽钢")]
        U_STEEL = 6,                 // U 槽钢
        [EnumDescription("底加强板")]
        BOTTOM_GUSSET_PLATE = 7,     // 底加强板
        [EnumDescription("底横梁加强板")]
        BOTTOM_RAIL_GUSSET_PLATE = 8,// 底横梁加强板
        /// <summary>
        /// The four top-plate members differ only by edge count, 10 or 6, and by whether a trench
        /// is present, as their names and labels show.
        /// </summary>
        [EnumDescription("顶板-10边无槽")]
        TOP_GUSSET_PLATE_10 = 9,     // 顶端加强板10边（无槽）
        [EnumDescription("顶板-10边有槽")]
        TOP_GUSSET_PLATE_10_TRENCH = 10, // 顶端加强板 10边（ 有槽）
        [EnumDescription("顶板-6边无槽")]
        TOP_GUSSET_PLATE_6 = 11,         // 顶端加强板 6边（ 无槽）
        [EnumDescription("顶板-6边有槽")]
        TOP_GUSSET_PLATE_6_TRENCH = 12,  // 顶端加强板 6边（ 有槽）
        [EnumDescription("前端上角修补")]
        UPPER_CORNER_REPAIR = 13,        // 前端上角修补
        [EnumDescription("门槛加强板")]
        DOOR_SILL_GUSSET_PLATE = 14,     // 门槛加强板
        [EnumDescription("门端上角修补")]
        DOOR_CORNER_REPAIR = 15,         // 门端上角修补
        [EnumDescription("底加强板-折弯")]
        BOTTOM_GUSSET_PENTAGON_PLATE = 16,  // 五边形折弯板型
        [EnumDescription("底加强板-折弯2")]
        BOTTOM_GUSSET_HEXAGON_PLATE = 17,   // 六边形折弯板型
        [EnumDescription("底加强板-L型")]
        BOTTOM_GUSSET_LSHAPE_PLATE = 18,    // L型板型
        [EnumDescription("加强杆")]
        STIFF_BAR = 19,             // 加强杆
    }
}

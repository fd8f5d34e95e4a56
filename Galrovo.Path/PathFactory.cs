/*
 * Hands out one path generator per workpiece type and device, creating it on first request and
 * caching it in a static list for the life of the process. Lookup is a linear scan that matches
 * both wpType and devID. The same type on two devices therefore yields two separate instances,
 * while repeated calls for one pair share a single object and any state it keeps.
 * getWorkpieceNameByType returns the enum value's description text.
 */
using Galrovo.Platform;
using System.Collections.Generic;

namespace Galrovo.Path
{
    public class PathFactory
    {
        /// <summary>
        /// Shared by every caller in the process; entries are only added here, never removed.
        /// </summary>
        private static List<WeldPath> weldPaths = new List<WeldPath>();

        public static string getWorkpieceNameByType(WPType wpType)
        {
            return wpType.ToDescription();
        }

        /// <summary>
        /// A cached entry is found by comparing the wpType and devID fields stored on the instance.
        /// Each generator's constructor sets wpType, for example StraightLinePath sets
        /// STRAIGHT_LINE.
        /// </summary>
        public static WeldPath getWeldPathByType(WPType wpType, int devID)
        {
            foreach (WeldPath weldPath in weldPaths)
            {
                if (weldPath.wpType == wpType && weldPath.devID == devID)
                    return weldPath;
            }

            WeldPath path;
            // Each case maps one workpiece type to its generator class and passes the device id
            // through. The new instance is cached before it is returned.
            switch (wpType)
            {
                case WPType.BREAK_LINE:
                    path = new BreakWeldPath(devID);
                    break;
                case WPType.STRAIGHT_LINE:
                    path = new StraightLinePath(devID);
                    break;
                case WPType.HINGE_PLATE:
                    path = new HingePath(devID);
                    break;
                case WPType.LOCK_BRACKET:
                    path = new LockBracketPath(devID);
                    break;
                case WPType.DOOR_HEAD_CORNER:
                    path = new DoorHeadCornerPath(devID);
                    break;
                case WPType.DOOR_SILL_CORNER:
                    path = new DoorSillCornerPath(devID);
                    break;
                case WPType.U_STEEL:
                    path = new USteelPath(devID);
                    break;
                case WPType.BOTTOM_GUSSET_PLATE:
                    path = new BottomGussetPlatePath(devID);
                    break;
                case WPType.BOTTOM_RAIL_GUSSET_PLATE:
                    path = new BottomRailGussetPlatePath(devID);
                    break;
                case WPType.TOP_GUSSET_PLATE_10:
                    path = new TopGussetPlate10Path(devID);
                    break;
                case WPType.TOP_GUSSET_PLATE_10_TRENCH:
                    path = new TopGussetPlate10TrenchPath(devID);
                    break;
                case WPType.TOP_GUSSET_PLATE_6:
                    path = new TopGussetPlate6Path(devID);
                    break;
                case WPType.TOP_GUSSET_PLATE_6_TRENCH:
                    path = new TopGussetPlate6TrenchPath(devID);
                    break;
                case WPType.UPPER_CORNER_REPAIR:
                    path = new UpperCornerRepairPath(devID);
                    break;
                case WPType.DOOR_SILL_GUSSET_PLATE:
                    path = new DoorSillGussetPlate(devID);
                    break;
                case WPType.DOOR_CORNER_REPAIR:
                    path = new DoorCornerRepairPath(devID);
                    break;
                case WPType.BOTTOM_GUSSET_PENTAGON_PLATE:
                    path = new BottomGussetPentagonPlatePath(devID);
                    break;
                case WPType.BOTTOM_GUSSET_HEXAGON_PLATE:
                    path = new BottomGussetHexagonPlatePath(devID);
                    break;
                case WPType.BOTTOM_GUSSET_LSHAPE_PLATE:
                    path = new BottomGussetLShapePlatePath(devID);
                    break;
                // Any type not listed here gets a straight-line generator.
                default:
                    path = new StraightLinePath(devID);
                    break;
            }

            weldPaths.Add(path);
            return path;
        }
    }
}

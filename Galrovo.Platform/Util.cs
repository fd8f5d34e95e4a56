/*
 * Shifts an integer angle lying near a full turn back by one turn.
 */
using System;

namespace Galrovo.Platform
{
    // 角度归一化工具
    public class Util
    {
        public const int MAX_ANGLE_DEVIATION = 10;

        /// <summary>
        /// The window is strict: 355 becomes -5, -352 becomes 8, and 350 is unchanged.
        /// </summary>
        public static void normalizeAngle(ref int angle)
        {
            if (Math.Abs(angle - 360) < MAX_ANGLE_DEVIATION)
            {
                angle = angle - 360;
            }
            else if (Math.Abs(angle + 360) < MAX_ANGLE_DEVIATION)
            {
                angle = angle + 360;
            }
        }

    }
}

/*
 * Builds the weld path for an L-shaped (angle) gusset plate from six scan results by writing
 * absolute path points directly instead of offsets. Recognised points fix the seam at selected
 * corners, and the scan position is added only to some x values and one y value. The remaining
 * corners follow a neighbour by the spacing between their base points, so the designed shape is
 * kept. Two scan pairs are first checked against MAX_PATH_POINTS_DEVIATION. The finished points
 * are converted back to offsets and handed to getActualPathByPoints.
 */
using Galrovo.MotionMidware;
using Galrovo.Algorithm;
using Galrovo.Platform;
using Galrovo.ParaStorage;
using System;
using System.Collections.Generic;

namespace Galrovo.Path
{
    /// <summary>
    /// 底板隔板腹板角钢焊缝获取路径
    /// 输入（x寻位坐标，y，z方向反馈坐标）
    /// </summary>
    public class BottomGussetLShapePlatePath : WeldPath
    {
        //构造函数
        public BottomGussetLShapePlatePath(int devID) : base(devID)
        {
            this.wpType = WPType.BOTTOM_GUSSET_LSHAPE_PLATE;
            this.edgeNum = 7;
            this.scanNum = 6;
        }

        /// <summary>
        /// Generate Path
        /// </summary>
        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + "生成路径:" + this.wpType.ToDescription());
            List<Edge> edgesPv;
            List<Point> basePoints, ptOffsets;
            int result = getPointEdges(groupID, wpID, scanResults, out edgesPv, out basePoints, out ptOffsets);

            List<Point> actualPoints;
            // actualPoints is created here so its entries can be overwritten below. It must hold
            // at least eight points, indices 0 to 7.
            getActualPoints(basePoints, ptOffsets, out actualPoints);
            if (result != ErrorCode.SUCCESS)
                return result;

            // Recognised points are used raw here, without the GetScanPointOffset correction used
            // by the hexagon and pentagon plates.
            Point recPtScan1 = scanResults[0].recPt;
            Point recPtScan2 = scanResults[1].recPt;
            Point recPtScan3 = scanResults[2].recPt;
            Point recPtScan4 = scanResults[3].recPt;
            Point recPtScan5 = scanResults[4].recPt;
            Point recPtScan6 = scanResults[5].recPt;

            //Edge3 , Edge7, z值相同
            if (Math.Abs(recPtScan3.x - recPtScan4.x) > MAX_PATH_POINTS_DEVIATION || Math.Abs(recPtScan3.z - recPtScan4.z) > MAX_PATH_POINTS_DEVIATION)
            {
                // Scans 3 and 4 must agree in both x and z within MAX_PATH_POINTS_DEVIATION, and
                // scans 5 and 6 are held to the same test below.
                myLog.DBP_Line("edge 7 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION + ",es7:" + recPtScan3.ToString() + ",ee7:" + recPtScan4.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }

            //Edge4 , Edge6, x值相同
            if (Math.Abs(recPtScan5.x - recPtScan6.x) > MAX_PATH_POINTS_DEVIATION || Math.Abs(recPtScan5.z - recPtScan6.z) > MAX_PATH_POINTS_DEVIATION)
            {
                myLog.DBP_Line("edge 4 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION + ",es4:" + recPtScan5.ToString() + ",ee4:" + recPtScan6.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }

            //累加偏移量
            actualPoints[0].x = recPtScan4.x;
            // Point 0 takes its x from scan 4 and its y and z from scan 1.
            actualPoints[0].y = recPtScan1.y;
            actualPoints[0].z = recPtScan1.z;

            // Only x adds the scan position here, so recPtScan5.x acts as a distance from that
            // position. For example, scanPos.x 1200 and recPt.x 15 give x = 1215.
            actualPoints[1].x = scanResults[4].scanPos.x + recPtScan5.x;
            actualPoints[1].y = actualPoints[0].y;
            actualPoints[1].z = recPtScan5.z;

            // Points 2 and 3 keep the designed spacing from point 1. With base x values 100 and
            // 150 and actual point 1 at 103, point 2 lands at 153.
            actualPoints[2].x = actualPoints[1].x + (basePoints[2].x - basePoints[1].x);
            actualPoints[2].y = actualPoints[1].y;
            actualPoints[2].z = actualPoints[1].z + (basePoints[2].z - basePoints[1].z);

            actualPoints[3].x = actualPoints[2].x + (basePoints[3].x - basePoints[2].x);
            actualPoints[3].y = actualPoints[2].y;
            actualPoints[3].z = actualPoints[2].z + (basePoints[3].z - basePoints[2].z);

            actualPoints[5].x = scanResults[5].scanPos.x + recPtScan6.x;
            // y adds three terms: scan 2's scan position, the node offset carried by scan 1, and
            // scan 2's recognised y.
            actualPoints[5].y = scanResults[1].scanPos.y + scanResults[0].node.offSet.y + recPtScan2.y;
            actualPoints[5].z = recPtScan2.z;

            actualPoints[6].x = recPtScan3.x;
            actualPoints[6].y = actualPoints[5].y;
            actualPoints[6].z = actualPoints[5].z;

            // Point 4 is derived from point 5, so point 5 must be assigned first. Its z starts
            // from scan 6's z rather than from point 5's z.
            actualPoints[4].x = actualPoints[5].x + (basePoints[4].x - basePoints[5].x);
            actualPoints[4].y = actualPoints[5].y;
            actualPoints[4].z = recPtScan6.z + (basePoints[4].z - basePoints[5].z);

            // Point 7 repeats point 0's x and y but takes its z from scan 4.
            actualPoints[7].x = actualPoints[0].x;
            actualPoints[7].y = actualPoints[0].y;
            actualPoints[7].z = recPtScan4.z;

            // Offsets are recomputed from the final absolute points against the base points.
            getPointOffsets(basePoints, actualPoints, out ptOffsets);

            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + " Finish path generation.");

            return getActualPathByPoints(groupID, wpID, actualPoints, ref actualPaths);
        }
    }
}

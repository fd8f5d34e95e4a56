/*
 * Builds the weld path for a six-edge top gusset plate with a trench from fourteen scan results,
 * placing six corner points from measured edges instead of nominal offsets. Scans 2 to 7 measure y
 * and take x from the scan position; scans 8 to 13 measure x and take y from it. z is always the
 * reading plus the scan position. Scans come in start/end pairs, one pair per edge. After
 * agreement checks, GetEdgeEndPoints turns each pair and its nominal edge into end points, and
 * each corner combines the end of one edge with the start of the next.
 */
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using System;
using System.Collections.Generic;

namespace Galrovo.Path
{
    public class TopGussetPlate6TrenchPath:WeldPath
    {
        /// <summary>
        /// Generate reads scans 0 to 13 and edges 0 to 5.
        /// </summary>
        public TopGussetPlate6TrenchPath(int devID) : base(devID)
        {
            wpType = WPType.TOP_GUSSET_PLATE_6_TRENCH;
            edgeNum = 6;
            scanNum = 14;
        }

        public override int Generate(int devID, int groupID, int wpID, 
            List<ScanResult> scanResults,
            ref List<Path> actualPaths)
        {
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + "生成路径:" + wpType.ToDescription());
            int ret = getPointEdges(groupID, wpID, scanResults, out List<Edge> edges,
                out List<Point> pointsNominal, out List<Point> pointOffsets);
            // Points 0 to 5 are overwritten below; this call supplies the list to write into.
            getActualPoints(pointsNominal, pointOffsets, out List<Point> actualPoints);
            if (ret != ErrorCode.SUCCESS)
            {
                return ret;
            }
            Point es5 = scanResults[0].recPt;
            Point ee5 = scanResults[1].recPt;
            // Scans 2 to 7 measure y: y is the reading plus the scan position, x is the scan
            // position, and z is the reading plus the scan position.
            Point es1 = scanResults[2].recPt;
            es1.y += scanResults[2].scanPos.y;
            es1.x = scanResults[2].scanPos.x;
            es1.z += scanResults[2].scanPos.z;
            myLog.DBP_Line("es5:" + es1.ToString());
            Point ee1 = scanResults[3].recPt;
            ee1.y += scanResults[3].scanPos.y;
            ee1.x = scanResults[3].scanPos.x;
            ee1.z += scanResults[3].scanPos.z;
            myLog.DBP_Line("ee5:" + ee1.ToString());
            Point es3 = scanResults[4].recPt;
            es3.y += scanResults[4].scanPos.y;
            es3.x = scanResults[4].scanPos.x;
            es3.z += scanResults[4].scanPos.z;
            myLog.DBP_Line("es1:" + es3.ToString());
            Point ee3 = scanResults[5].recPt;
            ee3.y += scanResults[5].scanPos.y;
            ee3.x = scanResults[5].scanPos.x;
            ee3.z += scanResults[5].scanPos.z;
            myLog.DBP_Line("ee1:" + ee3.ToString());
            Point es4 = scanResults[6].recPt;
            es4.y += scanResults[6].scanPos.y;
            es4.x = scanResults[6].scanPos.x;
            es4.z += scanResults[6].scanPos.z;
            myLog.DBP_Line("es3:" + es4.ToString());
            Point ee4 = scanResults[7].recPt;
            ee4.y += scanResults[7].scanPos.y;
            ee4.x = scanResults[7].scanPos.x;
            ee4.z += scanResults[7].scanPos.z;
            myLog.DBP_Line("ee3:" + ee4.ToString());
            // Scans 8 to 13 measure x the same way, taking y from the scan position.
            Point es12 = scanResults[8].recPt;
            es12.x += scanResults[8].scanPos.x;
            es12.y = scanResults[8].scanPos.y;
            es12.z += scanResults[8].scanPos.z;
            myLog.DBP_Line("es4:" + es12.ToString());
            Point ee12 = scanResults[9].recPt;
            ee12.x += scanResults[9].scanPos.x;
            ee12.y = scanResults[9].scanPos.y;
            ee12.z += scanResults[9].scanPos.z;
            myLog.DBP_Line("ee4:" + ee12.ToString());
            Point es2 = scanResults[10].recPt;
            es2.x += scanResults[10].scanPos.x;
            es2.y = scanResults[10].scanPos.y;
            es2.z += scanResults[10].scanPos.z;
            myLog.DBP_Line("ee2:" + es2.ToString());
            Point ee2 = scanResults[11].recPt;
            ee2.x += scanResults[11].scanPos.x;
            ee2.y = scanResults[11].scanPos.y;
            ee2.z += scanResults[11].scanPos.z;
            myLog.DBP_Line("es2:" + ee2.ToString());
            Point es6 = scanResults[12].recPt;
            es6.x += scanResults[12].scanPos.x;
            es6.y = scanResults[12].scanPos.y;
            es6.z += scanResults[12].scanPos.z;
            myLog.DBP_Line("ee6:" + es6.ToString());
            Point ee6 = scanResults[13].recPt;
            ee6.x += scanResults[13].scanPos.x;
            ee6.y = scanResults[13].scanPos.y;
            ee6.z += scanResults[13].scanPos.z;
            myLog.DBP_Line("es6:" + ee6.ToString());
            // Each checked pair must agree within MAX_PATH_POINTS_DEVIATION on the two coordinates
            // it measures, not on the scan-position one. A check runs only when the lower-numbered
            // scan of its pair is enabled, and the first failure ends generation.
            if (scanResults[4].node.enable && (Math.Abs(es3.y - ee3.y) > MAX_PATH_POINTS_DEVIATION || Math.Abs(es3.z - ee3.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 1 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()
                     + ",es1:" + es3.ToString() + ",ee1:" + ee3.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            else if (scanResults[10].node.enable && (Math.Abs(ee2.x - es2.x) > MAX_PATH_POINTS_DEVIATION || Math.Abs(ee2.z - es2.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 2 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()
                    + ",es2:" + ee2.ToString() + ",ee2:" + es2.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            else if (scanResults[8].node.enable && (Math.Abs(es12.x - ee12.x) > MAX_PATH_POINTS_DEVIATION || Math.Abs(es12.z - ee12.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 4 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()
                        + ",es4:" + es12.ToString() + ",ee4:" + ee12.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            else if (scanResults[2].node.enable && (Math.Abs(es1.y - ee1.y) > MAX_PATH_POINTS_DEVIATION || Math.Abs(es1.z - ee1.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 5 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()
                     + ",es5:" + es1.ToString() + ",ee5:" + ee1.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            else if (scanResults[12].node.enable && (Math.Abs(ee6.x - es6.x) > MAX_PATH_POINTS_DEVIATION || Math.Abs(ee6.z - es6.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 6 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()
                        + ",es6:" + ee6.ToString() + ",ee6:" + es6.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            // Scan pairs map to edges as 4/5→0, 11/10→1, 6/7→2, 8/9→3, 2/3→4 and 13/12→5; for
            // edges 1 and 5 the higher-numbered scan is passed first.
            GetEdgeEndPoints(edges[0], AxisType.X,
                es3, ee3, out Point es21, out Point ee21);
            GetEdgeEndPoints(edges[1], AxisType.Y,
                ee2, es2, out Point es24, out Point ee24);
            GetEdgeEndPoints(edges[2], AxisType.X,
                es4, ee4, out Point es22, out Point ee22);
            GetEdgeEndPoints(edges[3], AxisType.Y,
                es12, ee12, out Point es23, out Point ee23);
            GetEdgeEndPoints(edges[4], AxisType.X,
                es1, ee1, out Point es25, out Point ee25);
            GetEdgeEndPoints(edges[5], AxisType.Y,
                ee6, es6, out Point es26, out Point ee26);
            // Corner i joins the end of edge i−1 and the start of edge i, with point 0 joining
            // edges 5 and 0. x comes from the odd-numbered edge, measured in x, and y from the
            // even-numbered one.
            actualPoints[0].x = ee26.x;
            actualPoints[0].y = es21.y;
            actualPoints[0].z = es21.z;

            actualPoints[1].x = es24.x;
            actualPoints[1].y = ee21.y;
            actualPoints[1].z = ee21.z;

            // Point 2 takes z from edge 1 rather than from edge 2, unlike the other corners, which
            // take z from the even-numbered edge.
            actualPoints[2].x = ee24.x;
            actualPoints[2].y = es22.y;
            actualPoints[2].z = ee24.z;

            actualPoints[3].x = es23.x;
            actualPoints[3].y = ee22.y;
            actualPoints[3].z = ee22.z;

            actualPoints[4].x = ee23.x;
            actualPoints[4].y = es25.y;
            actualPoints[4].z = es25.z;

            // Without scan 13, point 5's x is point 4's x plus the nominal edge-4 length, e.g. 300
            // + 120 = 420.
            if (!scanResults[13].node.enable) {
                actualPoints[5].x = actualPoints[4].x + edges[4].length;
                myLog.DBP_Line("扫描14未启用，点6的x取理论值 :" + actualPoints[5].x);
            } else {
                actualPoints[5].x = es26.x;
            }
            actualPoints[5].y = ee25.y;
            actualPoints[5].z = ee25.z;

            // Without scan 10, point 2's x is point 3's x minus the nominal edge-2 length, and its
            // z comes from scan 6. This runs after point 3 is set, so it reads the measured value.
            if (!scanResults[10].node.enable) {
                actualPoints[2].x = actualPoints[3].x - edges[2].length;
                myLog.DBP_Line("扫描11未启用，点3的x取理论值 :" + actualPoints[2].x);
                actualPoints[2].z = es4.z;
            }

            // Offsets are recomputed from the final points; the path is built from actualPoints,
            // and its result code is returned.
            getPointOffsets(pointsNominal, actualPoints, out pointOffsets);
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff")
                + " Finish path generation.");
            return getActualPathByPoints(groupID, wpID, actualPoints, ref actualPaths);
        }
    }
}

/*
 * Corrects the eight-edge top gusset plate path from ten scan results. Each scan becomes a
 * measured point, three edges are checked for end-to-end deviation, and edge end points are
 * derived. The eight actual points are then overwritten from those, with nominal lengths used
 * where scans are disabled. Any failure leaves ret set and skips point generation; otherwise the
 * code from getActualPathByPoints is returned.
 */
using Galrovo.Platform;
using System;
using System.Collections.Generic;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;

namespace Galrovo.Path
{
    public class TopGussetPlate6Path:WeldPath
    {
        public TopGussetPlate6Path(int devID) : base(devID)
        {
            wpType = WPType.TOP_GUSSET_PLATE_6;
            edgeNum = 8;
            scanNum = 10;
        }

        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + "生成路径:" + wpType.ToDescription());
            int ret = 0;
            List<Edge> edges;
            List<Point> edgePoints;
            List<Point> offsetPoints;
            // getActualPoints runs even when getPointEdges fails; the failure code is then
            // returned unchanged.
            ret = this.getPointEdges(groupID, wpID, scanResults, out edges, out edgePoints, out offsetPoints);
            List<Point> actualPoints;
            this.getActualPoints(edgePoints, offsetPoints, out actualPoints);
            if (ret != ErrorCode.SUCCESS)
                return ret;
            // Scans 0 and 6 to 9 add the recognised x offset to the scan position's x and take y
            // from the scan position. Scans 1 to 5 do the reverse, adding to y and taking x from
            // the scan position.
            Point ee5 = scanResults[0].recPt;
            ee5.x += scanResults[0].scanPos.x;
            ee5.y = scanResults[0].scanPos.y;
            myLog.DBP_Line("ee5:" + ee5.ToString());
            Point es6 = scanResults[1].recPt;
            es6.y += scanResults[1].scanPos.y;
            es6.x = scanResults[1].scanPos.x;
            myLog.DBP_Line("es6:" + es6.ToString());
            Point es1 = scanResults[2].recPt;
            es1.y += scanResults[2].scanPos.y;
            es1.x = scanResults[2].scanPos.x;
            myLog.DBP_Line("es1:" + es1.ToString());
            Point ee1 = scanResults[3].recPt;
            ee1.y += scanResults[3].scanPos.y;
            ee1.x = scanResults[3].scanPos.x;
            myLog.DBP_Line("ee1:" + ee1.ToString());
            Point es3 = scanResults[4].recPt;
            es3.y += scanResults[4].scanPos.y;
            es3.x = scanResults[4].scanPos.x;
            myLog.DBP_Line("es3:" + es3.ToString());
            Point ee3 = scanResults[5].recPt;
            ee3.y += scanResults[5].scanPos.y;
            ee3.x = scanResults[5].scanPos.x;
            myLog.DBP_Line("ee3:" + ee3.ToString());
            Point ee2 = scanResults[6].recPt;
            ee2.x += scanResults[6].scanPos.x;
            ee2.y = scanResults[6].scanPos.y;
            myLog.DBP_Line("ee2:" + ee2.ToString() + ",scanResults[6]:" + scanResults[6].scanPos.ToString());
            Point es2 = scanResults[7].recPt;
            es2.x += scanResults[7].scanPos.x;
            es2.y = scanResults[7].scanPos.y;
            myLog.DBP_Line("es2:" + es2.ToString() + ",scanResults[7]:" + scanResults[7].scanPos.ToString());
            Point ee8 = scanResults[8].recPt;
            ee8.x += scanResults[8].scanPos.x;
            ee8.y = scanResults[8].scanPos.y;
            myLog.DBP_Line("ee8:" + ee8.ToString());
            Point es8 = scanResults[9].recPt;
            es8.x += scanResults[9].scanPos.x;
            es8.y = scanResults[9].scanPos.y;
            myLog.DBP_Line("es8:" + es8.ToString());
            // The checks form an else-if chain, so only the first failing edge is logged and
            // reported. Edge 1 runs along X, so its ends must agree in y and z. Edges 2 and 8 run
            // along Y, so their ends must agree in x and z. Each check applies only when the named
            // scans are enabled.
            if (scanResults[2].node.enable && (Math.Abs(es1.y - ee1.y) > MAX_PATH_POINTS_DEVIATION || Math.Abs(es1.z - ee1.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 1 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString() + ",es1:" + es1.ToString() + ",ee1:" + ee1.ToString());
                ret = ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            else if (scanResults[6].node.enable && (Math.Abs(es2.x - ee2.x) > MAX_PATH_POINTS_DEVIATION || Math.Abs(es2.z - ee2.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 2 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString() + ",es2:" + es2.ToString() + ",ee2:" + ee2.ToString());
                ret = ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            else if (scanResults[8].node.enable && scanResults[9].node.enable && (Math.Abs(es8.x - ee8.x) > MAX_PATH_POINTS_DEVIATION || Math.Abs(es8.z - ee8.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 8 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString() + ",es8:" + es8.ToString() + ",ee8:" + ee8.ToString());
                ret = ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            else
            {
                Point es1_t;
                Point ee1_t;
                // Each edge's axis argument is the one its deviation check leaves free. Edge 3's
                // pair from scans 4 and 5 is used without a deviation check.
                this.GetEdgeEndPoints(edges[0], AxisType.X, es1, ee1, out es1_t, out ee1_t);
                Point es2_t;
                Point ee2_t;
                this.GetEdgeEndPoints(edges[1], AxisType.Y, es2, ee2, out es2_t, out ee2_t);
                Point es3_t;
                Point ee3_t;
                this.GetEdgeEndPoints(edges[2], AxisType.X, es3, ee3, out es3_t, out ee3_t);
                Point es8_t;
                Point ee8_t;
                this.GetEdgeEndPoints(edges[7], AxisType.Y, es8, ee8, out es8_t, out ee8_t);
                // Each corner point mixes coordinates from two crossing edges; for example, point
                // 0 takes x from edge 8's derived end and y and z from edge 1's derived start.
                actualPoints[0].x = ee8_t.x;
                actualPoints[0].y = es1_t.y;
                actualPoints[0].z = es1_t.z;
                actualPoints[1].x = es2_t.x;
                actualPoints[1].y = ee1_t.y;
                actualPoints[1].z = ee1_t.z;
                actualPoints[2].x = ee2_t.x;
                actualPoints[2].y = es3_t.y;
                actualPoints[2].z = ee2_t.z;
                // Point 3's x comes straight from scan 0 rather than from a derived end point.
                actualPoints[3].x = ee5.x;
                actualPoints[3].y = ee3_t.y;
                actualPoints[3].z = ee3_t.z;
                // With scan 6 disabled, point 2's x becomes point 3's x minus the nominal length
                // of edge index 2, and its z comes from es3_t. Point 3 must therefore be set
                // first.
                if (!scanResults[6].node.enable)
                {
                    actualPoints[2].x = actualPoints[3].x - edges[2].length;
                    myLog.DBP_Line("扫描7未启用，点3的x取理论值 :" + actualPoints[2].x);
                    actualPoints[2].z = es3_t.z;
                }
                // Point 4 shares point 3's x and y and differs only in z, which comes from scan 0.
                // Point 7 likewise shares point 6's x and y.
                actualPoints[4].x = actualPoints[3].x;
                actualPoints[4].y = actualPoints[3].y;
                actualPoints[4].z = ee5.z;
                actualPoints[5].x = ee5.x;
                actualPoints[5].y = es6.y;
                actualPoints[5].z = ee5.z;
                actualPoints[6].x = es8_t.x;
                actualPoints[6].y = es6.y;
                actualPoints[6].z = es6.z;
                // With scan 8 or 9 disabled, point 6's x becomes point 5's x plus the nominal
                // length of edge index 5. For example, 300 plus 120 gives 420.
                if (!scanResults[8].node.enable || !scanResults[9].node.enable)
                {
                    actualPoints[6].x = actualPoints[5].x + edges[5].length;
                    myLog.DBP_Line("扫描9 /10未启用，点7的x取理论值 :" + actualPoints[6].x);
                }
                actualPoints[7].x = actualPoints[6].x;
                actualPoints[7].y = actualPoints[6].y;
                actualPoints[7].z = es8_t.z;
                List<Point> pointOffsets;
                this.getPointOffsets(edgePoints, actualPoints, out pointOffsets);
                myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + " Finish path generation.");
                ret = this.getActualPathByPoints(groupID, wpID, actualPoints, ref actualPaths);
            }
            return ret;
        }
    }
}

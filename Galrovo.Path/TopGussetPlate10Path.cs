/*
 * Builds the weld path for a top gusset plate by measuring edge points directly and writing them
 * over the nominal points, rather than offsetting them. Scans 0 and 6 to 9 measure x as recPt.x
 * plus scanPos.x and take y from scanPos. Scans 1 to 5 measure y the same way and take x from
 * scanPos, and z is always recPt's. Pairs that scan the same edge are checked for agreement, and
 * corners come from line intersections and edge end points. Interior points keep nominal spacing
 * from the measured corners, and disabled scans fall back to nominal edge lengths. With exactly
 * ten results, scan 5 refines points 4, 5 and 11.
 */
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using System;
using System.Collections.Generic;

namespace Galrovo.Path
{
    public class TopGussetPlate10Path:WeldPath
    {
        /// <summary>
        /// Generate reads scans 0 to 9 and edges up to index 11.
        /// </summary>
        public TopGussetPlate10Path(int devID) : base(devID)
        {
            wpType = WPType.TOP_GUSSET_PLATE_10;
            edgeNum = 12;
            scanNum = 10;
        }

        public override int Generate(int devID, int groupID, int wpID, 
            List<ScanResult> scanResults,
            ref List<Path> actualPaths)
        {
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + "生成路径:" + wpType.ToDescription());
            int ret = getPointEdges(groupID, wpID, scanResults, out List<Edge> edges,
                out List<Point> pointsNominal, out List<Point> pointOffsets);
            // Every entry of this list is overwritten below with measured or derived coordinates;
            // this call supplies the list to write into.
            getActualPoints(pointsNominal, pointOffsets, out List<Point> actualPoints);
            if (ret != ErrorCode.SUCCESS)
            {
                return ret;
            }
            // Scan 0 measures x: the reading is added to the scan position in x, y is the scan
            // position itself, and z is the reading as it stands.
            Point ee7 = scanResults[0].recPt;
            ee7.x += scanResults[0].scanPos.x;
            ee7.y = scanResults[0].scanPos.y;
            myLog.DBP_Line(string.Format("ee7 = {0}, recPt = {1}, scanPos = {2}", ee7, scanResults[0].recPt, scanResults[0].scanPos));
            // Scans 1 to 5 measure y the other way round: y is the reading plus the scan position,
            // and x is the scan position.
            Point es8 = scanResults[1].recPt;
            es8.y += scanResults[1].scanPos.y;
            es8.x = scanResults[1].scanPos.x;
            myLog.DBP_Line(string.Format("es8 = {0}, recPt = {1}, scanPos = {2}", es8, scanResults[1].recPt, scanResults[1].scanPos));
            Point es1 = scanResults[2].recPt;
            es1.y += scanResults[2].scanPos.y;
            es1.x = scanResults[2].scanPos.x;
            myLog.DBP_Line(string.Format("es1 = {0}, recPt = {1}, offset = {2}, scanPos = {3}", es1, scanResults[2].recPt, scanResults[1].node.offSet, scanResults[2].scanPos));
            Point ee3 = scanResults[3].recPt;
            ee3.y += scanResults[3].scanPos.y;
            ee3.x = scanResults[3].scanPos.x;
            myLog.DBP_Line(string.Format("ee3 = {0}, recPt = {1}, offset = {2}, scanPos = {3}", ee3, scanResults[3].recPt, scanResults[1].node.offSet, scanResults[3].scanPos));
            Point es5 = scanResults[4].recPt;
            es5.y += scanResults[4].scanPos.y;
            es5.x = scanResults[4].scanPos.x;
            myLog.DBP_Line(string.Format("es5 = {0}, recPt = {1}, offset = {2}, scanPos = {3}", es5, scanResults[4].recPt, scanResults[1].node.offSet, scanResults[4].scanPos));

            // Scans 7 and 6 give the start and end of edge 4, and scans 9 and 8 give those of edge
            // 12.
            Point ee4 = scanResults[6].recPt;
            ee4.x += scanResults[6].scanPos.x;
            ee4.y = scanResults[6].scanPos.y;
            myLog.DBP_Line(string.Format("ee4 = {0}, recPt = {1}, offset = {2}, scanPos = {3}", ee4, scanResults[6].recPt, scanResults[0].node.offSet, scanResults[6].scanPos));
            Point es4 = scanResults[7].recPt;
            es4.x += scanResults[7].scanPos.x;
            es4.y = scanResults[7].scanPos.y;
            myLog.DBP_Line(string.Format("es4 = {0}, recPt = {1}, offset = {2}, scanPos = {3}", es4, scanResults[7].recPt, scanResults[0].node.offSet, scanResults[7].scanPos));
            Point ee12 = scanResults[8].recPt;
            ee12.x += scanResults[8].scanPos.x;
            ee12.y = scanResults[8].scanPos.y;
            myLog.DBP_Line(string.Format("ee12 = {0}, recPt = {1}, offset = {2}, scanPos = {3}", ee12, scanResults[8].recPt, scanResults[0].node.offSet, scanResults[8].scanPos));
            Point es12 = scanResults[9].recPt;
            es12.x += scanResults[9].scanPos.x;
            es12.y = scanResults[9].scanPos.y;
            myLog.DBP_Line(string.Format("es12 = {0}, recPt = {1}, offset = {2}, scanPos = {3}", es12, scanResults[9].recPt, scanResults[0].node.offSet, scanResults[9].scanPos));

            // Two readings of one straight edge must agree in x and z within
            // MAX_PATH_POINTS_DEVIATION. A check is skipped when its scan is disabled, and the
            // edge-12 check needs both of its scans enabled.
            if (scanResults[6].node.enable && (Math.Abs(es4.x - ee4.x) > MAX_PATH_POINTS_DEVIATION
                || Math.Abs(es4.z - ee4.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 4 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()
                        + ",es4:" + es4.ToString() + ",ee4:" + ee4.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            else if (scanResults[8].node.enable && scanResults[9].node.enable
                && (Math.Abs(es12.x - ee12.x) > MAX_PATH_POINTS_DEVIATION
                || Math.Abs(es12.z - ee12.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 12 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()
                        + ",es12:" + es12.ToString() + ",ee12:" + ee12.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }
            // GetEdgeEndPoints combines a nominal edge with two scanned points along Y. es3 and
            // ee13 supply corner z values, ee3_new supplies point 4 and es13 supplies point 10.
            GetEdgeEndPoints(edges[3], AxisType.Y,
                es4, ee4, out Point es3, out Point ee3_new);
            GetEdgeEndPoints(edges[11], AxisType.Y,
                es12, ee12, out Point es13, out Point ee13);
            // Corners 0 and 3 take x and y from where the line from es1 to ee3 meets the edge-12
            // line and the edge-4 line.
            Intersection(es12, ee12, es1, ee3, out Point3D intersectionPt12_1);
            Intersection(es1, ee3, es4, ee4, out Point3D intersectionPt1_3);
            actualPoints[0].x = (int)intersectionPt12_1.x;
            actualPoints[0].y = (int)intersectionPt12_1.y;
            actualPoints[0].z = ee13.z;

            actualPoints[3].x = (int)intersectionPt1_3.x;
            actualPoints[3].y = (int)intersectionPt1_3.y;
            actualPoints[3].z = es3.z;

            actualPoints[4].x = ee3_new.x;
            actualPoints[4].y = es5.y;
            actualPoints[4].z = ee3_new.z;

            // Points 4 and 5 both take y from scan 4; point 5 takes x and z from scan 0.
            actualPoints[5].x = ee7.x;
            actualPoints[5].y = es5.y;
            actualPoints[5].z = ee7.z;
            // Without scan 6, point 4's x is measured back from point 5 by the nominal edge-4
            // length, e.g. 800 − 150 = 650, and its z comes from es5.
            if (!scanResults[6].node.enable)
            {
                actualPoints[4].x = actualPoints[5].x - edges[4].length;
                myLog.DBP_Line("扫描7未启用，点5的x取理论值 :" + actualPoints[4].x);
                actualPoints[4].z = es5.z;
            }
            actualPoints[6].x = ee7.x;
            actualPoints[6].y = es8.y;
            actualPoints[6].z = ee7.z;

            actualPoints[10].x = es13.x;
            actualPoints[10].y = es8.y;
            actualPoints[10].z = es13.z;
            // If scan 8 or 9 is disabled, point 10's x is point 6's x plus the nominal lengths of
            // edges 6, 7 and 8. Its z comes from scan 8 when that scan is enabled, otherwise from
            // scan 9.
            if (!scanResults[8].node.enable || !scanResults[9].node.enable)
            {
                actualPoints[10].x = actualPoints[6].x + edges[6].length 
                    + edges[7].length + edges[8].length;
                myLog.DBP_Line("扫描9 / 10未启用，点11的x取理论值 :" + actualPoints[10].x);
                actualPoints[10].z = scanResults[8].node.enable ? ee12.z : es12.z;
            }

            // Point 1 starts one nominal x step from corner 0 at edge 1's scanned z, and
            // GetSubpoint then adjusts it against points 0 and 3 along X.
            Point middleStartPt = new Point()
            {
                x = actualPoints[0].x + (pointsNominal[1].x - pointsNominal[0].x),
                y = actualPoints[0].y,
                z = es1.z
            };
            GetSubpoint(actualPoints[0], actualPoints[3], AxisType.X, ref middleStartPt);
            actualPoints[1] = middleStartPt;

            // Point 2 sits one nominal x step back from corner 3, and its z follows point 1 by the
            // nominal z difference.
            Point middleEndPt = new Point()
            {
                x = actualPoints[3].x + (pointsNominal[2].x - pointsNominal[3].x),
                y = actualPoints[3].y,
                z = actualPoints[1].z + (pointsNominal[2].z - pointsNominal[1].z)
            };
            GetSubpoint(actualPoints[0], actualPoints[3], AxisType.X, ref middleEndPt);
            actualPoints[2] = middleEndPt;

            // Points 7 to 9 have no scan of their own. They are placed from points 6 and 10 using
            // nominal x and z differences, which keeps the nominal shape between the measured
            // ends.
            Point middleStartPt1 = new Point()
            {
                x = actualPoints[6].x + (pointsNominal[7].x - pointsNominal[6].x),
                y = actualPoints[6].y,
                z = actualPoints[6].z
            };
            actualPoints[7] = middleStartPt1;

            actualPoints[9].x = actualPoints[10].x;
            actualPoints[9].y = actualPoints[10].y;
            actualPoints[9].z = actualPoints[10].z - (pointsNominal[10].z - pointsNominal[9].z);
            Point middleEndPt1 = new Point()
            {
                x = actualPoints[9].x - (pointsNominal[9].x - pointsNominal[8].x),
                y = actualPoints[9].y,
                z = actualPoints[9].z
            };
            actualPoints[8] = middleEndPt1;

            // Point 11 shares point 5's x and y and point 4's z.
            actualPoints[11].x = actualPoints[5].x;
            actualPoints[11].y = actualPoints[5].y;
            actualPoints[11].z = actualPoints[4].z;

            // With exactly ten results, scan 5 is a second edge-5 reading and must agree with es5
            // in y and z when enabled. If it passes, point 4 becomes the intersection of edges 4
            // and 5, and points 5 and 11 move to the derived edge-5 end.
            if (scanResults.Count == 10) {
                myLog.DBP_Line("边5扫描2次。");
                Point ee5 = scanResults[5].recPt;
                ee5.y += scanResults[5].scanPos.y;
                ee5.x = scanResults[5].scanPos.x;
                myLog.DBP_Line(string.Format("ee5 = {0}, recPt = {1}, offset = {2}, scanPos = {3}", ee5, scanResults[5].recPt, scanResults[1].node.offSet, scanResults[5].scanPos));
                // 补充一个失败条件：如果两次扫描点ee5差别很大。
                if (scanResults[5].node.enable && (Math.Abs(es5.y - ee5.y) > MAX_PATH_POINTS_DEVIATION
                        || Math.Abs(es5.z - ee5.z) > MAX_PATH_POINTS_DEVIATION)) {
                    myLog.DBP_Line("edge 5 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()
                            + ",es5:" + es5.ToString() + ",ee5:" + ee5.ToString());
                    return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
                }

                GetEdgeEndPoints(edges[4], AxisType.X,
                    es5, ee5, out Point es4_new, out Point ee5_new);
                Intersection(es4, ee4, es5, ee5, out Point3D intersectionPt4_5);
                actualPoints[4].x = (int)intersectionPt4_5.x;
                actualPoints[4].y = (int)intersectionPt4_5.y;
                actualPoints[4].z = es4_new.z;
                actualPoints[11].y = ee5_new.y;
                actualPoints[11].z = ee5_new.z;
                actualPoints[5].y = ee5_new.y;
            }
            // Offsets are recomputed from the final points, while the path itself is built from
            // actualPoints.
            getPointOffsets(pointsNominal, actualPoints, out pointOffsets);
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff")
                + " Finish path generation.");
            return getActualPathByPoints(groupID, wpID, actualPoints, ref actualPaths);
        }

    }
}

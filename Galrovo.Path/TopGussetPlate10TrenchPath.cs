/*
 * Corrects the ten-edge trenched top gusset plate path from fourteen scan results. Nominal edges
 * and points come from getPointEdges and getActualPoints. Each scan is turned into a measured
 * point, pairs on the same straight edge are checked for deviation, and edge end points are
 * derived. Actual points are overwritten from these, with nominal lengths standing in for disabled
 * scans. getActualPathByPoints turns the finished point list into paths, and its code is the
 * result.
 */
using Galrovo.Platform;
using System;
using System.Collections.Generic;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;

namespace Galrovo.Path
{
    public class TopGussetPlate10TrenchPath:WeldPath
    {
        public TopGussetPlate10TrenchPath(int devID):base(devID)
        {
            wpType = WPType.TOP_GUSSET_PLATE_10_TRENCH;
            edgeNum = 10;
            scanNum = 14;
        }

        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + "生成路径:" + wpType.ToDescription());
            
            int ret = 0;

            List<Edge> edges;
            List<Point> edgePoints;
            List<Point> offsetPoints;

            // getActualPoints runs even when getPointEdges fails; the failure code is returned
            // right after.
            ret = getPointEdges(groupID, wpID, scanResults, out edges, out edgePoints, out offsetPoints);
            List<Point> actualPoints;
            getActualPoints(edgePoints, offsetPoints, out actualPoints); 
            if (ret != ErrorCode.SUCCESS)
                return ret;


            Point es1, es2, es3, es4, es5, es6, es7, es8, es9, es10;
            Point ee1, ee2, ee7, ee8;

            // Scans 0 and 1 are used as recognised, without adding any scan position.
            es1 = scanResults[0].recPt;

            es2 = scanResults[1].recPt;

            // Scans 2 to 6 add the recognised y offset to the scan position's y and take x
            // directly from the scan position.
            es3 = scanResults[2].recPt;
            es3.y = es3.y + scanResults[2].scanPos.y;
            es3.x = scanResults[2].scanPos.x;

            ee1 = scanResults[3].recPt;
            ee1.y = ee1.y + scanResults[3].scanPos.y;
            ee1.x = scanResults[3].scanPos.x;

            es4 = scanResults[4].recPt;
            es4.y = es4.y + scanResults[4].scanPos.y;
            es4.x = scanResults[4].scanPos.x;

            ee2 = scanResults[5].recPt;
            ee2.y = ee2.y + scanResults[5].scanPos.y;
            ee2.x = scanResults[5].scanPos.x;

            es5 = scanResults[6].recPt;
            es5.y = es5.y + scanResults[6].scanPos.y;
            es5.x = scanResults[6].scanPos.x;


            // Scans 8 to 13 add the recognised x offset to the scan position's x and take y
            // directly from the scan position.
            es7 = scanResults[8].recPt;
            es7.x = es7.x + scanResults[8].scanPos.x;
            es7.y = scanResults[8].scanPos.y;

            ee7 = scanResults[9].recPt;
            ee7.x = ee7.x + scanResults[9].scanPos.x;
            ee7.y = scanResults[9].scanPos.y;

            es8 = scanResults[10].recPt;
            es8.x = es8.x + scanResults[10].scanPos.x;
            es8.y = scanResults[10].scanPos.y;

            ee8 = scanResults[11].recPt;
            ee8.x = ee8.x + scanResults[11].scanPos.x;
            ee8.y = scanResults[11].scanPos.y;

            es9 = scanResults[12].recPt;
            es9.x = es9.x + scanResults[12].scanPos.x;
            es9.y = scanResults[12].scanPos.y;

            es10 = scanResults[13].recPt;
            es10.x = es10.x + scanResults[13].scanPos.x;
            es10.y = scanResults[13].scanPos.y;


            // Both ends of an edge that runs along Y must agree in x and z within
            // MAX_PATH_POINTS_DEVIATION. The pair from scans 10 and 11 is checked only when scan
            // 10 is enabled. The pair from scans 8 and 9 is always checked, and the pair from
            // scans 12 and 13 only when both are enabled.
            if (scanResults[10].node.enable == true && ((Math.Abs(es8.x - ee8.x) > MAX_PATH_POINTS_DEVIATION) ||
                (Math.Abs(es8.z - ee8.z) > MAX_PATH_POINTS_DEVIATION)))
            {
                myLog.DBP_Line("edge 4 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()+",es4:"+ee8.ToString()+",ee4:"+es8.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }

            if ((Math.Abs(es7.x - ee7.x) > MAX_PATH_POINTS_DEVIATION) || (Math.Abs(es7.z - ee7.z) > MAX_PATH_POINTS_DEVIATION))
            {
                myLog.DBP_Line("edge 6 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()+",es6:"+es7.ToString()+",ee6:"+ee7.ToString()) ;
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }

            if (scanResults[12].node.enable == true && scanResults[13].node.enable == true && ((Math.Abs(es10.x - es9.x) > MAX_PATH_POINTS_DEVIATION) ||
                (Math.Abs(es10.z - es9.z) > MAX_PATH_POINTS_DEVIATION)))
            {
                myLog.DBP_Line("edge 10 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString()+",es10:"+es10.ToString()+",ee10:"+es9.ToString());
                return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
            }

            Point es7_t, ee7_t, es8_t, ee8_t, es10_t, ee10_t;
            // The axis passed is the direction the checks above leave free. The derived end points
            // supply x for points 0, 3, 4, 5, 6 and 9, and z for points 4, 5, 6 and 9.
            GetEdgeEndPoints(edges[3], AxisType.Y, ee8, es8, out es8_t, out ee8_t);
            GetEdgeEndPoints(edges[5], AxisType.Y, es7, ee7, out es7_t, out ee7_t);
            GetEdgeEndPoints(edges[9], AxisType.Y, es10, es9, out es10_t, out ee10_t);

            actualPoints[0].x = ee10_t.x;
            actualPoints[0].y = es4.y;
            actualPoints[0].z = es4.z;

            actualPoints[3].x = es8_t.x;
            actualPoints[3].y = ee2.y;
            actualPoints[3].z = ee2.z;

            actualPoints[4].x = ee8_t.x;
            actualPoints[4].y = es5.y;
            actualPoints[4].z = ee8_t.z;

            actualPoints[5].x = es7_t.x;
            actualPoints[5].y = es5.y;
            actualPoints[5].z = es7_t.z;
            // With scan 10 disabled, point 4's x becomes point 5's x minus the nominal length of
            // edge index 4, and its z comes from es5. Point 5 must therefore already be set.
            if(scanResults[10].node.enable == false)
            {
                actualPoints[4].x = actualPoints[5].x - edges[4].length;
                myLog.DBP_Line("扫描11未启用，点5的x取理论值 :"+actualPoints[4].x);
                actualPoints[4].z = es5.z;
            }
            actualPoints[6].x = ee7_t.x;
            actualPoints[6].y = es3.y;
            actualPoints[6].z = ee7_t.z;


            actualPoints[9].x = es10_t.x;
            actualPoints[9].y = ee1.y;
            actualPoints[9].z = es10_t.z;

            
            // With scan 12 or 13 disabled, point 9's x becomes point 6's x plus the nominal
            // lengths of edges 6, 7 and 8. For example, 500 plus 100, 40 and 100 gives 740.
            if (scanResults[12].node.enable == false || scanResults[13].node.enable == false)
            {
                actualPoints[9].x = actualPoints[6].x + edges[6].length + edges[7].length+edges[8].length;
                myLog.DBP_Line("扫描13 /14未启用，点10的x取理论值 :" + actualPoints[9].x);
                actualPoints[9].z = ee1.z;
            }



            // Inner points start from a neighbouring actual point shifted by the nominal spacing,
            // and GetSubpoint then adjusts them using a scanned pair. For example, if point 0's x
            // is 1000 and the nominal gap is 50, sub1 starts at an x of 1050.
            Point sub1 = new Point()
            {
                x = actualPoints[0].x + (edgePoints[1].x - edgePoints[0].x),
                y = actualPoints[0].y,
                z = actualPoints[0].z
            };

            GetSubpoint(es4, ee2, AxisType.X, ref sub1);
            actualPoints[1] = sub1;

            // sub2's z builds on the z of point 1, so point 1 must be stored before this.
            Point sub2 = new Point()
            {
                x = actualPoints[3].x - (edgePoints[3].x - edgePoints[2].x),
                y = actualPoints[3].y,
                z = actualPoints[1].z + (edgePoints[2].z - edgePoints[1].z)
            };
            GetSubpoint(es4, ee2, AxisType.X, ref sub2);
            actualPoints[2] = sub2;

            Point sub7 = new Point()
            {
                x = actualPoints[6].x + (edgePoints[7].x - edgePoints[6].x),
                y = actualPoints[6].y,
                z = actualPoints[6].z
            };
            GetSubpoint(es3, ee1, AxisType.X, ref sub7);
            actualPoints[7] = sub7;


            Point sub8 = new Point()
            {
                x = actualPoints[9].x - (edgePoints[9].x - edgePoints[8].x),
                y = actualPoints[9].y,
                z = actualPoints[9].z
            };
            GetSubpoint(es3, ee1, AxisType.X, ref sub8);
            actualPoints[8] = sub8;

            // Only with exactly 14 results is scan 7 read as a second measurement on edge index 4,
            // which runs along X. When scan 7 is enabled, it must agree with es5 in y and z. The
            // derived end points then replace the y of points 4 and 5.
            if (scanResults.Count == 14)
            {
                myLog.DBP_Line("边5扫描2次。");
                es6 = scanResults[7].recPt;
                es6.y = es6.y + scanResults[7].scanPos.y;
                es6.x = scanResults[7].scanPos.x;

                if (scanResults[7].node.enable == true && ((Math.Abs(es5.y - es6.y) > MAX_PATH_POINTS_DEVIATION) ||
                    (Math.Abs(es5.z - es6.z) > MAX_PATH_POINTS_DEVIATION)))
                {
                    myLog.DBP_Line("edge 5 Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString() + ",es5:" + es5.ToString() + ",ee5:" + es6.ToString());
                    return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
                }

                Point es6_t, ee6_t;
                GetEdgeEndPoints(edges[4], AxisType.X, es5, es6, out es6_t, out ee6_t);

                actualPoints[4].y = es6_t.y;
                actualPoints[5].y = ee6_t.y;
            }


            //计算各点偏移
            List<Point> pointOffsets;
            getPointOffsets(edgePoints, actualPoints, out pointOffsets);

            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff")+" Finish path generation.");

            return getActualPathByPoints(groupID, wpID, actualPoints, ref actualPaths);
        }

    }
}

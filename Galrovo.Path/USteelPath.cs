/*
 * Builds a U-steel weld path from four scan results. A straight line is fitted through the
 * absolute positions of the first and third scans. Five path points are rebuilt from that line,
 * the fourth scan's x and the second scan's z, and neighbouring points keep their nominal spacing.
 * The base class then turns the rebuilt points into the paths returned through actualPaths.
 */
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrovo.Path
{
    public class USteelPath : WeldPath
    {
        public USteelPath(int devID) : base(devID)
        {
            wpType = WPType.U_STEEL;
            edgeNum = 4;
            scanNum = 4;
        }

        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            myLog.DBP_Line($"生成路径:" + devID + "-" + groupID + "-" + wpID + $",{wpType.ToDescription()}");
            List<Edge> edges = getEdges(groupID, wpID);
            List<Point> points = getPoints(groupID, wpID);
            // Points are checked before the count checks, so a missing template reports
            // PATH_NO_BASIC_PATH even when the scans are also short.
            if (points == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }

            if (scanResults.Count < scanNum)
            {
                myLog.DBP_Line("generate path failed:scanResults.Count < " + scanNum + ",code:" + ErrorCode.SCAN_RESULT_NOT_ENOUGH);
                return ErrorCode.SCAN_RESULT_NOT_ENOUGH;
            }
            if (edges.Count < edgeNum)
            {
                myLog.DBP_Line("generate path failed:edges.Count < " + edgeNum + ",code:" + ErrorCode.PATH_NO_ENOUGH_EDGE);
                return ErrorCode.PATH_NO_ENOUGH_EDGE;
            }

            // These offsets carry only each point's id and seed getActualPoints. Its results for
            // indexes 0 to 4 are fully overwritten below.
            List<Point> pointOffsets = new List<Point>(points.Count);
            foreach (var pt in points)
            {
                Point pn = new Point
                {
                    id = pt.id
                };
                pointOffsets.Add(pn);
            }

            // The only use of es4 is its x, which becomes the x of point 3.
            var es4 = scanResults[3].recPt;
            es4.x += scanResults[3].scanPos.x;
            myLog.DBP_Line($"扫描4: es4 :{es4}");

            // Scans 1 and 3 become absolute positions: x is the scan position alone, while y and z
            // add the recognised value, truncated to int, to the scan position.
            var scanPoints = ConvertScanResult2Point3D(scanResults);
            scanPoints[0].x = scanResults[0].scanPos.x;
            scanPoints[0].y = (int)scanResults[0].recPt.y + scanResults[0].scanPos.y;
            scanPoints[0].z = (int)scanResults[0].recPt.z + scanResults[0].scanPos.z;
            var es3l = scanResults[0].recPt;
            myLog.DBP_Line($"扫描1: es3l :{es3l}");

            var ee3 = scanResults[2].recPt;
            myLog.DBP_Line($"扫描3: ee3 :{ee3}");
            myLog.DBP_Line($"scanPoints.ElementAt(0):{scanPoints.ElementAt(0)}");
            scanPoints[2].x = scanResults[2].scanPos.x;
            scanPoints[2].y = (int)scanResults[2].recPt.y + scanResults[2].scanPos.y;
            scanPoints[2].z = (int)scanResults[2].recPt.z + scanResults[2].scanPos.z;
            myLog.DBP_Line($"scanPoints.ElementAt(2):{scanPoints.ElementAt(2)}");

            var es3h = scanResults[1].recPt;
            myLog.DBP_Line($"扫描2: es3h :{es3h}");

            Line line = default;
            // The XY line through those two positions is evaluated at the x of edge 2's start and
            // end, giving a y for each end of that edge.
            AlgCommon.FitTwoPointsToLine(scanPoints[0], scanPoints[2], AxisSelection.XY, out line);
            double startDy = AlgCommon.GetPointOnLineByValue(line, AxisType.X, AxisType.Y, edges[2].startPt.x);
            double endDy = AlgCommon.GetPointOnLineByValue(line, AxisType.X, AxisType.Y, edges[2].endPt.x);
            myLog.DBP_Line($"扫描1、2: 延伸 startDy:{startDy.ToString("F0")},endDy:{endDy.ToString("F0")}");

            // The same two positions fitted in XZ give z at the same two x values.
            AlgCommon.FitTwoPointsToLine(scanPoints[0], scanPoints[2], AxisSelection.XZ, out line);
            double startDz = AlgCommon.GetPointOnLineByValue(line, AxisType.X, AxisType.Z, edges[2].startPt.x);
            double endDz = AlgCommon.GetPointOnLineByValue(line, AxisType.X, AxisType.Z, edges[2].endPt.x);
            myLog.DBP_Line($"扫描1、2: 延伸 startDz:{startDz.ToString("F0")},endDz:{endDz.ToString("F0")}");

            getActualPoints(points, pointOffsets, out var actualPoints);
            // Point 3 takes x from the fourth scan, and y and z from the line at edge 2's end x.
            actualPoints[3].x = (int)es4.x;
            actualPoints[3].y = (int)endDy;
            actualPoints[3].z = (int)endDz;

            // Point 4 differs from point 3 only in y, by the nominal gap. For example, nominal y
            // values of 500 and 620 put point 4 120 above point 3.
            actualPoints[4].x = actualPoints[3].x;
            actualPoints[4].y = actualPoints[3].y + (points[4].y - points[3].y);
            actualPoints[4].z = actualPoints[3].z;

            // Point 2 keeps its nominal x distance from point 3, but its y and z come from the
            // line at edge 2's start x.
            actualPoints[2].x = actualPoints[3].x + (points[2].x - points[3].x);
            actualPoints[2].y = (int)startDy;
            actualPoints[2].z = (int)startDz;

            actualPoints[1].x = actualPoints[2].x;
            actualPoints[1].y = actualPoints[2].y;
            // This z is the second scan's recognised z alone, without its scan position added.
            actualPoints[1].z = es3h.z;

            actualPoints[0].x = actualPoints[1].x;
            actualPoints[0].y = actualPoints[1].y + (points[0].y - points[1].y);
            actualPoints[0].z = actualPoints[1].z;

            getPointOffsets(points, actualPoints, out pointOffsets);
            // The int result of the base class is returned as the status.
            return getActualPathByPoints(groupID, wpID, actualPoints, ref actualPaths);
        }
    }
}

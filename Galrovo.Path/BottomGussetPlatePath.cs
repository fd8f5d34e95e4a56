/*
 * Builds the weld path for a gusset plate with at least six planned edges from four or five scan
 * results. It measures how far the seams sit from their planned positions. Each offset is
 * recognised point plus scan position minus a planned edge end, so an offset of zero means the
 * seam was found exactly where the plan puts it. The scans on edge 1 are fitted to lines in the XY
 * and XZ planes and read at the edge ends. The last scan supplies one x offset shared by all six
 * points, and the offsets go to getActualPath.
 */
using Galrovo.MotionMidware;
using Galrovo.Algorithm;
using Galrovo.Platform;
using Galrovo.ParaStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrovo.Path
{
    /// <summary>
    /// 底板隔板腹板焊缝获取路径
    /// </summary>
    public class BottomGussetPlatePath : WeldPath
    {
        //构造函数
        public BottomGussetPlatePath(int devID) : base(devID)
        {
            this.wpType = WPType.BOTTOM_GUSSET_PLATE;
            this.edgeNum = 6;
            this.scanNum = 4;
        }


        /// <summary>
        /// Return codes: PATH_NO_BASIC_PATH when no points are stored, SCAN_RESULT_NOT_ENOUGH below
        /// scanNum scans, and PATH_NO_ENOUGH_EDGE below edgeNum edges.
        /// PATH_EXCEED_MAX_POINTS_DEVIATION is returned when the two ends of a checked edge
        /// disagree; otherwise the code from getActualPath is returned.
        /// </summary>
        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + " generate paths.");
            List<Edge> edges = getEdges(groupID, wpID);
            List<Point> points = getPoints(groupID, wpID);
            if (points == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }

            // pointOffsets mirrors points one to one, copying only each id. The branches below
            // write indices 0 to 5, so points must hold at least six entries.
            List<Point> pointOffsets = new List<Point>(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                Point point = new Point();
                point.id = points[i].id;
                pointOffsets.Add(point);
            }

            // Fewer than four scans is rejected. Six or more scans pass this check but match
            // neither branch below, so every offset reaches getActualPath holding only its id.
            if (scanResults.Count < this.scanNum)
            {
                myLog.DBP_Line("scanResults.Count < " + this.scanNum.ToString() + "，errorcode:" + ErrorCode.SCAN_RESULT_NOT_ENOUGH.ToString());
                return ErrorCode.SCAN_RESULT_NOT_ENOUGH;
            }

            if (edges.Count < this.edgeNum)
            {
                myLog.DBP_Line("generate path failed: edge num:<" + this.edgeNum.ToString() + ",errorcode:" + ErrorCode.PATH_NO_ENOUGH_EDGE.ToString());
                return ErrorCode.PATH_NO_ENOUGH_EDGE;
            }

            // Four scans: two on edge 1, one at the start of edge 4, and one at the start of edge
            // 6 for x.
            if(scanResults.Count == 4)
            {
                // Worked offset: recPt.y 3, scanPos.y 100 and planned start y 98 give dsy1 = 3 +
                // 100 - 98 = 5.
                var dsy1 = scanResults[0].recPt.y + scanResults[0].scanPos.y - edges[0].startPt.y;
                var dsz1 = scanResults[0].recPt.z + scanResults[0].scanPos.z - edges[0].startPt.z;
                var dsy2 = scanResults[1].recPt.y + scanResults[1].scanPos.y - edges[0].endPt.y;
                var dsz2 = scanResults[1].recPt.z + scanResults[1].scanPos.z - edges[0].endPt.z;
                myLog.DBP_Line("edge1: dsy1:" + dsy1 + ",dsz1:" + dsz1);
                myLog.DBP_Line("edge1: dsy2:" + dsy2 + ",dsz2:" + dsz2);

                //edge1
                if (Math.Abs(dsy1 - dsy2) > MAX_PATH_POINTS_DEVIATION || Math.Abs(dsz1 - dsz2) > MAX_PATH_POINTS_DEVIATION)
                {
                    // Both ends of edge 1 must have y and z offsets within
                    // MAX_PATH_POINTS_DEVIATION of each other, otherwise no offsets are written
                    // and generation stops.
                    myLog.DBP_Line("Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString());
                    return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
                }

                var dsy3 = scanResults[2].recPt.y + scanResults[2].scanPos.y - edges[3].startPt.y;
                var dsz3 = scanResults[2].recPt.z + scanResults[2].scanPos.z - edges[3].startPt.z;
                // dsx6 compares scan 4's x with the start of edge 6, and it becomes the x offset
                // of every point.
                var dsx6 = scanResults[3].recPt.x + scanResults[3].scanPos.x - edges[5].startPt.x;
                myLog.DBP_Line("recPt: dsy1:" + dsy1 + ",dsz1:" + dsz1 + ",dsy2:" + dsy2 + ",dsz2:" + dsz2 + ",dsy3:" + dsy3 + ",dsz3:" + dsz3 + ",dsx6:" + dsx6);

                //寻位点1
                Point3D ps1 = new Point3D();
                // Each fitted point pairs a scan's x position, without its recognised x, with that
                // scan's y and z offsets. This gives offset samples along x for edge 1.
                ps1.x = scanResults[0].scanPos.x;
                ps1.y = dsy1;
                ps1.z = dsz1;
                myLog.DBP_Line("ps1.x :" + ps1.x);
                //寻位点2
                Point3D ps2 = new Point3D();
                ps2.x = scanResults[1].scanPos.x;
                ps2.y = dsy2;
                ps2.z = dsz2;
                myLog.DBP_Line("ps2.x:" + ps2.x);

                Line newLineXY1 = new Line();
                Line newLineXZ1 = new Line();
                // Separate XY and XZ fits model how the y and z offsets each vary with x along
                // edge 1.
                AlgCommon.FitTwoPointsToLine(ps1, ps2, AxisSelection.XY, out newLineXY1);
                AlgCommon.FitTwoPointsToLine(ps1, ps2, AxisSelection.XZ, out newLineXZ1);
                myLog.DBP_Line("newLineXY1:" + newLineXY1.ToString());
                myLog.DBP_Line("newLineXZ1:" + newLineXZ1.ToString());

                // The lines are read at the planned x of edge 1's start and end, so the offsets
                // apply at the seam ends rather than at the positions where the scans were taken.
                var dy1 = AlgCommon.GetPointOnLineByValue(newLineXY1, AxisType.X, AxisType.Y, edges[0].startPt.x);
                var dz1 = AlgCommon.GetPointOnLineByValue(newLineXZ1, AxisType.X, AxisType.Z, edges[0].startPt.x);
                myLog.DBP_Line("new dy1:" + dy1);
                myLog.DBP_Line("new dz1:" + dz1);

                var dy2 = AlgCommon.GetPointOnLineByValue(newLineXY1, AxisType.X, AxisType.Y, edges[0].endPt.x);
                var dz2 = AlgCommon.GetPointOnLineByValue(newLineXZ1, AxisType.X, AxisType.Z, edges[0].endPt.x);
                myLog.DBP_Line("new dy2:" + dy2);
                myLog.DBP_Line("new dz2:" + dz2);


                // Points 0 and 1 take the edge-1 values read from the lines, and points 2 to 5 all
                // share scan 3's single edge-4 offset. The (int) casts drop fractions toward zero,
                // so 1.9 gives 1.
                pointOffsets[0].x = (int)dsx6;
                pointOffsets[0].y = (int)dy1;
                pointOffsets[0].z = (int)dz1;
                myLog.DBP_Line("pointOffsets 0:" + pointOffsets[0].ToString());
                pointOffsets[1].x = (int)dsx6;
                pointOffsets[1].y = (int)dy2;
                pointOffsets[1].z = (int)dz2;
                myLog.DBP_Line("pointOffsets 1:" + pointOffsets[1].ToString());
                pointOffsets[2].x = (int)dsx6;
                pointOffsets[2].y = (int)dsy3;
                pointOffsets[2].z = (int)dsz3;
                myLog.DBP_Line("pointOffsets 2:" + pointOffsets[2].ToString());
                pointOffsets[3].x = (int)dsx6;
                pointOffsets[3].y = (int)dsy3;
                pointOffsets[3].z = (int)dsz3;
                myLog.DBP_Line("pointOffsets 3:" + pointOffsets[3].ToString());
                pointOffsets[4].x = (int)dsx6;
                pointOffsets[4].y = (int)dsy3;
                pointOffsets[4].z = (int)dsz3;
                myLog.DBP_Line("pointOffsets 4:" + pointOffsets[4].ToString());
                pointOffsets[5].x = (int)dsx6;
                pointOffsets[5].y = (int)dsy3;
                pointOffsets[5].z = (int)dsz3;
                myLog.DBP_Line("pointOffsets 5:" + pointOffsets[5].ToString());
            }
            else if(scanResults.Count == 5)
            {
                // Five scans: two on edge 1, two on edge 4 (start and end), and the fifth at the
                // start of edge 6 for x.
                var dsy1 = scanResults[0].recPt.y + scanResults[0].scanPos.y - edges[0].startPt.y;
                var dsz1 = scanResults[0].recPt.z + scanResults[0].scanPos.z - edges[0].startPt.z;
                var dsy2 = scanResults[1].recPt.y + scanResults[1].scanPos.y - edges[0].endPt.y;
                var dsz2 = scanResults[1].recPt.z + scanResults[1].scanPos.z - edges[0].endPt.z;
                myLog.DBP_Line("recPt: dsy1:" + dsy1 + ",dsz1:" + dsz1 + ",dsy2:" + dsy2 + ",dsz2:" + dsz2);

                //edge1
                if (Math.Abs(dsy1 - dsy2) > MAX_PATH_POINTS_DEVIATION || Math.Abs(dsz1 - dsz2) > MAX_PATH_POINTS_DEVIATION)
                {
                    myLog.DBP_Line("Generate path error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString());
                    return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
                }
                //edge4
                var dsy3 = scanResults[2].recPt.y + scanResults[2].scanPos.y - edges[3].startPt.y;
                var dsz3 = scanResults[2].recPt.z + scanResults[2].scanPos.z - edges[3].startPt.z;
                var dsy4 = scanResults[3].recPt.y + scanResults[3].scanPos.y - edges[3].endPt.y;
                var dsz4 = scanResults[3].recPt.z + scanResults[3].scanPos.z - edges[3].endPt.z;
                myLog.DBP_Line("edge4: dsy3:" + dsy3 + ",dsz3:" + dsz3);
                myLog.DBP_Line("edge4: dsy4:" + dsy4 + ",dsz4:" + dsz4);

                // Edge 4's two ends get the same agreement test as edge 1, against
                // MAX_PATH_POINTS_DEVIATION in both y and z.
                if (Math.Abs(dsy3 - dsy4) > MAX_PATH_POINTS_DEVIATION || Math.Abs(dsz3 - dsz4) > MAX_PATH_POINTS_DEVIATION)
                {
                    myLog.DBP_Line("Generate path edges4 >" + MAX_PATH_POINTS_DEVIATION + ", error:" + ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION.ToString());
                    return ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION;
                }

                // In this branch the x offset comes from the fifth scan instead of the fourth.
                var dsx6 = scanResults[4].recPt.x + scanResults[4].scanPos.x - edges[5].startPt.x;
                myLog.DBP_Line("recPt: dsx6:" + dsx6);

                //寻位点1
                Point3D ps1 = new Point3D();
                ps1.x = scanResults[0].scanPos.x;
                ps1.y = dsy1;
                ps1.z = dsz1;
                myLog.DBP_Line("ps1.x :" + ps1.x);
                //寻位点2
                Point3D ps2 = new Point3D();
                ps2.x = scanResults[1].scanPos.x;
                ps2.y = dsy2;
                ps2.z = dsz2;
                myLog.DBP_Line("ps2.x:" + ps2.x);

                Line newLineXY1 = new Line();
                Line newLineXZ1 = new Line();
                AlgCommon.FitTwoPointsToLine(ps1, ps2, AxisSelection.XY, out newLineXY1);
                AlgCommon.FitTwoPointsToLine(ps1, ps2, AxisSelection.XZ, out newLineXZ1);
                myLog.DBP_Line("newLineXY1:" + newLineXY1.ToString());
                myLog.DBP_Line("newLineXZ1:" + newLineXZ1.ToString());

                // For edge 1, y keeps the raw measured offsets dsy1 and dsy2, and only z is read
                // from the XZ line at the edge ends.
                var dy1 = dsy1;
                var dz1 = AlgCommon.GetPointOnLineByValue(newLineXZ1, AxisType.X, AxisType.Z, edges[0].startPt.x);
                myLog.DBP_Line("new dy1:" + dy1);
                myLog.DBP_Line("new dz1:" + dz1);

                var dy2 = dsy2;
                var dz2 = AlgCommon.GetPointOnLineByValue(newLineXZ1, AxisType.X, AxisType.Z, edges[0].endPt.x);
                myLog.DBP_Line("new dy2:" + dy2);
                myLog.DBP_Line("new dz2:" + dz2);

                //寻位点3
                Point3D ps3 = new Point3D();
                // ps3 and ps4 sample edge 4 in the same way that ps1 and ps2 sample edge 1, using
                // scan x positions with y and z offsets.
                ps3.x = scanResults[2].scanPos.x;
                ps3.y = dsy3;
                ps3.z = dsz3;
                myLog.DBP_Line("ps3.x :" + ps3.x);
                //寻位点4
                Point3D ps4 = new Point3D();
                ps4.x = scanResults[3].scanPos.x;
                ps4.y = dsy4;
                ps4.z = dsz4;
                myLog.DBP_Line("ps4.x:" + ps4.x);

                Line newLineXY2 = new Line();
                Line newLineXZ2 = new Line();
                AlgCommon.FitTwoPointsToLine(ps3, ps4, AxisSelection.XY, out newLineXY2);
                AlgCommon.FitTwoPointsToLine(ps3, ps4, AxisSelection.XZ, out newLineXZ2);
                myLog.DBP_Line("newLineXY2:" + newLineXY2.ToString());
                myLog.DBP_Line("newLineXZ2:" + newLineXZ2.ToString());

                var dy3 = AlgCommon.GetPointOnLineByValue(newLineXY2, AxisType.X, AxisType.Y, edges[3].startPt.x);
                var dz3 = AlgCommon.GetPointOnLineByValue(newLineXZ2, AxisType.X, AxisType.Z, edges[3].startPt.x);
                myLog.DBP_Line("new dy3:" + dy3);
                myLog.DBP_Line("new dz3:" + dz3);

                var dy4 = AlgCommon.GetPointOnLineByValue(newLineXY2, AxisType.X, AxisType.Y, edges[3].endPt.x);
                var dz4 = AlgCommon.GetPointOnLineByValue(newLineXZ2, AxisType.X, AxisType.Z, edges[3].endPt.x);
                myLog.DBP_Line("new dy4:" + dy4);
                myLog.DBP_Line("new dz4:" + dz4);

                // Points 2 and 3 take scan 3's raw edge-4 offset and points 4 and 5 take scan 4's,
                // while points 0 and 1 use the edge-1 values above. This lets the two halves of
                // the edge-4 group shift independently.
                pointOffsets[0].x = (int)dsx6;
                pointOffsets[0].y = (int)dy1;
                pointOffsets[0].z = (int)dz1;
                myLog.DBP_Line("pointOffsets 0:" + pointOffsets[0].ToString());
                pointOffsets[1].x = (int)dsx6;
                pointOffsets[1].y = (int)dy2;
                pointOffsets[1].z = (int)dz2;
                myLog.DBP_Line("pointOffsets 1:" + pointOffsets[1].ToString());
                pointOffsets[2].x = (int)dsx6;
                pointOffsets[2].y = (int)dsy3;
                pointOffsets[2].z = (int)dsz3;
                myLog.DBP_Line("pointOffsets 2:" + pointOffsets[2].ToString());
                pointOffsets[3].x = (int)dsx6;
                pointOffsets[3].y = (int)dsy3;
                pointOffsets[3].z = (int)dsz3;
                myLog.DBP_Line("pointOffsets 3:" + pointOffsets[3].ToString());
                pointOffsets[4].x = (int)dsx6;
                pointOffsets[4].y = (int)dsy4;
                pointOffsets[4].z = (int)dsz4;
                myLog.DBP_Line("pointOffsets 4:" + pointOffsets[4].ToString());
                pointOffsets[5].x = (int)dsx6;
                pointOffsets[5].y = (int)dsy4;
                pointOffsets[5].z = (int)dsz4;
                myLog.DBP_Line("pointOffsets 5:" + pointOffsets[5].ToString());
            }

            // getActualPath receives offsets rather than absolute points, together with the group
            // and workpiece ids used to look up the planned points.
            return getActualPath(groupID, wpID, pointOffsets, ref actualPaths);
        }
    }
}

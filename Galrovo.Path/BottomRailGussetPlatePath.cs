/*
 * Turns five scan results into weld-path offsets for a bottom rail gusset plate. Generate first
 * checks that at least scanNum results exist, then branches on calibMethod. The hand-eye branch
 * rewrites each recPt through GetFinalResultByHandEye. The distance-angle branch rotates recPt by
 * each scan's pose angle. Both branches end in GeneratePathByOffset, which fits lines through
 * scans 0–1 and 3–4, samples them at edge coordinates, fills four offsets and hands them to
 * getActualPath. Both branches change the recPt values of the caller's ScanResult objects.
 */
using System.Collections.Generic;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using Path = Galrovo.Path.WeldPath.Path;

namespace Galrovo.Path
{
    public class BottomRailGussetPlatePath : HandEyePath
    {
        /// <summary>
        /// Passed to GetFinalResultByHandEye: true makes it use each scan's tcpAbsPos and subtract
        /// the scan position and workpiece offset; false uses the node's scanPose deltas instead.
        /// </summary>
        bool useAbsPos = true;
        public BottomRailGussetPlatePath(int devID) : base(devID)
        {
            this.wpType = WPType.BOTTOM_RAIL_GUSSET_PLATE;
            // GeneratePathByOffset reads scanResults[0..4], edges[1], edges[2] and
            // pointOffsets[0..3], so these counts set what the data must hold.
            this.edgeNum = 3;
            this.scanNum = 5;
        }

        public int GeneratePathByHandEye(int groupId, int wpId, List<ScanResult> scanResult, ref List<Path> actualPaths)
        {
            // Rewrites scanResult entries in place, so the offset step below reads
            // hand-eye-converted recPt values and not the raw camera values.
            GetFinalResultByHandEye(groupId, wpId, ref scanResult, useAbsPos);
            return this.GeneratePathByOffset(groupId, wpId, scanResult, ref actualPaths);
        }

        /// <summary>
        /// Shared by both calibration branches and expects recPt already converted. A non-success
        /// code from getPointEdges is returned unchanged and no path is built.
        /// </summary>
        private int GeneratePathByOffset(int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            List<Edge> edges;
            List<Point> basePoints, pointOffsets;
            int iRes = this.getPointEdges(groupID, wpID, scanResults, out edges, out basePoints, out pointOffsets);
            if (iRes != ErrorCode.SUCCESS) return iRes;
            Point3D ps1 = new Point3D();
            // Scans 0 and 1 give two points along the rail: x comes from the scan position and y
            // and z from the recognised point.
            ps1.x = scanResults[0].scanPos.x;
            ps1.y = scanResults[0].recPt.y;
            ps1.z = scanResults[0].recPt.z;
            Point3D ps2 = new Point3D();
            ps2.x = scanResults[1].scanPos.x;
            ps2.y = scanResults[1].recPt.y;
            ps2.z = scanResults[1].recPt.z;
            // Scan 2 is used directly as the x/y reference for the first offset and is not part of
            // any line fit.
            float p3dx = scanResults[2].recPt.x;
            float p3dy = scanResults[2].recPt.y;
            myLog.DBP_Line("recPt: ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
            myLog.DBP_Line("recPt: ps3:" + scanResults[2].recPt.ToString());
            Line newLineXY1 = new Line();
            // The same two points are fitted twice, once projected on XY and once on XZ, so that y
            // and z can each be read as a function of x.
            AlgCommon.FitTwoPointsToLine(ps1, ps2, AxisSelection.XY, out newLineXY1);
            Line newLineXZ1 = new Line();
            AlgCommon.FitTwoPointsToLine(ps1, ps2, AxisSelection.XZ, out newLineXZ1);
            // Both lines are sampled at the x of edges[1]'s start here, and at its end x below.
            double dy2 = AlgCommon.GetPointOnLineByValue(newLineXY1, AxisType.X, AxisType.Y, edges[1].startPt.x);
            double dz2 = AlgCommon.GetPointOnLineByValue(newLineXZ1, AxisType.X, AxisType.Z, edges[1].startPt.x);
            myLog.DBP_Line("dy2:" + dy2.ToString("F1") + ",dz2:" + dz2.ToString("F1") + ",newLineXY1:" + newLineXY1.ToString());
            double dy3 = AlgCommon.GetPointOnLineByValue(newLineXY1, AxisType.X, AxisType.Y, edges[1].endPt.x);
            double dz3 = AlgCommon.GetPointOnLineByValue(newLineXZ1, AxisType.X, AxisType.Z, edges[1].endPt.x);
            myLog.DBP_Line("dy3:" + dy3.ToString("F1") + ",dz3:" + dz3.ToString("F1") + ",newLineXZ1:" + newLineXZ1.ToString());

            Point3D ps4 = new Point3D();
            // Axes are remapped here: scanPos.z becomes x, recPt.x becomes y and recPt.y becomes
            // z, so the second pair of fits is parameterised by machine z.
            ps4.x = scanResults[3].scanPos.z;
            ps4.y = scanResults[3].recPt.x;
            ps4.z = scanResults[3].recPt.y;

            Point3D ps5 = new Point3D();
            ps5.x = scanResults[4].scanPos.z;
            ps5.y = scanResults[4].recPt.x;
            ps5.z = scanResults[4].recPt.y;
            myLog.DBP_Line("ps4:" + ps4.ToString() + ",ps5:" + ps5.ToString());

            Line newLineXY4 = new Line();
            AlgCommon.FitTwoPointsToLine(ps4, ps5, AxisSelection.XY, out newLineXY4);
            Line newLineXZ4 = new Line();
            AlgCommon.FitTwoPointsToLine(ps4, ps5, AxisSelection.XZ, out newLineXZ4);
            // Because of that remapping, the XY fit sampled at edges[2]'s z gives the recPt.x
            // value (dx4) and the XZ fit gives the recPt.y value (dy4).
            double dx4 = AlgCommon.GetPointOnLineByValue(newLineXY4, AxisType.X, AxisType.Y, edges[2].startPt.z);
            double dy4 = AlgCommon.GetPointOnLineByValue(newLineXZ4, AxisType.X, AxisType.Z, edges[2].startPt.z);
            myLog.DBP_Line("dx4:" + dx4.ToString("F1") + ",dy4:" + dy4.ToString("F1") + ",newLineXY4:" + newLineXY4.ToString());
            double dx5 = AlgCommon.GetPointOnLineByValue(newLineXY4, AxisType.X, AxisType.Y, edges[2].endPt.z);
            double dy5 = AlgCommon.GetPointOnLineByValue(newLineXZ4, AxisType.X, AxisType.Z, edges[2].endPt.z);
            myLog.DBP_Line("dx5:" + dx5.ToString("F1") + ",dy5:" + dy5.ToString("F1") + ",newLineXZ1:" + newLineXZ4.ToString());

            // Point 0 takes x/y from scan 2 and point 1 takes y from the rail line, and both share
            // z at edge 1's start. Points 2 and 3 take x/y from the second line and share z at
            // edge 1's end. The int casts truncate toward zero: for example, 12.9 becomes 12.
            pointOffsets[0].x = (int)p3dx;
            pointOffsets[0].y = (int)p3dy;
            pointOffsets[0].z = (int)dz2;

            pointOffsets[1].x = (int)p3dx;
            pointOffsets[1].y = (int)dy2;
            pointOffsets[1].z = (int)dz2;

            pointOffsets[2].x = (int)dx4;
            pointOffsets[2].y = (int)dy4;
            pointOffsets[2].z = (int)dz3;

            pointOffsets[3].x = (int)dx5;
            pointOffsets[3].y = (int)dy5;
            pointOffsets[3].z = (int)dz3;
            return this.getActualPath(groupID, wpID, pointOffsets, ref actualPaths);
        }

        /// <summary>
        /// Scans 0 and 1 have (y, z) rotated clockwise by their pose rx. Scans 3 and 4 have (x, y)
        /// rotated by pose rz, with each angle converted by Angle2Arc. Scan 2 is left as it is.
        /// </summary>
        public int GeneratePathByDisAngle(int groupId, int wpId, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            double rx = 0, ry = 0;
            //机械臂坐标系xy平面需要顺时针转换
            AlgCommon.GetClockwiseRotatedPoint(scanResults[0].recPt.y, scanResults[0].recPt.z, AlgCommon.Angle2Arc((float)scanResults[0].node.scanPose.rx), out rx, out ry);
            float es1PosY = (float)rx;
            float es1PosZ = (float)ry;

            double px = 0, py = 0;
            //机械臂坐标系xy平面需要顺时针转换
            AlgCommon.GetClockwiseRotatedPoint(scanResults[1].recPt.y, scanResults[1].recPt.z, AlgCommon.Angle2Arc((float)scanResults[1].node.scanPose.rx), out px, out py);

            // The rotated values are written back into the ScanResult objects because
            // GeneratePathByOffset reads them from there.
            scanResults[0].recPt.y = es1PosY;
            scanResults[0].recPt.z = es1PosZ;

            scanResults[1].recPt.y = (float)px;
            scanResults[1].recPt.z = (float)py;

            //机械臂坐标系xy平面需要顺时针转换
            double rx1 = 0, ry1 = 0;
            AlgCommon.GetClockwiseRotatedPoint(scanResults[3].recPt.x, scanResults[3].recPt.y, AlgCommon.Angle2Arc((float)scanResults[3].node.scanPose.rz), out rx1, out ry1);
            float es2PosX = (float)rx1;
            float es2PosY = (float)ry1;

            //机械臂坐标系xy平面需要顺时针转换
            double px1 = 0, py1 = 0;
            AlgCommon.GetClockwiseRotatedPoint(scanResults[4].recPt.x, scanResults[4].recPt.y, AlgCommon.Angle2Arc((float)scanResults[4].node.scanPose.rz), out px1, out py1);
            scanResults[3].recPt.x = es2PosX;
            scanResults[3].recPt.y = es2PosY;

            scanResults[4].recPt.x = (float)px1;
            scanResults[4].recPt.y = (float)py1;

            return this.GeneratePathByOffset(groupId, wpId, scanResults, ref actualPaths);
        }

        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            // The check must run before either branch, since both index scanResults up to 4.
            if (scanResults.Count < this.scanNum)
            {
                myLog.DBP_Line("scanResults.Count " + scanResults.Count.ToString() + "< 3");
                return ErrorCode.SCAN_RESULT_NOT_ENOUGH;
            }
            // HandEyePath's constructor sets calibMethod to HAND_EYE. For any value other than the
            // two handled here, SUCCESS is returned and actualPaths is left untouched.
            if (this.calibMethod == CalibMethod.DIS_ANGLE)
                return this.GeneratePathByDisAngle(groupID, wpID, scanResults, ref actualPaths);
            if (this.calibMethod == CalibMethod.HAND_EYE)
                return this.GeneratePathByHandEye(groupID, wpID, scanResults, ref actualPaths);
            else return ErrorCode.SUCCESS;

        }
    }
}

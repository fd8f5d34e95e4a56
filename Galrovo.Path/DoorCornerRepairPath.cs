/*
 * Computes weld-path corrections for a door-corner repair workpiece by comparing scan results with
 * the nominal edge geometry. Generate loads edges, nominal points and an offset list through
 * getPointEdges. From each scan it derives scalar offsets as measured position (recPt plus
 * scanPos) minus a nominal edge point, and assigns them to twelve point offsets. It then
 * interpolates one z offset and hands the shifted points to getActualPathByPoints. Two scan
 * layouts are accepted, seven results or six, and they differ in which scan index feeds which
 * edge.
 */
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrovo.Path
{
    public class DoorCornerRepairPath:WeldPath
    {
        /// <summary>
        /// edgeNum and scanNum are set for the base class to read; Generate itself branches on
        /// scanResults.Count and accepts seven results as well as six.
        /// </summary>
        public DoorCornerRepairPath(int devID) : base(devID)
        {
            wpType = WPType.DOOR_CORNER_REPAIR;
            edgeNum = 11;
            scanNum = 6;
        }

        public override int Generate(int devID, int groupID, int wpID, 
            List<ScanResult> scanResults,
            ref List<Path> actualPaths)
        {
            myLog.DBP_Line("生成路径:"+ wpType.ToDescription() + "-" + groupID + "-" + wpID);
            // A failure from getPointEdges is returned unchanged before any scan result is
            // indexed.
            int ret = getPointEdges(groupID, wpID, scanResults, out List<Edge> edges,
                out List<Point> pointsNominal, out List<Point> pointOffsets);
            if (ret != ErrorCode.SUCCESS) {
                return ret;
            }
            // Scan 0 supplies the x and z offsets that most points share. Example: recPt.x 12,
            // scanPos.x 1000 and edges[1].startPt.x 1005 give e2dx = 12 + 1000 - 1005 = 7.
            int e2dx = (int)scanResults[0].recPt.x
                + scanResults[0].scanPos.x - (int)edges[1].startPt.x;
            int e2dz = (int)scanResults[0].recPt.z 
                + scanResults[0].scanPos.z - (int)edges[1].startPt.z;
            myLog.DBP_Line("扫描1: e2dx:" + e2dx + ",e2dz:" + e2dz);
            int e1dy;
            int e4dy;
            int e4dz;
            int es10ldy;
            int es10ldz;
            int es10hdy;
            int es10hdz;
            int es8dy;
            int es8dz;
            int ee9dy;
            int ee9dz;

            // Seven results: scan 1 measures edge 0 in y. Its node.offSet.y is added to every
            // later y offset, so scans 2 to 6 are all corrected by the same amount.
            if (scanResults.Count == 7) {
                e1dy = (int)scanResults[1].recPt.y
                    + scanResults[1].scanPos.y - (int)edges[0].startPt.y;
                int diff_e1_est = (int)scanResults[1].node.offSet.y;
                myLog.DBP_Line("扫描2 e1dy:" + e1dy + ",,scanResults[1].node.offSet.y:" + scanResults[1].node.offSet.y);
                e4dy = (int)scanResults[2].recPt.y
                    + scanResults[2].scanPos.y - (int)edges[3].startPt.y + diff_e1_est;
                e4dz = (int)scanResults[2].recPt.z
                    + scanResults[2].scanPos.z - (int)edges[3].startPt.z;
                myLog.DBP_Line("扫描3 e4dy:" + e4dy + ",e4dz:" + e4dz);
                es10ldy = (int)scanResults[3].recPt.y
                    + scanResults[3].scanPos.y - (int)edges[5].startPt.y + diff_e1_est;
                es10ldz = (int)scanResults[3].recPt.z
                    + scanResults[3].scanPos.z - (int)edges[5].startPt.z;
                myLog.DBP_Line("扫描4 es10ldy:" + es10ldy + ",es10ldz:" + es10ldz);
                es10hdy = (int)scanResults[4].recPt.y
                    + scanResults[4].scanPos.y - (int)edges[6].startPt.y + diff_e1_est;
                es10hdz = (int)scanResults[4].recPt.z
                    + scanResults[4].scanPos.z - (int)edges[6].startPt.z;
                myLog.DBP_Line("扫描4 es10hdy:" + es10hdy + ",es10hdz:" + es10hdz);
                es8dy = (int)scanResults[5].recPt.y
                    + scanResults[5].scanPos.y - (int)edges[7].startPt.y + diff_e1_est;
                es8dz = (int)scanResults[5].recPt.z
                    + scanResults[5].scanPos.z - (int)edges[7].startPt.z;
                myLog.DBP_Line("扫描5 es8dy:" + es8dy + ",es8dz:" + es8dz);
                // Edge 8 is compared at its end point rather than at its start, unlike the other
                // edges.
                ee9dy = (int)scanResults[6].recPt.y
                    + scanResults[6].scanPos.y - (int)edges[8].endPt.y + diff_e1_est;
                ee9dz = (int)scanResults[6].recPt.z
                    + scanResults[6].scanPos.z - (int)edges[8].endPt.z;
                myLog.DBP_Line("扫描6 ee9dy:" + ee9dy + ",ee9dz:" + ee9dz);
            }
            else if (scanResults.Count == 6) {
                e4dy = (int)scanResults[1].recPt.y
                    + scanResults[1].scanPos.y - (int)edges[3].startPt.y;
                e4dz = (int)scanResults[1].recPt.z
                    + scanResults[1].scanPos.z - (int)edges[3].startPt.z;
                myLog.DBP_Line("扫描2 e4dy:" + e4dy + ",e4dz:" + e4dz);
                e1dy = e4dy;
                int diff_e1_est = (int)scanResults[1].node.offSet.y;
                // This layout compares against edges[9], whereas the seven-scan layout uses
                // edges[5] for the same quantity.
                es10ldy = (int)scanResults[2].recPt.y
                    + scanResults[2].scanPos.y - (int)edges[9].startPt.y + diff_e1_est;
                es10ldz = (int)scanResults[2].recPt.z
                    + scanResults[2].scanPos.z - (int)edges[9].startPt.z;
                myLog.DBP_Line("扫描3 es10ldy:" + es10ldy + ",es10ldz:" + es10ldz);
                es10hdy = (int)scanResults[3].recPt.y
                    + scanResults[3].scanPos.y - (int)edges[6].startPt.y + diff_e1_est;
                es10hdz = (int)scanResults[3].recPt.z
                    + scanResults[3].scanPos.z - (int)edges[6].startPt.z;
                myLog.DBP_Line("扫描3 es10hdy:" + es10hdy + ",es10hdz:" + es10hdz);
                es8dy = (int)scanResults[4].recPt.y
                    + scanResults[4].scanPos.y - (int)edges[7].startPt.y + diff_e1_est;
                es8dz = (int)scanResults[4].recPt.z
                    + scanResults[4].scanPos.z - (int)edges[7].startPt.z;
                myLog.DBP_Line("扫描4 es8dy:" + es8dy + ",es8dz:" + es8dz);
                ee9dy = (int)scanResults[5].recPt.y
                    + scanResults[5].scanPos.y - (int)edges[8].endPt.y + diff_e1_est;
                ee9dz = (int)scanResults[5].recPt.z
                    + scanResults[5].scanPos.z - (int)edges[8].endPt.z;
                myLog.DBP_Line("扫描5 ee9dy:" + ee9dy + ",ee9dz:" + ee9dz);
            } else {
                // Any other count stops here with SCAN_RESULT_NOT_ENOUGH, and no path is produced.
                myLog.DBP_Line("扫描结果不够: scanResults.Count:"+ scanResults.Count);

                return ErrorCode.SCAN_RESULT_NOT_ENOUGH;
            }

            #region 1, 2, ..., 9分别映射到各个pointOffsets[]
            // Every x offset is e2dx. Most neighbouring points share either their y or their z
            // offset, so a corner keeps one coordinate from the previous leg and takes the other
            // from the next scan.
            pointOffsets[0].x = e2dx;
            pointOffsets[0].y = e1dy;
            pointOffsets[0].z = e2dz;

            pointOffsets[1].x = e2dx;
            pointOffsets[1].y = (int)pointOffsets[0].y;
            pointOffsets[1].z = (int)pointOffsets[0].z;

            pointOffsets[2].x = e2dx;
            pointOffsets[2].y = (int)pointOffsets[1].y;
            pointOffsets[2].z = e4dz;

            pointOffsets[3].x = e2dx;
            pointOffsets[3].y = e4dy;
            pointOffsets[3].z = e4dz;

            pointOffsets[4].x = (int)pointOffsets[3].x;
            pointOffsets[4].y = (int)pointOffsets[3].y;
            pointOffsets[4].z = es10ldz;

            pointOffsets[5].x = e2dx;
            pointOffsets[5].y = es10ldy;
            pointOffsets[5].z = es10ldz;

            pointOffsets[6].x = (int)pointOffsets[5].x;
            pointOffsets[6].y = (int)pointOffsets[5].y;
            pointOffsets[6].z = es10hdz;

            pointOffsets[7].x = e2dx;
            pointOffsets[7].y = es8dy;
            pointOffsets[7].z = es8dz;

            // Offset 9 is set before offset 8 because offset 8's z is interpolated below from the
            // points at indices 7 and 9; offset 8 gets only x and y here.
            pointOffsets[9].x = e2dx;
            pointOffsets[9].y = ee9dy;
            pointOffsets[9].z = ee9dz;

            pointOffsets[8].x = e2dx;
            pointOffsets[8].y = es8dy;

            #endregion
            // Only the y of actualPoint9 is used below, so its z, built from whatever offset 8
            // holds at this point, does not affect the result.
            getActualPoint(pointsNominal[7], pointOffsets[7], out Point actualPoint8);
            myLog.DBP_Line("actualPoint8:" + actualPoint8);
            getActualPoint(pointsNominal[8], pointOffsets[8], out Point actualPoint9);
            myLog.DBP_Line("actualPoint9:" + actualPoint9);
            getActualPoint(pointsNominal[9], pointOffsets[9], out Point actualPoint10);
            myLog.DBP_Line("actualPoint10:" + actualPoint10);
            // The point at index 8 gets its z on the line through the points at indices 7 and 9 in
            // the y–z plane. Example: index 7 at y 0, z 100 and index 9 at y 200, z 140 give rate
            // 0.2, so index 8 at y 50 gets z 110.
            double rate = (actualPoint10.z - actualPoint8.z) / (actualPoint10.y - actualPoint8.y);
            myLog.DBP_Line("rate:" + rate);
            int actualPoint8Z = (int)(actualPoint8.z + (actualPoint9.y - actualPoint8.y) * rate);
            myLog.DBP_Line("actualPoint9 - 1:" + actualPoint8Z);
            // The interpolated z is stored back as an offset from nominal point 8's z.
            pointOffsets[8].z = actualPoint8Z - pointsNominal[8].z;
            myLog.DBP_Line("pointOffsets[8].z:" + pointOffsets[8].z);
            // Offsets 10 and 11 repeat those of points 5 and 2, so those nominal points move
            // exactly as their partners do.
            pointOffsets[10].x = (int)pointOffsets[5].x;
            pointOffsets[10].y = (int)pointOffsets[5].y;
            pointOffsets[10].z = (int)pointOffsets[5].z;

            pointOffsets[11].x = (int)pointOffsets[2].x;
            pointOffsets[11].y = (int)pointOffsets[2].y;
            pointOffsets[11].z = (int)pointOffsets[2].z;

            // All nominal points are shifted by their offsets and the resulting list becomes the
            // path; Generate returns its result code.
            getActualPoints(pointsNominal, pointOffsets, out List<Point> actualPoints);

            return getActualPathByPoints(groupID, wpID, actualPoints, ref actualPaths);
        }

    }
}

/*
 * Builds an upper-corner repair path from six scan results. Each scan becomes an offset from a
 * nominal edge coordinate, and those offsets are assigned to ten path points. All of them share
 * the first scan's x offset. The z of index 6 is interpolated between the actual points at indexes
 * 5 and 7, and the base class converts the points into paths.
 */
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using System.Collections.Generic;

namespace Galrovo.Path
{
    internal class UpperCornerRepairPath : WeldPath
    {
        public UpperCornerRepairPath(int devID) : base(devID)
        {
            wpType = WPType.UPPER_CORNER_REPAIR;
            edgeNum = 9;
            scanNum = 6;
        }

        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            myLog.DBP_Line("生成路径:" + wpType.ToDescription() + "-" + groupID + "-" + wpID);

            // Any non-success code stops generation; otherwise pointOffsets is filled in below.
            int err = getPointEdges(groupID, wpID, scanResults, out var edges, out var points, out var pointOffsets);
            if (err != ErrorCode.SUCCESS)
            {
                return err;
            }

            // Each offset is the scanned coordinate (recognised value plus scan position) minus
            // the nominal edge coordinate. For example, a recognised x of 12 at scan x 1000
            // against an edge start x of 1005 gives 7.
            int e2dx = (int)scanResults[0].recPt.x + scanResults[0].scanPos.x - (int)edges[1].startPt.x;
            int p2dz = (int)scanResults[0].recPt.z + scanResults[0].scanPos.z - (int)edges[1].startPt.z;
            myLog.DBP_Line($"扫描1结果: dx:{e2dx},p2dz:{p2dz},scanPos:{scanResults[0].scanPos}");

            int e1dy = (int)scanResults[1].recPt.y + scanResults[1].scanPos.y - (int)edges[0].startPt.y;
            int e1dz = (int)scanResults[1].recPt.z + scanResults[1].scanPos.z - (int)edges[0].startPt.z;
            myLog.DBP_Line($"扫描2结果 e1dy:{e1dy},e1dz:{e1dz},scanPos:{scanResults[1].scanPos},scanResults[1].node.offSet:{scanResults[1].node.offSet}");

            // From the third scan on, the second scan's node offset y is added to the y difference
            // but not to z.
            int e8ldy = (int)scanResults[2].recPt.y + scanResults[2].scanPos.y - (int)edges[7].startPt.y + (int)scanResults[1].node.offSet.y;
            int e8ldz = (int)scanResults[2].recPt.z + scanResults[2].scanPos.z - (int)edges[7].startPt.z;

            int e8hdy = (int)scanResults[3].recPt.y + scanResults[2].scanPos.y - (int)edges[4].startPt.y + (int)scanResults[1].node.offSet.y;
            int e8hdz = (int)scanResults[3].recPt.z + scanResults[2].scanPos.z - (int)edges[4].startPt.z;
            myLog.DBP_Line($"扫描3结果 e8ldy:{e8ldy},e8ldz:{e8ldz} e8hdy:{e8hdy},e8hdz:{e8hdz},scanPos:{scanResults[2].scanPos}"
                + scanResults[3].scanPos);

            int es6dy = (int)scanResults[4].recPt.y + scanResults[4].scanPos.y - (int)edges[5].startPt.y + (int)scanResults[1].node.offSet.y;
            int es6dz = (int)scanResults[4].recPt.z + scanResults[4].scanPos.z - (int)edges[5].startPt.z;
            myLog.DBP_Line($"扫描4结果 es6dy:{es6dy},es6dz:{es6dz},scanPos:{scanResults[4].scanPos}");

            // The sixth scan is compared with the end of edges[6], not its start.
            int ee7dy = (int)scanResults[5].recPt.y + scanResults[5].scanPos.y - (int)edges[6].endPt.y + (int)scanResults[1].node.offSet.y;
            int ee7dz = (int)scanResults[5].recPt.z + scanResults[5].scanPos.z - (int)edges[6].endPt.z;
            myLog.DBP_Line($"扫描5结果 ee7dy:{ee7dy},ee7dz:{ee7dz},scanPos:{scanResults[5].scanPos}");

            // Indexes 0 to 2 take y from the second scan. Indexes 0 and 1 take z from the first
            // scan, and index 2 takes z from the third scan.
            pointOffsets[0].x = e2dx;
            pointOffsets[0].y = e1dy;
            pointOffsets[0].z = p2dz;

            pointOffsets[1].x = e2dx;
            pointOffsets[1].y = pointOffsets[0].y;
            pointOffsets[1].z = pointOffsets[0].z;

            pointOffsets[2].x = e2dx;
            pointOffsets[2].y = pointOffsets[1].y;
            pointOffsets[2].z = e8ldz;

            pointOffsets[3].x = e2dx;
            pointOffsets[3].y = e8ldy;
            pointOffsets[3].z = e8ldz;

            // Index 4 keeps index 3's y but takes the fourth scan's z.
            pointOffsets[4].x = e2dx;
            pointOffsets[4].y = e8ldy;
            pointOffsets[4].z = e8hdz;

            pointOffsets[5].x = e2dx;
            pointOffsets[5].y = es6dy;
            pointOffsets[5].z = es6dz;

            getActualPoint(points[5], pointOffsets[5], out var actualPoint6);
            myLog.DBP_Line($"actualPoint6:{actualPoint6}");

            pointOffsets[7].x = e2dx;
            pointOffsets[7].y = ee7dy;
            pointOffsets[7].z = ee7dz;

            getActualPoint(points[7], pointOffsets[7], out var actualPoint8);
            myLog.DBP_Line($"actualPoint8:{actualPoint8}");

            // A zero z offset is used here only to obtain the actual y of index 6. Its z is
            // replaced below.
            pointOffsets[6].x = e2dx;
            pointOffsets[6].y = es6dy;
            pointOffsets[6].z = 0;
            getActualPoint(points[6], pointOffsets[6], out var actualPoint7);
            myLog.DBP_Line($"actualPoint7 - 0:{actualPoint7}");

            // This is the slope of z over y between indexes 5 and 7. For example, ends at (y 100,
            // z 50) and (y 300, z 450) give 2.
            double rate = (actualPoint8.z - actualPoint6.z) / (actualPoint8.y - actualPoint6.y);
            myLog.DBP_Line($"rate:{rate}");

            // With an actual y of 200, the example gives 50 + 100 × 2 = 250.
            int actualZ7 = (int)(actualPoint6.z + (actualPoint7.y - actualPoint6.y) * rate);
            myLog.DBP_Line($"actualPoint7 - 1:{actualZ7}");

            // The interpolated z is stored as an offset from the nominal z, so a nominal z of 240
            // gives 10.
            pointOffsets[6].z = actualZ7 - points[6].z;
            myLog.DBP_Line($"pointOffsets[6].z:{pointOffsets[6].z}");

            // Index 8 repeats index 3's offset, and index 9 repeats index 2's.
            pointOffsets[8].x = e2dx;
            pointOffsets[8].y = e8ldy;
            pointOffsets[8].z = e8ldz;

            pointOffsets[9].x = e2dx;
            pointOffsets[9].y = e1dy;
            pointOffsets[9].z = e8ldz;

            getActualPoints(points, pointOffsets, out var repairPoints);
            return getActualPathByPoints(groupID, wpID, repairPoints, ref actualPaths);
        }
    }
}

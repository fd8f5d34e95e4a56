/*
 * Builds the weld path for a pentagon-shaped gusset plate from seven scan results, in the same way
 * as the hexagon plate but over eight path points. Each recognised point is turned into an offset
 * against a reference corner of the planned edges with GetScanPointOffset. The offsets are
 * combined with the base points by getActualPoints, and the result goes to getActualPathByPoints.
 * No scan pairs are compared, so only getPointEdges or the final path build can stop generation.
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
    /// 底板隔板腹板五边形焊缝获取路径
    /// 输入（x寻位坐标，y，z方向反馈坐标）
    /// </summary>
    public class BottomGussetPentagonPlatePath : WeldPath
    {
        //构造函数
        public BottomGussetPentagonPlatePath(int devID) : base(devID)
        {
            this.wpType = WPType.BOTTOM_GUSSET_PENTAGON_PLATE;
            this.edgeNum = 8;
            this.scanNum = 7;
        }

        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Path> actualPaths)
        {
            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + "生成路径:" + this.wpType.ToDescription());
            List<Edge> edgesPv;
            List<Point> basePoints, ptOffsets;
            int result = getPointEdges(groupID, wpID, scanResults, out edgesPv, out basePoints, out ptOffsets);
            if (result != ErrorCode.SUCCESS)
                return result;

            // Scans 1 to 7 are referenced to the start of edge 8, the start and end of edge 1, the
            // start of edge 4, the start of edge 3, the end of edge 6 and the end of edge 7. The
            // order of scanResults must follow this.
            Point recPtScan1 = GetScanPointOffset(scanResults[0].recPt, scanResults[0].scanPos, edgesPv[7].startPt);
            Point recPtScan2 = GetScanPointOffset(scanResults[1].recPt, scanResults[1].scanPos, edgesPv[0].startPt);
            Point recPtScan3 = GetScanPointOffset(scanResults[2].recPt, scanResults[2].scanPos, edgesPv[0].endPt);
            Point recPtScan4 = GetScanPointOffset(scanResults[3].recPt, scanResults[3].scanPos, edgesPv[3].startPt);
            Point recPtScan5 = GetScanPointOffset(scanResults[4].recPt, scanResults[4].scanPos, edgesPv[2].startPt);
            Point recPtScan6 = GetScanPointOffset(scanResults[5].recPt, scanResults[5].scanPos, edgesPv[5].endPt);
            Point recPtScan7 = GetScanPointOffset(scanResults[6].recPt, scanResults[6].scanPos, edgesPv[6].endPt);


            // Every point takes its x offset from scan 1, and y and z from the scan at that
            // corner. The (int) casts truncate toward zero, so 3.9 becomes 3.
            ptOffsets[0].x = (int)recPtScan1.x;
            ptOffsets[0].y = (int)recPtScan2.y;
            ptOffsets[0].z = (int)recPtScan2.z;
            // Points 0 and 1 take y and z from the two scans referenced to the start and end of
            // edge 1.
            ptOffsets[1].x = (int)recPtScan1.x;
            ptOffsets[1].y = (int)recPtScan3.y;
            ptOffsets[1].z = (int)recPtScan3.z;

            ptOffsets[2].x = (int)recPtScan1.x;
            ptOffsets[2].y = (int)recPtScan5.y;
            ptOffsets[2].z = (int)recPtScan5.z;
            // Points 3 and 4 share scan 4's offset, and points 5 and 6 share scan 6's, so each
            // pair moves together.
            ptOffsets[3].x = (int)recPtScan1.x;
            ptOffsets[3].y = (int)recPtScan4.y;
            ptOffsets[3].z = (int)recPtScan4.z;
            ptOffsets[4].x = (int)recPtScan1.x;
            ptOffsets[4].y = (int)recPtScan4.y;
            ptOffsets[4].z = (int)recPtScan4.z;

            ptOffsets[5].x = (int)recPtScan1.x;
            ptOffsets[5].y = (int)recPtScan6.y;
            ptOffsets[5].z = (int)recPtScan6.z;
            ptOffsets[6].x = (int)recPtScan1.x;
            ptOffsets[6].y = (int)recPtScan6.y;
            ptOffsets[6].z = (int)recPtScan6.z;

            ptOffsets[7].x = (int)recPtScan1.x;
            ptOffsets[7].y = (int)recPtScan7.y;
            ptOffsets[7].z = (int)recPtScan7.z;

            List<Point> actualPoints;
            //累加偏移量
            getActualPoints(basePoints, ptOffsets, out actualPoints);

            myLog.DBP_Line(DateTime.Now.ToString("yyyyMMdd HH:mm:ss fff") + " Finish path generation.");

            // The path is built from the absolute points above, and the code from
            // getActualPathByPoints is returned as is.
            return getActualPathByPoints(groupID, wpID, actualPoints, ref actualPaths);
        }
    }
}

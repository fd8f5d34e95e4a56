/*
 * Computes door sill corner offsets from two scans and applies them to five base points. Scan 0
 * gives the x shift and one z shift against edge 0's start. Scan 1 gives the y shift and a second
 * z shift against edge 3's start. Points 2–4 take the scan 1 z and points 0–1 take the scan 0 z.
 * getActualPoints and getActualPathByPoints then build the paths.
 */
using System.Collections.Generic;
using Galrovo.Platform;
using Galrovo.Algorithm;
using Path = Galrovo.Path.WeldPath.Path;

namespace Galrovo.Path
{
    /// <summary>
    /// 门槛上总成（4-0，4-1,5-0,5-1）
    /// </summary>
    public class DoorSillCornerPath : WeldPath
    {
        public DoorSillCornerPath(int devID) : base(devID)
        {
            this.wpType = WPType.DOOR_SILL_CORNER;
            this.edgeNum = 4;
            this.scanNum = 2;
        }

        //生成路径
        public override int Generate(int devID, int groupID, int wpID,
            List<ScanResult> scanResults,
            ref List<Path> actualPaths)
        {
            myLog.DBP_Line("生成路径:" + devID.ToString() + "-" + groupID.ToString() + "-" + wpID.ToString() + "," + this.wpType.ToDescription());
            List<Edge> edges;
            List<Point> basePoints, pointOffsets;
            // getPointEdges performs the scan-count and edge-count checks and creates
            // pointOffsets. A failure code is returned unchanged.
            int iRes = this.getPointEdges(groupID, wpID, scanResults, out edges, out basePoints, out pointOffsets);

            if (iRes != ErrorCode.SUCCESS) return iRes;
            //从3D相机识别出来的点作为参考点

            //定位点相对相机视野左上点X偏移
            int p3dx = (int)scanResults[0].recPt.x + scanResults[0].scanPos.x - (int)edges[0].startPt.x;
            //定位点相对相机视野左上点Z偏移
            int p3dz = (int)scanResults[0].recPt.z + scanResults[0].scanPos.z - (int)edges[0].startPt.z;
            List<Point3D> ps = this.ConvertScanResult2Point3D(scanResults);
            //定位点相对相机视野左上点Y偏移
            int p3dy = (int)scanResults[1].recPt.y + scanResults[1].scanPos.y - (int)edges[3].startPt.y;
            //定位点相对相机视野左上点Z偏移
            int p3dz2 = (int)scanResults[1].recPt.z + scanResults[1].scanPos.z - (int)edges[3].startPt.z;
            //调整工件点位

            //偏移后的点位
            pointOffsets[3].x = p3dx;
            // Worked x example: recPt.x 5.9 truncates to 5, then 5 + scanPos.x 1000 −
            // edges[0].startPt.x 990 = 15. All five points share this x and y.
            pointOffsets[3].y = p3dy;
            pointOffsets[3].z = p3dz2;
            //C==>B
            pointOffsets[2].x = p3dx;
            pointOffsets[2].y = p3dy;
            pointOffsets[2].z = p3dz2;
            //B==>A
            pointOffsets[1].x = p3dx;
            pointOffsets[1].y = p3dy;
            pointOffsets[1].z = p3dz;

            pointOffsets[0].x = p3dx;
            pointOffsets[0].y = p3dy;
            pointOffsets[0].z = p3dz;

            /* 第二道 偏移-Z */
            pointOffsets[4].x = p3dx;
            // pointOffsets[4] is written, so the workpiece needs at least five base points.
            pointOffsets[4].y = p3dy;
            pointOffsets[4].z = p3dz2;

            List<Point> newActualPoints;
            this.getActualPoints(basePoints, pointOffsets, out newActualPoints);
            return this.getActualPathByPoints(groupID, wpID, newActualPoints, ref actualPaths);
        }
    }
}

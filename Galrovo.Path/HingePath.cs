/*
 * Computes one offset for the hinge gusset plate from two scans and applies it to four points.
 * Scan 0 gives the x and z shift against edge 1's start, and scan 1 gives the y shift against edge
 * 0's start. getActualPath then turns the offsets into paths.
 */
using System.Collections.Generic;
using Galrovo.Platform;
using Galrovo.Algorithm;
using Path = Galrovo.Path.WeldPath.Path;

namespace Galrovo.Path
{
    //铰链加强板-后铰总成（2-0，2-1）
    public class HingePath : WeldPath
    {
        public HingePath(int devID) : base(devID)
        {
            this.wpType = WPType.HINGE_PLATE;
            this.edgeNum = 3;
            this.scanNum = 2;
        }

        //生成路径
        public override int Generate(int devID, int groupID, int wpID,
            List<ScanResult> scanResults,
            ref List<Path> actualPaths)
        {
            // Only a null point list is rejected here. The edge list is checked by count further
            // down.
            List<Edge> edges = this.getEdges(groupID, wpID);
            List<Point> basePoints = this.getPoints(groupID, wpID);
            if (basePoints == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }
            // Zeroed offsets are built before the count checks, one per base point with the same
            // id.
            List<Point> pointOffsets = new List<Point>(basePoints.Count);
            for (int i = 0; i < basePoints.Count; i++)
            {
                Point point = new Point();
                point.id = basePoints[i].id;
                pointOffsets.Add(point);
            }
            //判断扫描结果数与寻位是
            if (scanResults.Count < this.scanNum)
            {
                myLog.DBP_Line("scanResults.Count < " + this.scanNum.ToString() + "，errorcode:" + ErrorCode.SCAN_RESULT_NOT_ENOUGH);
                return ErrorCode.SCAN_RESULT_NOT_ENOUGH;
            }
            //判断直线数
            if (edges.Count < this.edgeNum)
            {
                myLog.DBP_Line("generate path failed: edge num:<" + this.edgeNum.ToString() + ",errorcode:" + ErrorCode.PATH_NO_ENOUGH_EDGE);
                return ErrorCode.PATH_NO_ENOUGH_EDGE;
            }

            //从3D相机识别出来的点作为参考点
            //定位点相对相机视野左上点X偏移
            int p3dx = (int)scanResults[0].recPt.x + scanResults[0].scanPos.x - (int)edges[1].startPt.x;
            //定位点相对相机视野左上点Z偏移
            int p3dz = (int)scanResults[0].recPt.z + scanResults[0].scanPos.z - (int)edges[1].startPt.z;

            //定位点相对相机视野左上点Y偏移   
            int p3dy = (int)scanResults[1].recPt.y + scanResults[1].scanPos.y - (int)edges[0].startPt.y;
            //定位点相对相机视野左上点Z偏移
            int p3dz2 = (int)scanResults[1].recPt.z + scanResults[1].scanPos.z - (int)edges[0].startPt.z;

            //调整工件点位

            pointOffsets[0].x = p3dx;
            // Worked y example: recPt.y 7.2 truncates to 7, then 7 + scanPos.y 300 −
            // edges[0].startPt.y 290 = 17. The same offset goes to every point.
            pointOffsets[0].y = p3dy;
            pointOffsets[0].z = p3dz;
            myLog.DBP_Line("pointOffsets:" + pointOffsets[0].ToString());

            pointOffsets[1].x = p3dx;
            pointOffsets[1].y = p3dy;
            pointOffsets[1].z = p3dz;
            myLog.DBP_Line("pointOffsets:" + pointOffsets[1].ToString());

            pointOffsets[2].x = p3dx;
            pointOffsets[2].y = p3dy;
            pointOffsets[2].z = p3dz;
            myLog.DBP_Line("pointOffsets:" + pointOffsets[2].ToString());

            // Index 3 is written, so at least four base points are needed even though edgeNum is
            // 3.
            pointOffsets[3].x = p3dx;
            pointOffsets[3].y = p3dy;
            pointOffsets[3].z = p3dz;
            myLog.DBP_Line("pointOffsets:" + pointOffsets[3].ToString());

            //重置路径
            return this.getActualPath(groupID, wpID, pointOffsets, ref actualPaths);
        }


    }
}

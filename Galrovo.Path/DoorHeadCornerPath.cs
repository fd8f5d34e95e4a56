/*
 * Computes one offset for the door head corner from two scans and applies it to points 0–2. Scan 0
 * gives the x and z shift against edge 0's start, and scan 1 gives the y shift against edge 1's
 * start. The offsets are then added to the stored base points by getActualPoints, and
 * getActualPathByPoints rebuilds the paths from the result.
 */
using System.Collections.Generic;
using Galrovo.Platform;
using Galrovo.Algorithm;
using Path = Galrovo.Path.WeldPath.Path;

namespace Galrovo.Path
{

    //门头柱总成（加强板）（3-0，3-1）
    class DoorHeadCornerPath : WeldPath
    {
        public DoorHeadCornerPath(int devID) : base(devID)
        {
            this.wpType = WPType.DOOR_HEAD_CORNER;
            this.edgeNum = 2;
            this.scanNum = 2;
        }

        //生成路径
        public override int Generate(int devID, int groupID, int wpID,
            List<ScanResult> scanResults,
            ref List<Path> actualPaths)
        {
            myLog.DBP_Line("生成路径:" + devID.ToString() + "-" + groupID.ToString() + "-" + wpID.ToString() + "," + this.wpType.ToDescription());
            //实际偏移
            List<Edge> edges = this.getEdges(groupID, wpID);
            //设定的工件点位
            List<Point> basePoints = this.getPoints(groupID, wpID);
            // A null point list is rejected before the count checks, because the offset list below
            // is sized from it.
            if (basePoints == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }
            //判断扫描结果数与寻位数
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
            // One zeroed offset is made per base point, with the same id. Only indices 0–2 are set
            // later, so at least three base points are needed, and any further points keep a zero
            // offset.
            List<Point> pointOffsets = new List<Point>(basePoints.Count);
            for (int i = 0; i < basePoints.Count; i++)
            {
                Point point = new Point();
                point.id = basePoints[i].id;
                pointOffsets.Add(point);
            }

            //从3D相机识别出来的点作为参考点

            /*  计算方式：  三维相机得出的位置坐标都是相对工件左上角坐标（机器的Y）侧面的（机器的X,Z轴）距离偏移一定距离
             *  例：       假设如果三维坐标X 为300 则表示在侧面图的原点到X轴向下300*/
            //定位点相对相机视野左上点X偏移
            int p3dx = (int)scanResults[0].recPt.x + scanResults[0].scanPos.x - (int)edges[0].startPt.x;
            //定位点相对相机视野左上点Z偏移
            int p3dz = (int)scanResults[0].recPt.z + scanResults[0].scanPos.z - (int)edges[0].startPt.z;
            List<Point3D> ps = this.ConvertScanResult2Point3D(scanResults);
            //定位点相对相机视野左上点Y偏移
            int p3dy = (int)scanResults[1].recPt.y + scanResults[1].scanPos.y - (int)edges[1].startPt.y;
            //定位点相对相机视野左上点Z偏移
            int p3dz2 = (int)scanResults[1].recPt.z + scanResults[1].scanPos.z - (int)edges[1].startPt.z;
            //调整工件第一个直线段结束点位
            pointOffsets[1].x = p3dx;
            // Worked y example: recPt.y 3.6 is truncated to 3, then 3 + scanPos.y 200 −
            // edges[1].startPt.y 180 = 23.
            pointOffsets[1].y = p3dy;
            pointOffsets[1].z = p3dz;
            myLog.DBP_Line("pointOffsets:" + pointOffsets[1].ToString());
            //调整工件第二个直线段起点
            pointOffsets[0].x = pointOffsets[1].x;
            // Point 0 copies point 1, so point 1 must be filled first. Point 2 is copied the same
            // way below.
            pointOffsets[0].y = pointOffsets[1].y;
            pointOffsets[0].z = pointOffsets[1].z;
            myLog.DBP_Line("pointOffsets:" + pointOffsets[0].ToString());
            //调整工件第二个直线段结束点
            pointOffsets[2].x = pointOffsets[1].x;
            pointOffsets[2].y = pointOffsets[1].y;
            pointOffsets[2].z = pointOffsets[1].z;
            myLog.DBP_Line("pointOffsets:" + pointOffsets[2].ToString());

            List<Point> newActualPoints;
            // The offsets are matched to base points by list position.
            this.getActualPoints(basePoints, pointOffsets, out newActualPoints);
            //重置路径
            return this.getActualPathByPoints(groupID, wpID, newActualPoints, ref actualPaths);
        }
    }
}

/*
 * Computes a single shift for the lock bracket from two scans and applies it to six points. Scan 0
 * gives y against edge 0's start and a raw z. Scan 1 gives x against the midpoint of the start x
 * values of edges 0 and 5. getActualPath then rebuilds the paths.
 */
using System.Collections.Generic;
using Galrovo.Platform;
using Galrovo.Algorithm;
using Path = Galrovo.Path.WeldPath.Path;

namespace Galrovo.Path
{
    //锁扣机械板（3-0，3-1）
    public class LockBracketPath : WeldPath
    {
        public LockBracketPath(int devID) : base(devID)
        {
            this.wpType = WPType.LOCK_BRACKET;
            this.edgeNum = 6;
            this.scanNum = 2;
        }

        //生成路径
        public override int Generate(int devID, int groupID, int wpID,
            List<ScanResult> scanResults,
            ref List<Path> actualPaths)
        {
            myLog.DBP_Line("生成路径:" + devID.ToString() + "-" + groupID.ToString() + "-" + wpID.ToString() + ":" + this.wpType.ToDescription());
            // Edges come before the null check because the dx formula reads edges[0] and edges[5],
            // which the edgeNum 6 check guarantees.
            List<Edge> edges = this.getEdges(groupID, wpID);
            List<Point> basePoints = this.getPoints(groupID, wpID);
            if (basePoints == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }
            // One zeroed offset is made per base point. The loop below writes indices 0–5, so at
            // least six base points are needed.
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
            //定位点相对相机视野左上点Y偏移
            int dy = (int)scanResults[0].recPt.y + scanResults[0].scanPos.y - (int)edges[0].startPt.y;
            // Worked y example: recPt.y 2.5 truncates to 2, then 2 + scanPos.y 400 −
            // edges[0].startPt.y 380 = 22.
            myLog.DBP_Line("y方向整体偏移: dy:" + dy.ToString());

            //定位点相对相机视野左上点X偏移
            int dx = (int)scanResults[1].recPt.x + scanResults[1].scanPos.x - (((int)edges[0].startPt.x + (int)edges[5].startPt.x) / 2);
            // The midpoint uses integer division: edge starts at x 100 and 301 give 200. With
            // recPt.x 4.8 and scanPos.x 210, dx = 4 + 210 − 200 = 14.
            myLog.DBP_Line("x方向整体偏移: dx:" + dx.ToString());

            //定位点相对相机视野左上点Z偏移
            int dz = (int)scanResults[0].recPt.z;
            // Unlike dx and dy, dz is taken straight from scan 0's recPt.z, with no scan position
            // or edge start subtracted.
            myLog.DBP_Line("z方向整体偏移: dz1:" + dz.ToString());

            //调整工件点位
            for (int i = 0; i < 6; i++)
            {
                // All six points get the same shift, so the bracket path moves as one rigid piece.
                pointOffsets[i].x = dx;
                pointOffsets[i].y = dy;
                pointOffsets[i].z = dz;
            }
            //重置路径
            return this.getActualPath(groupID, wpID, pointOffsets, ref actualPaths);
        }
    }
}

/*
 * Computes door sill gusset plate offsets from five hand-eye-converted scans. Absolute TCP
 * positions are used, so each recPt becomes an offset from the taught scan position and the
 * workpiece offset. Scan 0 gives x. Scans 1–2 and 3–4 are paired with edges 2 and 3 through
 * GetEdgeEndPoints. The results fill six offsets, which getActualPath applies.
 */
using System.Collections.Generic;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using Path = Galrovo.Path.WeldPath.Path;

namespace Galrovo.Path
{
    /// <summary>
    /// 门槛加强板（14-0，14-1）
    /// </summary>
    public class DoorSillGussetPlate : HandEyePath
    {

        public DoorSillGussetPlate(int devID) : base(devID)
        {
            this.wpType = WPType.DOOR_SILL_GUSSET_PLATE;
            this.edgeNum = 6;
            this.scanNum = 5;
        }

        //生成路径
        public override int Generate(int devID, int groupID, int wpID,
            List<ScanResult> scanResults,
            ref List<Path> actualPaths)
        {
            // Must run before getPointEdges and before any recPt read, because it overwrites recPt
            // in place.
            GetFinalResultByHandEye(groupID, wpID, ref scanResults, true);

            List<Edge> edges;
            List<Point> basePoints, pointOffsets;
            int iRes = this.getPointEdges(groupID, wpID, scanResults, out edges, out basePoints, out pointOffsets);
            if (iRes != ErrorCode.SUCCESS) return iRes;

            int p3dx = (int)scanResults[0].recPt.x;
            int p3dz = (int)scanResults[0].recPt.z;
            myLog.DBP_Line("扫描1: p3dx:" + p3dx.ToString() + ",p3dz:" + p3dz.ToString());

            int es3dy = (int)scanResults[1].recPt.y;
            int es3dz = (int)scanResults[1].recPt.z;
            myLog.DBP_Line("扫描2 es3dy:" + es3dy.ToString() + ",es3dz:" + es3dz.ToString());

            int ee3dy = (int)scanResults[2].recPt.y;
            int ee3dz = (int)scanResults[2].recPt.z;
            myLog.DBP_Line("扫描3 ee3dy:" + ee3dy.ToString() + ",ee3dz:" + ee3dz.ToString());

            Point es1, ee1;
            // Edge 2 is paired with scans 1 and 2 along X, and edge 3 with scans 3 and 4 along Z.
            // Each call yields a start and an end point.
            GetEdgeEndPoints(edges[2], AxisType.X, scanResults[1], scanResults[2], out es1, out ee1);

            Point es2, ee2;
            GetEdgeEndPoints(edges[3], AxisType.Z, scanResults[3], scanResults[4], out es2, out ee2);

            // Points 0–2 share x from scan 0 and y/z from es1. Points 3–5 take x/y from es2 or ee2
            // and z from ee1. All six indices are written, matching edgeNum 6.
            pointOffsets[0].x = p3dx;
            pointOffsets[0].y = (int)es1.y;
            pointOffsets[0].z = (int)es1.z;

            pointOffsets[1].x = p3dx;
            pointOffsets[1].y = (int)es1.y;
            pointOffsets[1].z = (int)es1.z;

            pointOffsets[2].x = p3dx;
            pointOffsets[2].y = (int)es1.y;
            pointOffsets[2].z = (int)es1.z;

            pointOffsets[3].x = (int)es2.x;
            pointOffsets[3].y = (int)es2.y;
            pointOffsets[3].z = (int)ee1.z;

            pointOffsets[4].x = (int)ee2.x;
            pointOffsets[4].y = (int)ee2.y;
            pointOffsets[4].z = (int)ee1.z;

            pointOffsets[5].x = (int)ee2.x;
            pointOffsets[5].y = (int)ee2.y;
            pointOffsets[5].z = (int)ee1.z;

            foreach (var item in pointOffsets)
                myLog.DBP_Line("p offset:" + item.ToString());

            return this.getActualPath(groupID, wpID, pointOffsets, ref actualPaths);
        }


    }
}

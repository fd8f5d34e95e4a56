/*
 * Builds break-line weld paths from stored base paths. One overload emits Node entries by adding
 * scan result i's recPt to base path i's start coordinate. The other rebuilds Path entries: EDGE
 * paths are recomputed from the scan results matched by getScanResultsByPath, and POINT paths keep
 * their base coordinates.
 */
using System.Collections.Generic;
using Galrovo.Algorithm;
using Galrovo.Platform;
using Node = Galrovo.Path.WeldPath.Node;
using Path = Galrovo.Path.WeldPath.Path;
using Coord = Galrovo.MotionMidware.Coord;

namespace Galrovo.Path
{
    public class BreakWeldPath : WeldPath
    {
        public BreakWeldPath(int devID) : base(devID)
        {
            this.wpType = WPType.BREAK_LINE;
            this.edgeNum = 1;
            this.scanNum = 1;
        }


        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResults, ref List<Node> actualPathsList)
        {
            // Edges are loaded here only for the count check against edgeNum.
            List<Edge> edges = this.getEdges(groupID, wpID);
            List<Path> basePaths = this.getBasePath(groupID, wpID);
            if (basePaths == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }
            // 判断扫描结果数与寻位数
            if (scanResults.Count < this.scanNum)
            {
                myLog.DBP_Line("scanResults.Count < " + this.scanNum.ToString() + "，errorcode:" + ErrorCode.SCAN_RESULT_NOT_ENOUGH);
                return ErrorCode.SCAN_RESULT_NOT_ENOUGH;
            }
            // 判断直线数
            if (edges.Count < this.edgeNum)
            {
                myLog.DBP_Line("generate path failed: edge num:<" + this.edgeNum.ToString() + ",errorcode:" + ErrorCode.PATH_NO_ENOUGH_EDGE);
                return ErrorCode.PATH_NO_ENOUGH_EDGE;
            }

            // Each base path i is paired with scanResults[i], so scanResults needs at least as
            // many entries as basePaths, not just scanNum.
            for (int i = 0; i < basePaths.Count; i++)
            {
                Node node = new Node();
                node.nodeId = basePaths[i].pathId;
                node.pathType = basePaths[i].pathType;
                switch (node.pathType)
                {
                    case PathType.EDGE:
                        // recPt is truncated before the addition: recPt.x 12.7 with startCoord.x
                        // 500 gives 512. EDGE and POINT compute the same coordinates, and any
                        // other path type keeps the Node's default coord.
                        node.coord.x = (int)scanResults[i].recPt.x + basePaths[i].startCoord.x;
                        node.coord.y = (int)scanResults[i].recPt.y + basePaths[i].startCoord.y;
                        node.coord.z = (int)scanResults[i].recPt.z + basePaths[i].startCoord.z;
                        break;
                    case PathType.POINT:
                        node.coord.x = (int)scanResults[i].recPt.x + basePaths[i].startCoord.x;
                        node.coord.y = (int)scanResults[i].recPt.y + basePaths[i].startCoord.y;
                        node.coord.z = (int)scanResults[i].recPt.z + basePaths[i].startCoord.z;
                        break;
                }
                // Appends without clearing, so results add to whatever the caller's list already
                // holds.
                actualPathsList.Add(node);
            }
            return ErrorCode.SUCCESS;
        }

        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResult, ref List<Path> actualPaths)
        {
            if (scanResult.Count == 0)
                return ErrorCode.SCAN_RESULT_NOT_ENOUGH;
            List<Path> basePaths = this.getBasePath(groupID, wpID);
            if (basePaths == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }
            // Cleared here, unlike the Node overload, so actualPaths ends holding exactly one
            // entry per base path.
            actualPaths.Clear();
            for (int i = 0; i < basePaths.Count; i++)
            {
                Path node = basePaths[i].copy();
                node.pathId = basePaths[i].pathId;
                node.pathType = basePaths[i].pathType;
                switch (node.pathType)
                {
                    case PathType.EDGE:
                        // The scan results are filtered by this path's type and refID before the
                        // path is recomputed from them.
                        List<ScanResult> scanResFilter = this.getScanResultsByPath(scanResult, basePaths[i].pathType, basePaths[i].refID);
                        // Replaces the copy made above with the recomputed path.
                        node = this.getActualPathByScanResult(basePaths[i], scanResFilter);
                        break;
                    case PathType.POINT:
                        // POINT paths keep their start and end coordinates from the base path.
                        node.startCoord.x = basePaths[i].startCoord.x;
                        node.startCoord.y = basePaths[i].startCoord.y;
                        node.startCoord.z = basePaths[i].startCoord.z;

                        node.endCoord.x = basePaths[i].endCoord.x;
                        node.endCoord.y = basePaths[i].endCoord.y;
                        node.endCoord.z = basePaths[i].endCoord.z;
                        break;
                }
                actualPaths.Add(node);
            }
            return ErrorCode.SUCCESS;
        }
    }
}

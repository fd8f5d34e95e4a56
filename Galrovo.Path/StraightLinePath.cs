/*
 * Generates actual weld paths for a one-edge straight-line workpiece by correcting the stored
 * basic paths with scan results. The two Generate overloads differ in output: one fills Node
 * objects and the other fills path copies. Both clear the caller's list only after the basic paths
 * load, and return PATH_NO_BASIC_PATH when they do not.
 */
using Galrovo.Algorithm;
using Galrovo.Platform;
using System.Collections.Generic;

namespace Galrovo.Path
{
    public class StraightLinePath:WeldPath
    {
        public StraightLinePath(int devID):base(devID)
        {
            wpType = WPType.STRAIGHT_LINE;
            edgeNum = 1;
        }

        /// <summary>
        /// Pairs basic path i with scan result i by position, so the scan list needs at least as
        /// many entries as there are basic paths. For EDGE and POINT alike, the coordinate is the
        /// recognised point cast to int plus the path's start coordinate: a recognised x of 12.7
        /// with a start x of 100 gives 112. Other path types keep the Node's default coordinate.
        /// </summary>
        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResultList, ref List<Node> actualPathsList)
        {
            List<Path> basicPaths = getBasePath(groupID, wpID);
            if (basicPaths == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }

            actualPathsList.Clear();
            for (int i=0;i<basicPaths.Count;i++)
            {
                Node actualNode = new Node();

                actualNode.nodeId = basicPaths[i].pathId;
                actualNode.pathType = basicPaths[i].pathType;

                switch (basicPaths[i].pathType)
                {
                    case PathType.EDGE:
                        actualNode.coord.x = (int)scanResultList[i].recPt.x + basicPaths[i].startCoord.x;
                        actualNode.coord.y = (int)scanResultList[i].recPt.y + basicPaths[i].startCoord.y;
                        actualNode.coord.z = (int)scanResultList[i].recPt.z + basicPaths[i].startCoord.z;
                        break;
                    case PathType.POINT:
                        actualNode.coord.x = (int)scanResultList[i].recPt.x + basicPaths[i].startCoord.x;
                        actualNode.coord.y = (int)scanResultList[i].recPt.y + basicPaths[i].startCoord.y;
                        actualNode.coord.z = (int)scanResultList[i].recPt.z + basicPaths[i].startCoord.z;
                        break;
                    default:
                        break;
                }

                actualPathsList.Add(actualNode);
            }

            return ErrorCode.SUCCESS;
        }

        public override int Generate(int devID, int groupID, int wpID, List<ScanResult> scanResult, ref List<Path> actualPaths)
        {
            // An empty scan list is rejected before anything is loaded.
            if (scanResult.Count == 0)
                return ErrorCode.SCAN_RESULT_NOT_ENOUGH;

            List<Path> basicPaths = getBasePath(groupID, wpID);
            if (basicPaths == null)
            {
                return ErrorCode.PATH_NO_BASIC_PATH;
            }

            actualPaths.Clear();
            for (int i = 0; i < basicPaths.Count; i++)
            {               
                Path actualPath = basicPaths[i].copy();
                actualPath.pathId = basicPaths[i].pathId;
                actualPath.pathType = basicPaths[i].pathType;
                switch (actualPath.pathType)
                {
                    case PathType.EDGE:
                        // EDGE paths take the scan results whose path type and refID match this
                        // path. They replace the copy with the path built from those results, so
                        // the copied values are not kept for edges.
                        List<ScanResult> currentScanResults = getScanResultsByPath(scanResult, basicPaths[i].pathType, basicPaths[i].refID);
                        actualPath = getActualPathByScanResult(basicPaths[i], currentScanResults);
                        
                        break;
                    case PathType.POINT:
                        // POINT paths index the scan list by position i, as the Node overload
                        // does.
                        actualPath.startCoord.x = (int)scanResult[i].recPt.x + basicPaths[i].startCoord.x;
                        actualPath.startCoord.y = (int)scanResult[i].recPt.y + basicPaths[i].startCoord.y;
                        actualPath.startCoord.z = (int)scanResult[i].recPt.z + basicPaths[i].startCoord.z;
                        break;
                    default:
                        break;
                }

                actualPaths.Add(actualPath);
            }
            return ErrorCode.SUCCESS;
        }
    }
}

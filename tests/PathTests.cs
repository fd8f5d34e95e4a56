/*
 * Checks the scan node and weld path builders against workpiece files written inside a TestDir.
 * Each test writes WorkpieceParam<devId>.json and, where it needs poses, WorkParam<devId>.json. It
 * then runs a generator and checks the coordinates returned or the error code given for missing
 * scans, poses, nodes, edges, points or path fields. The tests use device ids 20 to 29 with no id
 * shared between tests, so one test's files do not feed another.
 */
using System.Collections.Generic;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.ParaStorage;
using Galrovo.Path;
using Galrovo.Platform;
using Xunit;
using WPath = Galrovo.Path.WeldPath.Path;

namespace GalrovoTests
{
    public class PathTests
    {
        /// <summary>
        /// Two points 5000 apart along x, joined by one edge from point 1 to point 2. Point ids are
        /// 1-based, as the edge 1-3 test relies on.
        /// </summary>
        private static readonly int[][] myPoints = { new[] { 0, 0, 0 }, new[] { 5000, 0, 0 } };
        private static readonly int[][] myEdge = { new[] { 1, 2 } };

        private static void Rewrite(int devId, Dictionary<string, object> wp)
        {
            // The file holds one enabled group 0 with the single workpiece. refreshData follows
            // the write so that the later Generate calls see the new content.
            WorkpieceData.Write("WorkpieceParam" + devId + ".json", new[] { new Dictionary<string, object> { { "WpGroupID", 0 }, { "WpGroupEn", true }, { "WP", new[] { wp } } } });
            StorageFactory.getStorage(devId).refreshData();
        }

        private static void WritePoses(int devId, params object[] poses)
        {
            // The entry is for head 0 and lists the given poses. Writing the same entry without
            // WorkPose is how the no-pose case is made.
            WorkpieceData.Write("WorkParam" + devId + ".json", new[] { new Dictionary<string, object> { { "HeadNo", 0 }, { "DeviceType", 0 }, { "WorkPose", poses } } });
        }

        private static Dictionary<string, object> Pose(int id, int isPos, int scanDir, int a, int d)
        {
            // The three angles take a, a+1, a+2 and the offsets d, d+1, d+2, so swapped fields
            // show in the assertions. E.g. a 10 and d 1 give 10, 11, 12 and 1, 2, 3.
            return new Dictionary<string, object>
            {
                { "WorkPoseID", id }, { "IsPos", isPos }, { "ScanDir", scanDir }, { "ScanAgX", a }, { "ScanAgY", a + 1 }, { "ScanAgZ", a + 2 },
                { "TorchCamDisX", d }, { "TorchCamDisY", d + 1 }, { "TorchCamDisZ", d + 2 },
            };
        }

        // A stored workpiece with one edge path whose CPs are not zero.
        private static void StoreWithCp(int devId, WPType type, int speed)
        {
            Dictionary<string, object> wp = WorkpieceData.Store(devId, type, myPoints, myEdge, WorkpieceData.EdgePath(1, 1, speed));
            // The start CP (3, -2, 1) and end CP (4, 5, -6) differ in every component and sign, so
            // a swapped or dropped value is caught.
            wp["PathCP"] = new[] { new Dictionary<string, object> { { "PathId", 1 }, { "CpStartX", 3 }, { "CpStartY", -2 }, { "CpStartZ", 1 }, { "CpEndX", 4 }, { "CpEndY", 5 }, { "CpEndZ", -6 } } };
            Rewrite(devId, wp);
        }

        private static void AssertWeldKept(WPath path, int speed)
        {
            Assert.True(path.enable);
            Assert.Equal(speed, path.weldParam.weldSpeed);
            // 180 and 22 are not passed by the tests, so they must come from the stored path
            // rather than from the speed argument.
            Assert.Equal(180f, path.weldParam.weldAmp);
            Assert.Equal(22f, path.weldParam.weldVol);
            Assert.Equal(new[] { 3f, -2f, 1f, 4f, 5f, -6f }, new[] { path.startCP.x, path.startCP.y, path.startCP.z, path.endCP.x, path.endCP.y, path.endCP.z });
        }

        private static int Generate(int devId, WPType type, List<WPath> paths, params ScanResult[] scans)
        {
            // The two zeros stay the same in every test, and paths receives the generated paths.
            return PathFactory.getWeldPathByType(type, devId).Generate(devId, 0, 0, new List<ScanResult>(scans), ref paths);
        }

        [Fact]
        public void ScanNodeGenerateBuildsLapAndCornerNodesFromStoredParametersAndReportsMissingPoseOrNodes()
        {
            using (new TestDir())
            {
                // Pose 1 is positive with ScanDir 1 and pose 2 negative with ScanDir 0. The
                // assertions tie ScanDir 1 to AxisType.Y and 0 to AxisType.X.
                WritePoses(20, Pose(1, 1, 1, 10, 1), Pose(2, 0, 0, 0, 0));
                Dictionary<string, object> wp = WorkpieceData.Store(20, WPType.STRAIGHT_LINE, myPoints, myEdge, WorkpieceData.EdgePath(1, 1));
                // Node 2 is stored first, yet node 1 is expected first in the result.
                wp["ScanNode"] = new[]
                {
                    new Dictionary<string, object>
                    {
                        { "ScanNodeID", 2 }, { "ScanPosX", 100 }, { "ScanPosY", 200 }, { "ScanPosZ", 300 }, { "WorkPoseID", 2 },
                        { "GrooveType", 2 }, { "PathType", 1 }, { "RefID", 1 },
                    },
                    new Dictionary<string, object>
                    {
                        { "ScanNodeID", 1 }, { "ScanPosX", 2500 }, { "ScanPosY", 0 }, { "ScanPosZ", 0 }, { "WorkPoseID", 1 }, { "GrooveType", 1 },
                        { "HighDiff", 100 }, { "StepWidth", 5 }, { "UpToDown", 1 }, { "LapType", 2 }, { "RecogPos", 1 }, { "PathType", 1 }, { "RefID", 1 },
                    },
                };
                Rewrite(20, wp);
                ScanNode scanNode = new ScanNode(20);
                List<Node> nodes = new List<Node>();

                Assert.Equal(ErrorCode.SUCCESS, scanNode.Generate(0, 0, ref nodes));
                Assert.Equal(2, nodes.Count);
                Node lap = nodes[0];
                Assert.Equal(1, lap.id);
                Assert.Equal(2500, lap.coord.x);
                Assert.Equal(PathType.EDGE, lap.type);
                Assert.Equal(1, lap.refID);
                Assert.True(lap.enable);
                // LapType 2 is expected as HNBig, RecogPos 1 as HighPlainPoint and UpToDown 1 as
                // SearchDirection.UpToDown. HighDiff and StepWidth carry over unchanged.
                AlgLapCfg lapCfg = Assert.IsType<AlgLapCfg>(lap.algCfg);
                Assert.Equal(100, lapCfg.heightDif);
                Assert.Equal(5, lapCfg.stepWidth);
                Assert.Equal(SearchDirection.UpToDown, lapCfg.searchDir);
                Assert.Equal(AlgLapFuncType.HNBig, lapCfg.funcType);
                Assert.Equal(RecogPosition.HighPlainPoint, lapCfg.recogPosition);
                Assert.Equal(1, lap.scanPose.id);
                Assert.True(lap.scanPose.isPositive);
                Assert.Equal(AxisType.Y, lap.scanPose.scanDir);
                Assert.Equal(new[] { 10, 11, 12, 1, 2, 3 }, new[] { lap.scanPose.rx, lap.scanPose.ry, lap.scanPose.rz, lap.scanPose.dx, lap.scanPose.dy, lap.scanPose.dz });
                Node corner = nodes[1];
                Assert.Equal(2, corner.id);
                Assert.Equal(new[] { 100, 200, 300 }, new[] { corner.coord.x, corner.coord.y, corner.coord.z });
                Assert.IsType<AlgCornerCfg>(corner.algCfg);
                Assert.Equal(2, corner.scanPose.id);
                Assert.False(corner.scanPose.isPositive);
                Assert.Equal(AxisType.X, corner.scanPose.scanDir);

                // Only the pose file is rewritten, without WorkPose and with no refreshData, and
                // the same ScanNode object must now report SCAN_NO_POSE.
                WorkpieceData.Write("WorkParam20.json", new[] { new Dictionary<string, object> { { "HeadNo", 0 }, { "DeviceType", 0 } } });
                Assert.Equal(ErrorCode.SCAN_NO_POSE, scanNode.Generate(0, 0, ref nodes));

                WritePoses(20, Pose(1, 1, 1, 10, 1));
                // The pose is valid again, so the empty node list alone gives SCAN_NO_NODE.
                wp["ScanNode"] = new object[0];
                Rewrite(20, wp);
                Assert.Equal(ErrorCode.SCAN_NO_NODE, scanNode.Generate(0, 0, ref nodes));
            }
        }

        [Fact]
        public void StraightLinePathLiesOnTheScannedSeamAndKeepsItsWeldParameters()
        {
            using (new TestDir())
            {
                StoreWithCp(21, WPType.STRAIGHT_LINE, 120);
                List<WPath> paths = new List<WPath>();

                // With one scan, both ends keep the scanned 50 and 7 while x spans the stored
                // 0..5000.
                Assert.Equal(ErrorCode.SUCCESS, Generate(21, WPType.STRAIGHT_LINE, paths, WorkpieceData.Scan(1, 0, 50, 7, 2500, 0, 0)));
                WPath path = Assert.Single(paths);
                Assert.Equal(new[] { 0, 50, 7 }, new[] { path.startCoord.x, path.startCoord.y, path.startCoord.z });
                Assert.Equal(new[] { 5000, 50, 7 }, new[] { path.endCoord.x, path.endCoord.y, path.endCoord.z });
                AssertWeldKept(path, 120);

                // Two scans: y = 40 + (x - 1000) / 100, z = (x - 1000) / 50 → ends at y 30 / 80, z -20 / 80.
                Assert.Equal(ErrorCode.SUCCESS, Generate(21, WPType.STRAIGHT_LINE, paths, WorkpieceData.Scan(1, 0, 40, 0, 1000, 0, 0), WorkpieceData.Scan(2, 0, 30, 10, 3000, 30, 30)));
                path = Assert.Single(paths);
                Assert.Equal(0, path.startCoord.x);
                Assert.InRange(path.startCoord.y, 29, 30);
                Assert.InRange(path.startCoord.z, -20, -19);
                Assert.Equal(5000, path.endCoord.x);
                Assert.InRange(path.endCoord.y, 79, 80);
                Assert.InRange(path.endCoord.z, 79, 80);
                AssertWeldKept(path, 120);
            }
        }

        [Fact]
        public void BreakLinePathLiesOnTheScannedSeamAndKeepsItsWeldParameters()
        {
            using (new TestDir())
            {
                StoreWithCp(22, WPType.BREAK_LINE, 90);
                List<WPath> paths = new List<WPath>();

                // For one scan, the break line is expected to give the same level path as the
                // straight line.
                Assert.Equal(ErrorCode.SUCCESS, Generate(22, WPType.BREAK_LINE, paths, WorkpieceData.Scan(1, 0, -20, 5, 2500, 0, 0)));
                WPath path = Assert.Single(paths);
                Assert.Equal(new[] { 0, -20, 5 }, new[] { path.startCoord.x, path.startCoord.y, path.startCoord.z });
                Assert.Equal(new[] { 5000, -20, 5 }, new[] { path.endCoord.x, path.endCoord.y, path.endCoord.z });
                AssertWeldKept(path, 90);
            }
        }

        [Fact]
        public void TooFewScanResultsOrEdgesGiveTheirErrorCode()
        {
            using (new TestDir())
            {
                List<WPath> paths = new List<WPath>();
                List<WeldPath.Node> nodes = new List<WeldPath.Node>();
                WorkpieceData.Store(23, WPType.STRAIGHT_LINE, myPoints, myEdge, WorkpieceData.EdgePath(1, 1));
                // No scans at all give SCAN_RESULT_NOT_ENOUGH even though the stored workpiece is
                // complete.
                Assert.Equal(ErrorCode.SCAN_RESULT_NOT_ENOUGH, Generate(23, WPType.STRAIGHT_LINE, paths));

                WorkpieceData.Store(24, WPType.BREAK_LINE, myPoints, new int[0][]);
                WeldPath breakLine = PathFactory.getWeldPathByType(WPType.BREAK_LINE, 24);
                // With no edges stored, an empty scan list still fails on scans first. One scan
                // gets past that to PATH_NO_ENOUGH_EDGE, and getPointEdges reports in the same
                // order.
                Assert.Equal(ErrorCode.SCAN_RESULT_NOT_ENOUGH, Generate(24, WPType.BREAK_LINE, paths));
                Assert.Equal(ErrorCode.SCAN_RESULT_NOT_ENOUGH, breakLine.Generate(24, 0, 0, new List<ScanResult>(), ref nodes));
                Assert.Equal(ErrorCode.PATH_NO_ENOUGH_EDGE, breakLine.Generate(24, 0, 0, new List<ScanResult> { WorkpieceData.Scan(1, 0, 0, 0, 0, 0, 0) }, ref nodes));

                Assert.Equal(ErrorCode.SCAN_RESULT_NOT_ENOUGH, breakLine.getPointEdges(0, 0, new List<ScanResult>(), out _, out _, out _));
                Assert.Equal(ErrorCode.PATH_NO_ENOUGH_EDGE, breakLine.getPointEdges(0, 0, new List<ScanResult> { WorkpieceData.Scan(1, 0, 0, 0, 0, 0, 0) }, out _, out _, out _));
            }
        }

        [Fact]
        public void BasePathsPointsOrEdgesThatCannotBeLoadedGiveTheirErrorCode()
        {
            using (new TestDir())
            {
                List<WPath> paths = new List<WPath>();
                List<WeldPath.Node> nodes = new List<WeldPath.Node>();
                Dictionary<string, object> path = WorkpieceData.EdgePath(1, 1);
                // Without PathDir the stored path cannot be loaded, and HINGE_PLATE reports
                // PATH_NO_BASIC_PATH even with no scans.
                path.Remove("PathDir");
                WorkpieceData.Store(25, WPType.HINGE_PLATE, myPoints, myEdge, path);
                Assert.Equal(ErrorCode.PATH_NO_BASIC_PATH, PathFactory.getWeldPathByType(WPType.HINGE_PLATE, 25).Generate(25, 0, 0, new List<ScanResult>(), ref nodes));

                // The next line drops PtZ from point 2, and Rewrite stores that broken workpiece.
                Dictionary<string, object> wp = WorkpieceData.Store(26, WPType.TOP_GUSSET_PLATE_10_TRENCH, myPoints, myEdge, WorkpieceData.EdgePath(1, 1));
                ((List<Dictionary<string, object>>)wp["Pt"])[1].Remove("PtZ");
                Rewrite(26, wp);
                Assert.Equal(ErrorCode.PATH_NO_BASIC_PATH, Generate(26, WPType.TOP_GUSSET_PLATE_10_TRENCH, paths));

                // Edge 1-3 names a point that is not among the two stored, so no edge can be
                // built.
                WorkpieceData.Store(27, WPType.BREAK_LINE, myPoints, new[] { new[] { 1, 3 } });
                Assert.Equal(ErrorCode.PATH_NO_ENOUGH_EDGE, PathFactory.getWeldPathByType(WPType.BREAK_LINE, 27).getPointEdges(0, 0, new List<ScanResult> { WorkpieceData.Scan(1, 0, 0, 0, 0, 0, 0) }, out _, out _, out _));
            }
        }

        [Fact]
        public void PathTypesThatLoadTheirBasePathsOrPointsGiveAnErrorCodeWhenTheseCannotBeLoaded()
        {
            using (new TestDir())
            {
                List<WPath> paths = new List<WPath>();
                List<WeldPath.Node> nodes = new List<WeldPath.Node>();
                ScanResult scan = WorkpieceData.Scan(1, 0, 0, 0, 0, 0, 0);
                Dictionary<string, object> path = WorkpieceData.EdgePath(1, 1);
                path.Remove("PathDir");
                // One scan is passed so that these types get past the empty-scan check that fails
                // an empty list.
                foreach (WPType type in new[] { WPType.STRAIGHT_LINE, WPType.BREAK_LINE })
                {
                    WorkpieceData.Store(29, type, myPoints, myEdge, path);
                    Assert.Equal(ErrorCode.PATH_NO_BASIC_PATH, PathFactory.getWeldPathByType(type, 29).Generate(29, 0, 0, new List<ScanResult> { scan }, ref nodes));
                    Assert.Equal(ErrorCode.PATH_NO_BASIC_PATH, Generate(29, type, paths, scan));
                }

                // Four copies of one scan are passed to each type, and the missing PtZ of point 2
                // is expected to surface as PATH_NO_BASIC_PATH.
                foreach (WPType type in new[] { WPType.HINGE_PLATE, WPType.LOCK_BRACKET, WPType.DOOR_HEAD_CORNER, WPType.BOTTOM_GUSSET_PLATE, WPType.U_STEEL })
                {
                    Dictionary<string, object> wp = WorkpieceData.Store(29, type, myPoints, myEdge, WorkpieceData.EdgePath(1, 1));
                    ((List<Dictionary<string, object>>)wp["Pt"])[1].Remove("PtZ");
                    Rewrite(29, wp);
                    Assert.Equal(ErrorCode.PATH_NO_BASIC_PATH, Generate(29, type, paths, scan, scan, scan, scan));
                }
            }
        }

        [Fact]
        public void EdgeEndPointsExtendedAlongYOrZLieOnTheLineThroughTheMiddlePoints()
        {
            using (new TestDir())
            {
                WeldPath weldPath = PathFactory.getWeldPathByType(WPType.TOP_GUSSET_PLATE_10, 28);
                Edge edge = new Edge { startPt = new Point(1, 0, 0, 0), endPt = new Point(2, 0, 3000, 3000) };
                Point start, end;

                // Middle points at y 1000 / 2000 on x = y / 2, z = y / 2 - 500; the ends lie 200 beyond them.
                weldPath.GetEdgeEndPoints(edge, AxisType.Y, new Point(1, 500, 1000, 0), new Point(2, 1000, 2000, 500), out start, out end);
                // E.g. the start at y 800 gives x 400 and z -100, and the end at y 2200 gives x
                // 1100 and z 600. The edge's own y values, 0 and 3000, do not set the ends.
                Assert.Equal(new[] { 400f, 800f, -100f, 1100f, 2200f, 600f }, new[] { start.x, start.y, start.z, end.x, end.y, end.z });

                // Along Z, y and z swap roles: the ends lie at z 800 and 2200, and y follows z / 2
                // - 500.
                weldPath.GetEdgeEndPoints(edge, AxisType.Z, new Point(1, 500, 0, 1000), new Point(2, 1000, 500, 2000), out start, out end);
                Assert.Equal(new[] { 400f, -100f, 800f, 1100f, 600f, 2200f }, new[] { start.x, start.y, start.z, end.x, end.y, end.z });
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.ParaStorage;
using Galrovo.Path;
using Galrovo.Platform;
using MathNet.Numerics.LinearAlgebra.Double;
using Xunit;

namespace GalrovoTests
{
    /// <summary>
    /// Weld paths planned by workpiece type as Process does: PathFactory.getWeldPathByType(type, dev).Generate(dev, 0, 0, scans, ref paths).
    /// Points are numbered 1.. and edges 1.. in order; each path runs along the edge given (see WorkpieceData).
    /// </summary>
    public class PathTypeTestsA
    {
        /// <summary>
        /// One weld path per edge id given, numbered 1.. in argument order, so Plan lists the paths
        /// in that order too.
        /// </summary>
        private static Dictionary<string, object>[] Paths(params int[] edgeIds)
        {
            return edgeIds.Select((e, i) => WorkpieceData.EdgePath(i + 1, e)).ToArray();
        }

        // The planned paths as start x,y,z, end x,y,z, one path after the other.
        private static int[] Plan(int devId, WPType type, params ScanResult[] scans)
        {
            // Plan asserts SUCCESS itself, so tests that expect an error code call Generate
            // directly instead.
            List<WeldPath.Path> paths = new List<WeldPath.Path>();
            Assert.Equal(ErrorCode.SUCCESS, PathFactory.getWeldPathByType(type, devId).Generate(devId, 0, 0, scans.ToList(), ref paths));
            // Six ints per path, so a plan with n weld paths yields 6n values.
            return paths.SelectMany(p => new[] { p.startCoord.x, p.startCoord.y, p.startCoord.z, p.endCoord.x, p.endCoord.y, p.endCoord.z }).ToArray();
        }

        /// <summary>
        /// Every scan gets number 0; x, y, z is the sensor reading and scanX..scanZ the scan
        /// position.
        /// </summary>
        private static ScanResult Scan(float x, float y, float z, int scanX, int scanY, int scanZ)
        {
            return WorkpieceData.Scan(0, x, y, z, scanX, scanY, scanZ);
        }

        // Hand-eye matrix R = I, T = (1, 2, 3) mm, ResetPos* in WorkParam (read by GetFinalResultByHandEye).
        // With the tool unrotated at tcp = scan position + d and the laser seeing (1, 2), the robot target is
        // (tcp + 10 T + 10 * (0, 1, 2)) in 0.1 mm, so the scan's recPt becomes target - scan position = d + (10, 30, 50).
        private static void StoreHandEye(int devId)
        {
            Dictionary<string, object> basic = new Dictionary<string, object> { { "HeadNo", 0 }, { "DeviceType", 0 } };
            foreach (string key in new[] { "X", "Y", "Z", "RX", "RY", "RZ" })
            {
                basic["ResetPos" + key] = 0;
            }
            WorkpieceData.Write("WorkParam" + devId + ".json", new[] { basic });
            // Translation as a 3x1 column (1, 2, 3) with an identity rotation, so the hand-eye
            // step only adds this shift.
            DenseMatrix ts = DenseMatrix.OfArray(new double[,] { { 1 }, { 2 }, { 3 } });
            StorageFactory.getStorage(devId).SaveHandEyeMatrix(ts, DenseMatrix.CreateIdentity(3), 1, "");
        }

        private static ScanResult HandEyeScan(int scanX, int scanY, int scanZ, int dx, int dy, int dz)
        {
            // Every hand-eye scan reads (1, 2, 0); only the tcp offset d differs between scans.
            ScanResult result = Scan(1, 2, 0, scanX, scanY, scanZ);
            // Example: HandEyeScan(300, 300, 200, 0, -20, -10) gives recPt (0, -20, -10) + (10,
            // 30, 50) = (10, 10, 40).
            result.tcpAbsPos = new Coord { x = scanX + dx, y = scanY + dy, z = scanZ + dz };
            return result;
        }

        [Fact]
        public void HingePlateShiftsAllPointsByScan1XZAtEdge2StartAndScan2YAtEdge1Start()
        {
            using (new TestDir())
            {
                WorkpieceData.Store(30, WPType.HINGE_PLATE,
                    new[] { new[] { 100, 200, 300 }, new[] { 500, 250, 350 }, new[] { 500, 600, 350 }, new[] { 500, 600, 700 } },
                    new[] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 } }, Paths(1, 3));

                // offset (10, 30, 20): x, z of scan 1 against point 2, y of scan 2 against point 1
                int[] paths = Plan(30, WPType.HINGE_PLATE, Scan(10, 999, 20, 500, 0, 350), Scan(777, 30, 888, 0, 200, 0));

                // Paths on edges 1 (P1-P2) and 3 (P3-P4), each point plus (10, 30, 20): P1 (100,
                // 200, 300) becomes (110, 230, 320).
                Assert.Equal(new[] { 110, 230, 320, 510, 280, 370, 510, 630, 370, 510, 630, 720 }, paths);
            }
        }

        [Fact]
        public void LockBracketShiftsAllPointsByScan1YAndZAndScan2XAgainstTheMiddleOfPoints1And6()
        {
            using (new TestDir())
            {
                WorkpieceData.Store(31, WPType.LOCK_BRACKET,
                    new[] { new[] { 100, 100, 50 }, new[] { 400, 100, 50 }, new[] { 400, 200, 50 }, new[] { 300, 200, 50 }, new[] { 300, 300, 50 }, new[] { 200, 300, 50 } },
                    new[] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 1 } }, Paths(1, 5));

                // offset (-5, 7, 12): x of scan 2 against (100 + 200) / 2, y of scan 1 against point 1, z = scan 1's recPt.z
                int[] paths = Plan(31, WPType.LOCK_BRACKET, Scan(999, 7, 12, 0, 100, 50), Scan(-5, 888, 999, 150, 0, 0));

                // Every point moves by (-5, 7, 12); all points lie at z 50, so every planned z is
                // 62.
                Assert.Equal(new[] { 95, 107, 62, 395, 107, 62, 295, 307, 62, 195, 307, 62 }, paths);
            }
        }

        [Fact]
        public void DoorHeadCornerShiftsPoints1To3ByScan1XZAtEdge1StartAndScan2YAtEdge2Start()
        {
            using (new TestDir())
            {
                WorkpieceData.Store(32, WPType.DOOR_HEAD_CORNER,
                    new[] { new[] { 100, 200, 300 }, new[] { 150, 500, 320 }, new[] { 150, 500, 600 } },
                    new[] { new[] { 1, 2 }, new[] { 2, 3 } }, Paths(1, 2));

                // offset (8, 15, -6)
                int[] paths = Plan(32, WPType.DOOR_HEAD_CORNER, Scan(8, 999, -6, 100, 0, 300), Scan(777, 15, 888, 0, 500, 0));

                // P2 appears twice, as the end of path 1 and the start of path 2, both shifted to
                // (158, 515, 314).
                Assert.Equal(new[] { 108, 215, 294, 158, 515, 314, 158, 515, 314, 158, 515, 594 }, paths);
            }
        }

        [Fact]
        public void DoorSillCornerTakesXZFromScan1AtPoint1AndYZFromScan2AtPoint4ForPoints3To5()
        {
            using (new TestDir())
            {
                WorkpieceData.Store(33, WPType.DOOR_SILL_CORNER,
                    new[] { new[] { 100, 100, 200 }, new[] { 300, 100, 200 }, new[] { 300, 100, 400 }, new[] { 300, 250, 400 }, new[] { 300, 450, 400 } },
                    new[] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 } }, Paths(2, 4));

                // offset (6, -9, 4) for points 1-2, (6, -9, 11) for points 3-5
                int[] paths = Plan(33, WPType.DOOR_SILL_CORNER, Scan(6, 999, 4, 100, 0, 200), Scan(777, -9, 11, 0, 250, 400));

                // P2 (300, 100, 200) takes z offset 4 with points 1-2, while P3 at the same x and
                // y takes 11, hence 204 and 411.
                Assert.Equal(new[] { 306, 91, 204, 306, 91, 411, 306, 241, 411, 306, 441, 411 }, paths);
            }
        }

        [Fact]
        public void USteelLaysEdge3OnTheLineThroughScans1And3EndingAtScan4XWithPoint2AtScan2Height()
        {
            using (new TestDir())
            {
                WorkpieceData.Store(34, WPType.U_STEEL,
                    new[] { new[] { 100, 0, 500 }, new[] { 100, 100, 500 }, new[] { 100, 100, 300 }, new[] { 900, 100, 300 }, new[] { 900, 0, 300 } },
                    new[] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 } }, Paths(1, 3, 4));

                // scans 1 and 3 at (200, 110, 320) and (600, 310, 220): y = 60 / 460, z = 345 / 145 at x = 100 / 900;
                // scan 4 ends the seam at x 905; scan 2 sets the height 480 of points 1-2
                int[] paths = Plan(34, WPType.U_STEEL, Scan(999, 10, 20, 200, 100, 300), Scan(888, 777, 480, 0, 0, 0),
                    Scan(999, 20, 20, 600, 290, 200), Scan(5, 666, 555, 900, 0, 0));

                // Slopes from scans 1 and 3 are y 200 / 400 = 0.5 and z -100 / 400 = -0.25 per mm,
                // so y = 110 - 50 = 60 at x 100 and z = 220 - 75 = 145 at x 900. Points 1 and 5
                // keep their y distance of 100 from points 2 and 4, giving -40 and 360.
                Assert.Equal(new[] { 105, -40, 480, 105, 60, 480, 105, 60, 345, 905, 460, 145, 905, 460, 145, 905, 360, 145 }, paths);
            }
        }

        [Fact]
        public void BottomGussetPlateFitsEdge1OffsetsFromScans1And2AndTakesXFromTheLastScanWithFourOrFiveScans()
        {
            using (new TestDir())
            {
                WorkpieceData.Store(35, WPType.BOTTOM_GUSSET_PLATE,
                    new[] { new[] { 100, 100, 0 }, new[] { 900, 100, 0 }, new[] { 900, 300, 0 }, new[] { 500, 300, 20 }, new[] { 500, 500, 20 }, new[] { 300, 500, 0 } },
                    new[] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 1 } }, Paths(1, 5));
                // Order matters: edge 1 start, edge 1 end and edge 4 start come first, and the x
                // scan is always last.
                ScanResult edge1Start = Scan(999, 4, 6, 300, 100, 0);
                ScanResult edge1End = Scan(999, 54, -44, 700, 100, 0);
                ScanResult edge4Start = Scan(999, 3, -7, 500, 300, 20);
                ScanResult x = Scan(9, 888, 777, 300, 0, 0);

                // edge 1 offsets (y 4 / 54, z 6 / -44 at x 300 / 700) extended to y -21 / 79, z 31 / -69 at x 100 / 900;
                // points 3-6 by scan 3 (3, -7); x offset 9 for all
                int[] four = Plan(35, WPType.BOTTOM_GUSSET_PLATE, edge1Start, edge1End, edge4Start, x);
                // five scans: y of edge 1 as scanned, points 5-6 by the edge 4 end scan (5, -1)
                int[] five = Plan(35, WPType.BOTTOM_GUSSET_PLATE, edge1Start, edge1End, edge4Start, Scan(999, 5, -1, 500, 500, 20), x);

                // Edge 1 y slope is (54 - 4) / 400 = 0.125 per mm, so y = 4 - 25 = -21 at x 100
                // and 54 + 25 = 79 at x 900. The z slope is -0.125, giving 6 + 25 = 31 and -44 -
                // 25 = -69.
                Assert.Equal(new[] { 109, 79, 31, 909, 179, -69, 509, 503, 13, 309, 503, -7 }, four);
                // With five scans, points 1 and 2 take y 4 and 54 as scanned, while z is still
                // extended to 31 and -69.
                Assert.Equal(new[] { 109, 104, 31, 909, 154, -69, 509, 505, 19, 309, 505, -1 }, five);
            }
        }

        [Fact]
        public void BottomRailGussetPlateFitsEdge2AlongXAndEdge3AlongZFromHandEyeOrDistanceAngleResults()
        {
            using (new TestDir())
            {
                StoreHandEye(36);
                WorkpieceData.Store(36, WPType.BOTTOM_RAIL_GUSSET_PLATE,
                    new[] { new[] { 100, 100, 200 }, new[] { 100, 300, 200 }, new[] { 900, 300, 200 }, new[] { 900, 300, 600 } },
                    new[] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 } }, Paths(1, 2, 3));

                // offsets: scans 1-2 (y 10 / 60, z 40 / -10 at x 300 / 700) give y -15 at x 100, z 65 / -35 at x 100 / 900;
                // scans 4-5 (x 10 / 60, y 20 / -30 at z 300 / 500) give x -15 / 85, y 45 / -55 at z 200 / 600; scan 3 (7, -4)
                int[] paths = Plan(36, WPType.BOTTOM_RAIL_GUSSET_PLATE, HandEyeScan(300, 300, 200, 0, -20, -10), HandEyeScan(700, 300, 200, 0, 30, -60),
                    HandEyeScan(100, 100, 200, -3, -34, 0), HandEyeScan(900, 300, 300, 0, -10, 0), HandEyeScan(900, 300, 500, 50, -60, 0));

                Assert.Equal(new[] { 107, 96, 265, 107, 285, 265, 107, 285, 265, 885, 345, 165, 885, 345, 165, 985, 245, 565 }, paths);

                // by distance and angle the scans give those offsets themselves, each scan 1-2 turned (y, z) by its rx:
                // scan 2 was taken at rx 90, so its (10, 60) turns to (60, -10)
                List<ScanResult> scans = new List<ScanResult> { Scan(10, 10, 40, 300, 300, 200), Scan(10, 10, 60, 700, 300, 200),
                    Scan(7, -4, 50, 100, 100, 200), Scan(10, 20, 50, 900, 300, 300), Scan(60, -30, 50, 900, 300, 500) };
                // Without this rx, scan 2's offset would not match hand-eye scan 2's (10, 60,
                // -10), and the equality below would fail.
                scans[1].node.scanPose.rx = 90;
                List<WeldPath.Path> byDisAngle = new List<WeldPath.Path>();
                Assert.Equal(ErrorCode.SUCCESS, new BottomRailGussetPlatePath(36).GeneratePathByDisAngle(0, 0, scans, ref byDisAngle));
                // The distance-and-angle plan must equal the hand-eye plan exactly, path for path.
                Assert.Equal(paths, byDisAngle.SelectMany(p => new[] { p.startCoord.x, p.startCoord.y, p.startCoord.z, p.endCoord.x, p.endCoord.y, p.endCoord.z }));
            }
        }

        [Fact]
        public void DoorSillGussetPlateFitsEdge3AlongXAndEdge4AlongZFromHandEyeResults()
        {
            using (new TestDir())
            {
                StoreHandEye(37);
                WorkpieceData.Store(37, WPType.DOOR_SILL_GUSSET_PLATE,
                    new[] { new[] { 100, 0, 400 }, new[] { 100, 200, 400 }, new[] { 100, 200, 200 }, new[] { 900, 200, 200 }, new[] { 900, 200, 600 }, new[] { 900, 0, 600 } },
                    new[] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 1 } }, Paths(1, 3, 5));

                // offsets: scan 1 x 7 for points 1-3; scans 2-3 (y 10 / 60, z 40 / -10 at x 300 / 700) give y -15, z 65 / -35
                // at x 100 / 900; scans 4-5 (x 10 / 60, y 20 / -30 at z 300 / 500) give x -15 / 85, y 45 / -55 at z 200 / 600
                int[] paths = Plan(37, WPType.DOOR_SILL_GUSSET_PLATE, HandEyeScan(100, 0, 400, -3, 0, 0), HandEyeScan(300, 200, 200, 0, -20, -10),
                    HandEyeScan(700, 200, 200, 0, 30, -60), HandEyeScan(900, 200, 300, 0, -10, 0), HandEyeScan(900, 200, 500, 50, -60, 0));

                Assert.Equal(new[] { 107, -15, 465, 107, 185, 465, 107, 185, 265, 885, 245, 165, 985, 145, 565, 985, -55, 565 }, paths);

                // it reads five scans, so four are too few
                List<WeldPath.Path> fewer = new List<WeldPath.Path>();
                Assert.Equal(ErrorCode.SCAN_RESULT_NOT_ENOUGH, PathFactory.getWeldPathByType(WPType.DOOR_SILL_GUSSET_PLATE, 37).Generate(37, 0, 0,
                    new List<ScanResult> { HandEyeScan(100, 0, 400, -3, 0, 0), HandEyeScan(300, 200, 200, 0, -20, -10), HandEyeScan(700, 200, 200, 0, 30, -60), HandEyeScan(900, 200, 300, 0, -10, 0) }, ref fewer));
            }
        }
    }
}

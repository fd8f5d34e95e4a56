/*
 * Checks that three gusset plate path types turn stored points and laser scans into weld paths
 * with exact integer end points. Each test stores a workpiece with WorkpieceData.Store, builds its
 * scans, and runs Generate, which goes through PathFactory the way the process does and flattens
 * each path into six numbers. Chain supplies the edge list, and At builds a scan whose recognised
 * offset belongs to one stored point, so each expected coordinate can be traced to the scan that
 * moved it.
 */
using System.Collections.Generic;
using Galrovo.Algorithm;
using Galrovo.Path;
using Galrovo.Platform;
using Xunit;

namespace GalrovoTests
{
    public class PathTypeTestsC
    {
        // Edges 1..n join points k -> k+1 (the last one closes the ring when closed).
        private static int[][] Chain(int n, bool closed)
        {
            // A closed ring needs n edges and an open chain n - 1. Each element is a pair of
            // 1-based point ids. With n = 8 closed, the elements run {1,2} to {7,8} and the eighth
            // is {8,1}; with closed false there are seven and the last is {7,8}.
            int[][] edges = new int[closed ? n : n - 1][];
            for (int i = 0; i < edges.Length; i++)
            {
                // The wrap to point 1 can only fire for the last element of a closed ring, where i
                // + 2 = n + 1; in an open chain i + 2 never exceeds n.
                edges[i] = new[] { i + 1, i + 2 > n ? 1 : i + 2 };
            }
            return edges;
        }

        // A scan taken at a stored point: recognised (dx, dy, dz) there is the point's offset.
        private static ScanResult At(int id, int[] pt, float dx, float dy, float dz)
        {
            // pt must hold at least three values, which become the scan position; the recognised
            // offsets come before the position in the Scan call.
            return WorkpieceData.Scan(id, dx, dy, dz, pt[0], pt[1], pt[2]);
        }

        // Generates the workpiece as Process does; gives each path as {start x, y, z, end x, y, z}.
        private static List<int[]> Generate(WPType type, int devId, List<ScanResult> scans)
        {
            List<WeldPath.Path> paths = new List<WeldPath.Path>();
            // Asserting SUCCESS here makes a failed generation fail the test at once, instead of
            // surfacing later as a wrong path count.
            Assert.Equal(ErrorCode.SUCCESS, PathFactory.getWeldPathByType(type, devId).Generate(devId, 0, 0, scans, ref paths));
            // Coordinates come out as ints, so the expected arrays below are exact, with no
            // rounding tolerance.
            return paths.ConvertAll(p => new[] { p.startCoord.x, p.startCoord.y, p.startCoord.z, p.endCoord.x, p.endCoord.y, p.endCoord.z });
        }

        /// <summary>
        /// Every x grows by 3, the dx that only scan 1 carries. y and z take the dy and dz of the
        /// scan at that point or, when none is there, of the scan at a neighbouring point; scan 1's
        /// own dy and dz and every other dx go unused.
        /// </summary>
        [Fact]
        public void PentagonMovesEachPointByTheScanAtItOrItsNeighbourAndAllXByScanOne()
        {
            using (new TestDir())
            {
                // z grows by 10 per point, so each expected z shows which stored point it came
                // from.
                int[][] p =
                {
                    new[] { 0, 0, 10 }, new[] { 300, 0, 20 }, new[] { 300, 100, 30 }, new[] { 250, 200, 40 },
                    new[] { 150, 250, 50 }, new[] { 50, 200, 60 }, new[] { 0, 100, 70 }, new[] { 0, 50, 80 },
                };
                // Paths use edges 1, 3, 5 and 7, that is p[0]-p[1], p[2]-p[3], p[4]-p[5] and
                // p[6]-p[7].
                WorkpieceData.Store(50, WPType.BOTTOM_GUSSET_PENTAGON_PLATE, p, Chain(8, true),
                    WorkpieceData.EdgePath(1, 1), WorkpieceData.EdgePath(2, 3), WorkpieceData.EdgePath(3, 5), WorkpieceData.EdgePath(4, 7));
                // No scan sits at p[4] or p[5]; scans 2, 3, 4, 5, 6 and 7 sit at p[0], p[1], p[3],
                // p[2], p[6] and p[7].
                List<ScanResult> scans = new List<ScanResult>
                {
                    At(1, p[7], 3, 13, 13), At(2, p[0], 11, 5, -2), At(3, p[1], 11, 7, -4), At(4, p[3], 11, -6, 8),
                    At(5, p[2], 11, 9, -1), At(6, p[6], 11, -3, 6), At(7, p[7], 11, 4, -7),
                };

                List<int[]> paths = Generate(WPType.BOTTOM_GUSSET_PENTAGON_PLATE, 50, scans);

                Assert.Equal(4, paths.Count);
                Assert.Equal(new[] { 3, 5, 8, 303, 7, 16 }, paths[0]);
                Assert.Equal(new[] { 303, 109, 29, 253, 194, 48 }, paths[1]);
                // p[4] = (150, 250, 50) has no scan, so it takes scan 4 from neighbour p[3] (dy
                // -6, dz 8) plus x 3, giving (153, 244, 58); p[5] takes scan 6 from p[6], giving
                // (53, 197, 66).
                Assert.Equal(new[] { 153, 244, 58, 53, 197, 66 }, paths[2]);
                Assert.Equal(new[] { 3, 97, 76, 3, 54, 73 }, paths[3]);
            }
        }

        /// <summary>
        /// Same rule as the pentagon on nine points: five paths on edges 1, 3, 5, 7 and 9, the last
        /// closing the ring from p[8] back to p[0].
        /// </summary>
        [Fact]
        public void HexagonMovesEachPointByTheScanAtItOrItsNeighbourAndAllXByScanTwo()
        {
            using (new TestDir())
            {
                int[][] p =
                {
                    new[] { 0, 0, 10 }, new[] { 200, 0, 20 }, new[] { 300, 80, 30 }, new[] { 300, 160, 40 }, new[] { 200, 240, 50 },
                    new[] { 100, 240, 60 }, new[] { 0, 160, 70 }, new[] { 0, 120, 80 }, new[] { 0, 60, 90 },
                };
                WorkpieceData.Store(51, WPType.BOTTOM_GUSSET_HEXAGON_PLATE, p, Chain(9, true),
                    WorkpieceData.EdgePath(1, 1), WorkpieceData.EdgePath(2, 3), WorkpieceData.EdgePath(3, 5),
                    WorkpieceData.EdgePath(4, 7), WorkpieceData.EdgePath(5, 9));
                // p[1], p[5] and p[6] have no scan and borrow from a neighbour: scan 2 at p[0],
                // scan 4 at p[4] and scan 6 at p[7].
                List<ScanResult> scans = new List<ScanResult>
                {
                    At(1, p[8], 3, 13, 13), At(2, p[0], 11, 5, -2), At(3, p[2], 11, 7, -4), At(4, p[4], 11, -6, 8),
                    At(5, p[3], 11, 9, -1), At(6, p[7], 11, -3, 6), At(7, p[8], 11, 4, -7),
                };

                List<int[]> paths = Generate(WPType.BOTTOM_GUSSET_HEXAGON_PLATE, 51, scans);

                Assert.Equal(5, paths.Count);
                // p[1] = (200, 0, 20) borrows dy 5 and dz -2 from scan 2 at p[0] and gets x 3,
                // giving (203, 5, 18).
                Assert.Equal(new[] { 3, 5, 8, 203, 5, 18 }, paths[0]);
                Assert.Equal(new[] { 303, 87, 26, 303, 169, 39 }, paths[1]);
                Assert.Equal(new[] { 203, 234, 58, 103, 234, 68 }, paths[2]);
                Assert.Equal(new[] { 3, 157, 76, 3, 117, 86 }, paths[3]);
                // The closing path ends back at p[0], so its end equals the first path's start.
                Assert.Equal(new[] { 3, 64, 83, 3, 5, 8 }, paths[4]);
            }
        }

        /// <summary>
        /// Open chain of eight points with paths on edges 1, 3, 5 and 7; unlike the ring types, the
        /// expected values are not one shift per point.
        /// </summary>
        [Fact]
        public void LShapeTakesItsCornersFromTheScansAndTheRestFromTheStoredShape()
        {
            using (new TestDir())
            {
                int[][] p =
                {
                    new[] { 10, 20, 30 }, new[] { 100, 20, 40 }, new[] { 130, 20, 90 }, new[] { 170, 20, 150 },
                    new[] { 135, 300, 160 }, new[] { 110, 300, 50 }, new[] { 20, 300, 45 }, new[] { 10, 20, 210 },
                };
                WorkpieceData.Store(52, WPType.BOTTOM_GUSSET_LSHAPE_PLATE, p, Chain(8, false),
                    WorkpieceData.EdgePath(1, 1), WorkpieceData.EdgePath(2, 3), WorkpieceData.EdgePath(3, 5), WorkpieceData.EdgePath(4, 7));
                // Scans 1-4 give absolute recognised points; scans 5-6 give x relative to their scan position.
                List<ScanResult> scans = new List<ScanResult>
                {
                    WorkpieceData.Scan(1, 1, 23, 33, 51, 61, 71), WorkpieceData.Scan(2, 2, 7, 48, 52, 290, 72),
                    WorkpieceData.Scan(3, 22, 5, 200, 53, 63, 73), WorkpieceData.Scan(4, 12, 6, 205, 54, 64, 74),
                    WorkpieceData.Scan(5, -3, 9, 42, 105, 65, 75), WorkpieceData.Scan(6, 4, 8, 52, 108, 66, 76),
                };
                // The y offsets of scans 1 and 2 are set after Scan builds them, so Generate sees
                // 4 and 9 there, whatever Scan stored.
                scans[0].node.offSet.y = 4;
                scans[1].node.offSet.y = 9;

                List<int[]> paths = Generate(WPType.BOTTOM_GUSSET_LSHAPE_PLATE, 52, scans);

                Assert.Equal(4, paths.Count);
                // In the start (12, 23, 33), y and z are scan 1's recognised 23 and 33 taken as
                // absolute values; the end x 102 is scan 5's position x 105 plus its -3.
                Assert.Equal(new[] { 12, 23, 33, 102, 23, 42 }, paths[0]);
                // p[2] and p[3] keep their stored x and z plus 2, with y set to 23.
                Assert.Equal(new[] { 132, 23, 92, 172, 23, 152 }, paths[1]);
                // The end x 112 is scan 6's position x 108 plus its 4, and the end z 48 equals
                // scan 2's recognised z.
                Assert.Equal(new[] { 137, 301, 162, 112, 301, 48 }, paths[2]);
                // The start z 48 again equals scan 2's recognised z, and the end z 205 equals scan
                // 4's.
                Assert.Equal(new[] { 22, 301, 48, 12, 23, 205 }, paths[3]);
            }
        }
    }
}

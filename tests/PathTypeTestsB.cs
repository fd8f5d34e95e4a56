using System.Collections.Generic;
using System.Linq;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Path;
using Galrovo.Platform;
using Xunit;

namespace GalrovoTests
{
    /// <summary>
    /// Weld paths of the gusset-plate and corner-repair types, planned as Process does:
    /// PathFactory.getWeldPathByType(type, dev).Generate(dev, 0, 0, scanResults, ref paths).
    /// </summary>
    public class PathTypeTestsB
    {
        /// <summary>
        /// Shift is added both to the scans and to the expected points, so a correct plan moves
        /// every point by exactly (40, 30, 20).
        /// </summary>
        private static readonly int[] Shift = { 40, 30, 20 };
        /// <summary>
        /// Used where the rows already hold the scanned coordinates and the expected points are
        /// listed by hand.
        /// </summary>
        private static readonly int[] NoShift = { 0, 0, 0 };
        // Shift 200 higher: a disabled scan's zero height lies more than 200 below the others'.
        private static readonly int[] Raised = { 40, 30, 220 };

        /// <summary>
        /// One scan per row "a x y z": a scan across axis a (x or y) that finds the seam at (x, y, z) + d.
        /// The found coordinate is the sensor's 7 plus the scan position; z is the sensor's (scanZ 0) or the sensor's
        /// plus the scan height scanZ + 10 * row. An upper-case axis is a second point found from the previous row's scan position.
        /// </summary>
        private static List<ScanResult> Scans(int[] d, int scanZ, params string[] rows)
        {
            List<ScanResult> scans = new List<ScanResult>();
            foreach (string r in rows)
            {
                // Skips the axis letter and the space; each row needs exactly three integers after
                // them.
                int[] v = r.Substring(2).Split(' ').Select(int.Parse).ToArray();
                // i is the 0-based row index, taken before Add, so the scan number is i + 1.
                int x = v[0] + d[0], y = v[1] + d[1], z = v[2] + d[2], i = scans.Count;
                bool acrossX = char.ToLower(r[0]) == 'x';
                // An upper-case row reuses the previous scan's position, so a row list must not
                // start with one, since i - 1 would be -1.
                Coord at = char.IsUpper(r[0]) ? scans[i - 1].scanPos
                    : new Coord { x = acrossX ? x - 7 : x, y = acrossX ? y : y - 7, z = scanZ == 0 ? 0 : scanZ + 10 * i };
                // Example: row 2 "y 512 209 106" with scanZ 20 is taken at (512, 202, 40) and
                // reads (0, 7, 66). Upper-case row 3 "Y 512 209 311" reads (0, 7, 271) from that
                // same position.
                scans.Add(WorkpieceData.Scan(i + 1, acrossX ? x - at.x : 0, acrossX ? 0 : y - at.y, z - at.z, at.x, at.y, at.z));
            }
            return scans;
        }

        private static int[][] Shifted(int[][] points)
        {
            return points.Select(p => new[] { p[0] + Shift[0], p[1] + Shift[1], p[2] + Shift[2] }).ToArray();
        }

        /// <summary>
        /// Stores the workpiece with one weld path per edge in weldEdges, plans it and checks each path runs from
        /// expected[start point] to expected[end point] of its edge.
        /// </summary>
        private static void AssertPlanned(int devId, WPType type, int[][] points, int[][] edges, int[] weldEdges, List<ScanResult> scans, int[][] expected)
        {
            using (new TestDir())
            {
                WorkpieceData.Store(devId, type, points, edges, weldEdges.Select((e, i) => WorkpieceData.EdgePath(i + 1, e)).ToArray());
                List<WeldPath.Path> paths = new List<WeldPath.Path>();

                Assert.Equal(ErrorCode.SUCCESS, PathFactory.getWeldPathByType(type, devId).Generate(devId, 0, 0, scans, ref paths));

                // Exactly one path per welded edge, in weldEdges order.
                Assert.Equal(weldEdges.Length, paths.Count);
                for (int i = 0; i < weldEdges.Length; i++)
                {
                    // Edge and point ids are 1-based, hence the - 1.
                    int[] edge = edges[weldEdges[i] - 1];
                    Assert.Equal(expected[edge[0] - 1], new[] { paths[i].startCoord.x, paths[i].startCoord.y, paths[i].startCoord.z });
                    Assert.Equal(expected[edge[1] - 1], new[] { paths[i].endCoord.x, paths[i].endCoord.y, paths[i].endCoord.z });
                }

                // one scan fewer than the class reads is reported, not read past the end
                Assert.Equal(ErrorCode.SCAN_RESULT_NOT_ENOUGH, PathFactory.getWeldPathByType(type, devId).Generate(devId, 0, 0, scans.Take(scans.Count - 1).ToList(), ref paths));
            }
        }

        /// <summary>
        /// Stores the workpiece as AssertPlanned does and plans it with scan number off (1..) disabled, as Recognition
        /// hands such a scan on: recognised point 0 at its node's position.
        /// </summary>
        private static int PlanWithout(int devId, WPType type, int[][] points, int[][] edges, int[] weldEdges, List<ScanResult> scans, int off, out List<WeldPath.Path> paths)
        {
            using (new TestDir())
            {
                WorkpieceData.Store(devId, type, points, edges, weldEdges.Select((e, i) => WorkpieceData.EdgePath(i + 1, e)).ToArray());
                // This changes the caller's list, so each call below passes freshly built scans.
                scans[off - 1].node.enable = false;
                scans[off - 1].recPt = new Point(off, 0, 0, 0);
                paths = new List<WeldPath.Path>();
                return PathFactory.getWeldPathByType(type, devId).Generate(devId, 0, 0, scans, ref paths);
            }
        }

        [Fact]
        public void TopGussetPlate10FollowsTheScannedOutlineWithEdge5ScannedTwice()
        {
            // P1-P4 along -x at y 0 (P2-P3 steps down), up x 0 to P5, edge 5 P5-P12 rising in y, P6 above P12,
            // up x 800 to P7, P7-P10 along +x at y 900, P11 above P10, edge 12 back down x 1400 to P1.
            int[][] points =
            {
                new[] { 1400, 0, 60 }, new[] { 1000, 0, 60 }, new[] { 400, 0, 0 }, new[] { 0, 0, 0 }, new[] { 0, 300, 0 }, new[] { 800, 500, 40 },
                new[] { 800, 900, 40 }, new[] { 1000, 900, 40 }, new[] { 1200, 900, 40 }, new[] { 1400, 900, 40 }, new[] { 1400, 900, 60 }, new[] { 800, 500, 0 },
            };
            int[][] edges =
            {
                new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 12 }, new[] { 6, 7 },
                new[] { 7, 8 }, new[] { 8, 9 }, new[] { 9, 10 }, new[] { 10, 11 }, new[] { 12, 6 }, new[] { 11, 1 },
            };
            // The workpiece lies shifted by Shift; the scans see it there (edge 5 scanned 200 in from each end).
            string[] rows =
            {
                "x 800 700 40",   // edge 6: x, z of P6, P7
                "y 1100 900 40",  // y of P7-P11
                "y 1300 0 60",    // edge 1 (z of P2)
                "y 100 0 0",      // edge 3
                "y 200 350 0",    // edge 5, near P5
                "y 600 450 0",    // edge 5, near P12
                "x 0 250 0",      // edge 4
                "x 0 50 0",
                "x 1400 100 60",  // edge 12
                "x 1400 800 60",
            };

            // Welds edges 1, 3, 5, 6, 8 and 10; with Shift, every planned point is the stored one
            // plus (40, 30, 20).
            AssertPlanned(40, WPType.TOP_GUSSET_PLATE_10, points, edges, new[] { 1, 3, 5, 6, 8, 10 }, Scans(Shift, 0, rows), Shifted(points));

            // the second scan of edge 5, scan 7 of edge 4 or either scan of edge 12 disabled is skipped by its check
            foreach (int off in new[] { 6, 7, 9, 10 })
            {
                // With Raised, a disabled scan's height sits far below the others; SUCCESS shows
                // its check is skipped, not failed.
                Assert.Equal(ErrorCode.SUCCESS, PlanWithout(40, WPType.TOP_GUSSET_PLATE_10, points, edges, new[] { 1, 3, 5, 6, 8, 10 }, Scans(Raised, 0, rows), off, out _));
            }
        }

        [Fact]
        public void TopGussetPlate10TrenchFollowsTheScannedOutlineWithEdge5ScannedTwice()
        {
            // P1-P4 along -x at y 0 (P2-P3 steps down), up x 0 to P5, edge 5 rising in y to P6, up x 800 to P7,
            // P7-P10 along +x at y 900 (P8-P9 steps up), edge 10 back down x 1400 to P1.
            int[][] points =
            {
                new[] { 1400, 0, 60 }, new[] { 1000, 0, 60 }, new[] { 400, 0, 0 }, new[] { 0, 0, 0 }, new[] { 0, 300, 0 },
                new[] { 800, 500, 40 }, new[] { 800, 900, 40 }, new[] { 1000, 900, 40 }, new[] { 1200, 900, 60 }, new[] { 1400, 900, 60 },
            };
            int[][] edges =
            {
                new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 },
                new[] { 6, 7 }, new[] { 7, 8 }, new[] { 8, 9 }, new[] { 9, 10 }, new[] { 10, 1 },
            };
            string[] rows =
            {
                "y 0 0 0",        // scans 1, 2 are not read
                "y 0 0 0",
                "y 900 900 40",   // P7-P10, near P7
                "y 1300 900 60",  // P7-P10, near P10
                "y 1300 0 60",    // edge 1 (z of P1, P2)
                "y 100 0 0",      // edge 3 (z of P4)
                "y 200 350 10",   // edge 5, near P5
                "y 600 450 30",   // edge 5, near P6
                "x 800 600 40",   // edge 6
                "x 800 800 40",
                "x 0 200 0",      // edge 4
                "x 0 100 0",
                "x 1400 700 60",  // edge 10
                "x 1400 200 60",
            };

            // Ten points, weld edges 1, 3, 5, 7 and 9; of the fourteen scans, the first thirteen
            // must be reported as too few.
            AssertPlanned(41, WPType.TOP_GUSSET_PLATE_10_TRENCH, points, edges, new[] { 1, 3, 5, 7, 9 }, Scans(Shift, 0, rows), Shifted(points));

            // the second scan of edge 5, scan 11 of edge 4 or either scan of edge 10 disabled is skipped by its check
            foreach (int off in new[] { 8, 11, 13, 14 })
            {
                Assert.Equal(ErrorCode.SUCCESS, PlanWithout(41, WPType.TOP_GUSSET_PLATE_10_TRENCH, points, edges, new[] { 1, 3, 5, 7, 9 }, Scans(Raised, 0, rows), off, out _));
            }
        }

        [Fact]
        public void TopGussetPlate6FollowsTheScannedOutline()
        {
            // P1-P2 along x rising in y, up x 600 to P3, P3-P4 along x rising in y and z, P5 above P4, up x 1200 to P6,
            // back along y 900 to P7, P8 below P7, edge 8 down x 0 to P1.
            int[][] points =
            {
                new[] { 0, 0, 0 }, new[] { 600, 150, 0 }, new[] { 600, 400, 0 }, new[] { 1200, 550, 75 },
                new[] { 1200, 550, 200 }, new[] { 1200, 900, 200 }, new[] { 0, 900, 200 }, new[] { 0, 900, 0 },
            };
            int[][] edges =
            {
                new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 7 }, new[] { 7, 8 }, new[] { 8, 1 },
            };
            // Edges 1 and 3 are scanned 200 in from each end.
            List<ScanResult> scans = Scans(Shift, 0,
                "x 1200 800 200", // edge 5: x of P4-P6, z of P5, P6
                "y 1000 900 200", // edge 6: y, z of P6, P7
                "y 200 50 0",     // edge 1
                "y 400 100 0",
                "y 800 450 25",   // edge 3
                "y 1000 500 50",
                "x 600 350 0",    // edge 2
                "x 600 200 0",
                "x 0 100 0",      // edge 8
                "x 0 800 0");

            AssertPlanned(42, WPType.TOP_GUSSET_PLATE_6, points, edges, new[] { 1, 3, 5, 7 }, scans, Shifted(points));
        }

        [Fact]
        public void TopGussetPlate6SkipsTheChecksOfDisabledScansAndPlacesPoint7ByEdge6WithoutEdge8()
        {
            // As above, but P7, P8, P1 lie at x 1800, edge 6 (600 long) running on along +x from P6.
            int[][] points =
            {
                new[] { 1800, 0, 0 }, new[] { 600, 150, 0 }, new[] { 600, 400, 0 }, new[] { 1200, 550, 75 },
                new[] { 1200, 550, 200 }, new[] { 1200, 900, 200 }, new[] { 1800, 900, 200 }, new[] { 1800, 900, 0 },
            };
            int[][] edges =
            {
                new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 7 }, new[] { 7, 8 }, new[] { 8, 1 },
            };
            string[] rows =
            {
                "x 1200 800 200", "y 1500 900 200", "y 1600 25 0", "y 800 125 0", "y 800 450 25",
                "y 1000 500 50", "x 600 350 0", "x 600 200 0", "x 1800 100 0", "x 1800 800 0",
            };

            // scan 3 of edge 1, scan 7 of edge 2 or either scan of edge 8 disabled; without edge 8, P7 (edge 7's start) is P6 + 600 in x
            foreach (int off in new[] { 3, 7, 9, 10 })
            {
                List<WeldPath.Path> paths;
                Assert.Equal(ErrorCode.SUCCESS, PlanWithout(42, WPType.TOP_GUSSET_PLATE_6, points, edges, new[] { 1, 3, 5, 7 }, Scans(Raised, 0, rows), off, out paths));
                // Scans 9 and 10 are edge 8's; only with one of them off is P7 placed from edge 6.
                if (off > 8)
                {
                    // paths[3] is edge 7, which starts at P7. P6 (1200, 900, 200) plus Raised (40,
                    // 30, 220) is (1240, 930, 420), and 600 more in x gives 1840.
                    Assert.Equal(new[] { 1840, 930, 420 }, new[] { paths[3].startCoord.x, paths[3].startCoord.y, paths[3].startCoord.z });
                }
            }
        }

        [Fact]
        public void TopGussetPlate6TrenchFollowsTheScannedOutline()
        {
            // Edges 1, 3, 5 along x (1 rising in z, 3 in y, 5 back along -x rising in y), edges 2, 4, 6 along y.
            int[][] points =
            {
                new[] { 0, 0, 0 }, new[] { 600, 0, 75 }, new[] { 600, 300, 75 }, new[] { 1200, 450, 75 }, new[] { 1200, 800, 145 }, new[] { 0, 950, 145 },
            };
            int[][] edges = { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 1 } };
            // Edges along x are scanned 200 in from each end; z is the sensor's plus the scan position's.
            string[] rows =
            {
                "y 0 0 0",        // scans 1, 2 are not read
                "y 0 0 0",
                "y 1000 825 145", // edge 5, near P5
                "y 200 925 145",  // edge 5, near P6
                "y 200 0 25",     // edge 1
                "y 400 0 50",
                "y 800 350 75",   // edge 3
                "y 1000 400 75",
                "x 1200 500 85",  // edge 4
                "x 1200 700 125",
                "x 600 250 75",   // edge 2
                "x 600 50 75",
                "x 0 190 29",     // edge 6
                "x 0 760 116",
            };

            // With scanZ 20, scan heights are 20 + 10 * row, so row 4 "y 200 0 25" reads z 25 + 20
            // - 60 = -15.
            AssertPlanned(43, WPType.TOP_GUSSET_PLATE_6_TRENCH, points, edges, new[] { 1, 3, 5 }, Scans(Shift, 20, rows), Shifted(points));

            // an edge found 300 off is still caught with another edge's scan disabled: edge 2 with scan 10 (edge 4's), edge 4 with scan 8 (edge 3's)
            string[] edge2Off = (string[])rows.Clone(), edge4Off = (string[])rows.Clone();
            // Row index 11 is scan 12, edge 2's second scan, moved from x 600 to 900.
            edge2Off[11] = "x 900 50 75";
            // Row index 9 is scan 10, edge 4's second scan, moved from x 1200 to 1500.
            edge4Off[9] = "x 1500 700 125";
            // Disabling scan 10 must not skip edge 2's check, so the plan still fails with the
            // deviation error.
            Assert.Equal(ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION, PlanWithout(43, WPType.TOP_GUSSET_PLATE_6_TRENCH, points, edges, new[] { 1, 3, 5 }, Scans(Shift, 20, edge2Off), 10, out _));
            Assert.Equal(ErrorCode.PATH_EXCEED_MAX_POINTS_DEVIATION, PlanWithout(43, WPType.TOP_GUSSET_PLATE_6_TRENCH, points, edges, new[] { 1, 3, 5 }, Scans(Shift, 20, edge4Off), 8, out _));
        }

        [Fact]
        public void UpperCornerRepairMovesEachPointByTheScanOfItsFeature()
        {
            // A profile at x 500 (P1, P9, P10 at x 0); P7 lies on the line P6-P8 in y/z.
            int[][] points =
            {
                new[] { 0, 0, 0 }, new[] { 500, 0, 0 }, new[] { 500, 0, 100 }, new[] { 500, 200, 100 }, new[] { 500, 200, 300 },
                new[] { 500, 400, 300 }, new[] { 500, 500, 350 }, new[] { 500, 600, 400 }, new[] { 0, 200, 100 }, new[] { 0, 0, 100 },
            };
            int[][] edges =
            {
                new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 7 }, new[] { 7, 8 }, new[] { 9, 10 }, new[] { 10, 1 },
            };
            // Offsets found: x +12 (all), P2 z +5, edge 1 y +7, edge 8 start y +9 z +6, P5 z +11, P6 y +4 z +8, P8 y +24 z +18.
            List<ScanResult> scans = Scans(NoShift, 20,
                "x 512 7 5",      // P2: x, z
                "y 250 7 5",      // edge 1: y
                "y 512 209 106",  // P4 (low)
                "Y 512 209 311",  // P5 (high), second point of the same scan
                "y 512 404 308",  // P6
                "y 512 624 418"); // P8
            // P7 (500, 500, 350) takes P6's offset (+4, +8) to become (512, 504, 358), not the
            // midpoint of the scanned P6 and P8. P9 takes P4's offset (+9, +6), and P10 takes edge
            // 1's y +7 and P4's z +6, both at x 12.
            int[][] expected =
            {
                new[] { 12, 7, 5 }, new[] { 512, 7, 5 }, new[] { 512, 7, 106 }, new[] { 512, 209, 106 }, new[] { 512, 209, 311 },
                new[] { 512, 404, 308 }, new[] { 512, 504, 358 }, new[] { 512, 624, 418 }, new[] { 12, 209, 106 }, new[] { 12, 7, 106 },
            };

            AssertPlanned(44, WPType.UPPER_CORNER_REPAIR, points, edges, new[] { 1, 3, 5, 7, 8 }, scans, expected);
        }

        [Fact]
        public void DoorCornerRepairMovesEachPointByTheScanOfItsFeature()
        {
            // A profile at x 500 (P1, P11, P12 at x 0, copies of P6 and P3); P9 lies on the line P8-P10 in y/z.
            int[][] points =
            {
                new[] { 0, 0, 0 }, new[] { 500, 0, 0 }, new[] { 500, 0, 100 }, new[] { 500, 200, 100 }, new[] { 500, 200, 300 }, new[] { 500, 400, 300 },
                new[] { 500, 400, 450 }, new[] { 500, 500, 450 }, new[] { 500, 600, 500 }, new[] { 500, 700, 550 }, new[] { 0, 400, 300 }, new[] { 0, 0, 100 },
            };
            int[][] edges =
            {
                new[] { 1, 2 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 4, 5 }, new[] { 5, 6 }, new[] { 6, 7 },
                new[] { 7, 8 }, new[] { 8, 9 }, new[] { 9, 10 }, new[] { 6, 11 }, new[] { 3, 12 },
            };
            // Six scans (edge 1 takes edge 4's y). Offsets: x +12, P2 z +5, P4 y +7 z +6, P6 y +9 z +11, P7 z +8, P8 y +4 z +16, P10 y +24 z +26.
            List<ScanResult> scans = Scans(NoShift, 20,
                "x 512 7 5",      // P2: x, z
                "y 512 207 106",  // P4
                "y 512 409 311",  // P6
                "y 512 409 458",  // P7: z
                "y 512 504 466",  // P8
                "y 512 724 576"); // P10
            // P9 (500, 600, 500) takes P8's offset (+4, +16) to become (512, 604, 516). P11 and
            // P12 repeat the planned P6 and P3 at x 12.
            int[][] expected =
            {
                new[] { 12, 7, 5 }, new[] { 512, 7, 5 }, new[] { 512, 7, 106 }, new[] { 512, 207, 106 }, new[] { 512, 207, 311 }, new[] { 512, 409, 311 },
                new[] { 512, 409, 458 }, new[] { 512, 504, 466 }, new[] { 512, 604, 516 }, new[] { 512, 724, 576 }, new[] { 12, 409, 311 }, new[] { 12, 7, 106 },
            };

            AssertPlanned(45, WPType.DOOR_CORNER_REPAIR, points, edges, new[] { 1, 3, 5, 7, 9, 10, 11 }, scans, expected);
        }
    }
}

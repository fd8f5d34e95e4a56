/*
 * Drives the seam recognition and calibration routines with made-up data whose answers can be
 * worked out by hand. Helpers build a resampled lap profile of 160 heights, a corner frame sampled
 * every 0.1 mm, or hand-eye rows made from a known rotation and translation. Each test feeds these
 * to a routine and checks the point found, the recovered matrices, or that a profile without a
 * seam is rejected. Every helper call creates its own configuration, result and Log, so the tests
 * share no state.
 */
using System;
using System.Collections.Generic;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using MathNet.Numerics.LinearAlgebra.Double;
using Xunit;

namespace GalrovoTests
{
    public class AlgorithmTests
    {
        // Resampled lap frame as Recognition.ResampleEx gives it: cH 100, R 60, StepWidth 5,
        // 80 points each side of x = 0 (startPosX -400), v = (y - cH + R) * 10.
        private static bool FindLap(float leftY, float rightY, AlgLapFuncType func, SearchDirection dir, RecogPosition pos, out Point recPt)
        {
            // Points 0..79 take the left height and 80..159 the right, so the step falls at the
            // middle of the data.
            return FindLap(i => i < 80 ? leftY : rightY, func, dir, pos, out recPt);
        }

        // The same with the height y(i) of resampled point i (0..159, 0.5 mm apart).
        private static bool FindLap(Func<int, float> y, AlgLapFuncType func, SearchDirection dir, RecogPosition pos, out Point recPt)
        {
            AlgLapData data = new AlgLapData();
            data.dataResampleNum = 160;
            for (int i = 0; i < 160; i++)
            {
                // E.g. 95 mm encodes as (95 - 100 + 60) * 10 = 550 and 105 mm as 650. A height
                // under 40 mm would go negative before the ushort cast.
                data.dataResample[i] = (ushort)((y(i) - 100 + 60) * 10);
            }
            AlgLapCfg cfg = new AlgLapCfg { heightDif = 100, stepWidth = 5, searchDir = dir, funcType = func, recogPosition = pos };
            AlgLap alg = new AlgLap();
            // These are the same R 60 and cH 100 used to encode the heights above, so the two must
            // change together.
            alg.CfgDataRange(60, 100);
            ScanResult result = new ScanResult();
            Log log = new Log(7);
            bool found = alg.Find(data, cfg, ref result, pos, ref log);
            recPt = result.recPt;
            return found;
        }

        // Laser frame x0..x1 at 0.1 mm, prepared as Recognition does for a corner: every 2nd row, y negated if revertHeight.
        private static bool FindCorner(double x0, double x1, Func<double, double> y, bool revertHeight, out Point recPt)
        {
            // The count includes both ends: -30 to 30 at 0.1 mm gives 601 rows.
            int n = (int)Math.Round((x1 - x0) * 10) + 1;
            float[,] frame = new float[n, 3];
            for (int i = 0; i < n; i++)
            {
                frame[i, 0] = (float)(x0 + i * 0.1);
                frame[i, 1] = (float)y(x0 + i * 0.1);
            }
            ConvertData data;
            AlgCommon.ResampleData(frame, 2, revertHeight, out data.data);
            // Keeping every 2nd row halves the count with integer division, e.g. 601 / 2 = 300.
            data.dataNum = n / 2;
            ScanResult result = new ScanResult();
            Log log = new Log(7);
            bool found = new AlgCorner().Find(data, new AlgCornerCfg(), ref result, RecogPosition.LowPlainPoint, ref log);
            recPt = result.recPt;
            return found;
        }

        // Rows as the hand-eye math reads them: robot x,y,z, Euler rx,ry,rz (deg), 0, line-laser 0,x,y, then the
        // robot point the laser sees: robot pose * (R * laser + T).
        private static double[][] HandEyeRows(DenseMatrix r, DenseVector t)
        {
            // The four poses differ in position and in all three angles, giving the solver
            // independent equations. The laser point's first coordinate is 0 in each row.
            double[][] poses =
            {
                new double[] { 400, 50, 300, 0, 0, 0, 0, 0, 3, 1 },
                new double[] { 420, 40, 310, 15, 0, 5, 0, 0, -4, 2 },
                new double[] { 380, 70, 290, 0, 20, -10, 0, 0, 1, -5 },
                new double[] { 410, 30, 320, -10, 10, 25, 0, 0, 6, 3 },
            };
            double[][] rows = new double[poses.Length][];
            for (int k = 0; k < poses.Length; k++)
            {
                double[] p = poses[k];
                // This is the ground truth the solver has to invert. The laser point is rotated by
                // r and shifted by t, then turned by the pose's Euler angles and moved by the
                // robot position.
                DenseVector target = AlgCalib.GetMatrixByEuler(p[3], p[4], p[5]) * (r * new DenseVector(new[] { p[7], p[8], p[9] }) + t)
                    + new DenseVector(new[] { p[0], p[1], p[2] });
                // Column 6 is written as 0, and columns 10..12 take the computed point, giving 13
                // values per row.
                rows[k] = new[] { p[0], p[1], p[2], p[3], p[4], p[5], 0, p[7], p[8], p[9], target[0], target[1], target[2] };
            }
            return rows;
        }

        [Fact]
        public void LapFindGivesTheStepPositionAndHeightAndMissesAFlatProfile()
        {
            Point pt;
            // The step lies at resampled point 80, and 80 * StepWidth 5 = 400. z 550 is the
            // encoded 95 mm side.
            Assert.True(FindLap(95, 105, AlgLapFuncType.HNBig, SearchDirection.UpToDown, RecogPosition.HighPlainPoint, out pt));
            Assert.Equal(400, pt.y);
            Assert.Equal(550, pt.z);

            // Equal heights on both sides leave no step, so nothing may be found.
            Assert.False(FindLap(105, 105, AlgLapFuncType.HNBig, SearchDirection.UpToDown, RecogPosition.HighPlainPoint, out pt));
        }

        [Fact]
        public void LapCmnGivesTheStepPositionFromTheDataStartOnlyInItsSearchDirection()
        {
            Point pt;
            Assert.True(FindLap(95, 105, AlgLapFuncType.CMN, SearchDirection.UpToDown, RecogPosition.LowPlainPoint, out pt));
            // The range allows five resampled points either side of 400.
            Assert.InRange(pt.y, 375, 425);
            // 650 is the encoded 105 mm side: (105 - 100 + 60) * 10.
            Assert.Equal(650, pt.z);
            Assert.True(FindLap(95, 105, AlgLapFuncType.CMN, SearchDirection.TwoWay, RecogPosition.HighPlainPoint, out pt));
            Assert.InRange(pt.y, 375, 425);

            // The same profile found scanning UpToDown and TwoWay must be missed in the DownToUp
            // direction.
            Assert.False(FindLap(95, 105, AlgLapFuncType.CMN, SearchDirection.DownToUp, RecogPosition.LowPlainPoint, out pt));
        }

        [Fact]
        public void LapFinalHLSmallTakesAStepUnderFiveMillimetresAndMissesABumpAndABiggerStep()
        {
            Point pt;
            // 105 to 101 is a 4 mm step, and 610 encodes 101 mm: (101 - 100 + 60) * 10.
            Assert.True(FindLap(105, 101, AlgLapFuncType.FinalHLSmall, SearchDirection.UpToDown, RecogPosition.LowPlainPoint, out pt));
            Assert.Equal(610, pt.z);

            // A 2 mm strip, 2 mm wide, on a flat plate; then a 9 mm step.
            Assert.False(FindLap(i => i >= 82 && i < 86 ? 103 : 101, AlgLapFuncType.FinalHLSmall, SearchDirection.UpToDown, RecogPosition.LowPlainPoint, out pt));
            Assert.False(FindLap(110, 101, AlgLapFuncType.FinalHLSmall, SearchDirection.UpToDown, RecogPosition.LowPlainPoint, out pt));
        }

        [Fact]
        public void LapFinalHLSmallScanningDownToUpTakesTheSmallerOfTwoSteps()
        {
            Point pt;
            // A 1 mm step sits at point 40 and a 4 mm step at point 100. The expected y 200 = 40 *
            // 5 marks the smaller step.
            Assert.True(FindLap(i => i < 40 ? 101 : i < 100 ? 102 : 106, AlgLapFuncType.FinalHLSmall, SearchDirection.DownToUp, RecogPosition.LowPlainPoint, out pt));
            Assert.Equal(200, pt.y);
        }

        [Fact]
        public void ResampleExTakesEachHeightFromTheTwoFramePointsAroundIt()
        {
            // Frame points 0.3 mm apart, 105 mm high up to x = 10.65 and 95 after. Resampled every 0.5 mm from the point at
            // x = -0.3, points 100 and 101 lie at x = 10.2 (high side) and 10.7 (between the frame points 10.5 and 10.8).
            float[,] frame = new float[267, 3];
            for (int i = 0; i < 267; i++)
            {
                // x runs from -39.9 to 39.9. The edge at 10.65 falls midway between rows 168
                // (10.5) and 169 (10.8), so no row sits on it.
                frame[i, 0] = (float)((i - 133) * 0.3);
                frame[i, 1] = frame[i, 0] < 10.65f ? 105 : 95;
            }
            ushort[] data = new ushort[1280];
            ushort num = 0;
            short startPosX = 0;

            Assert.True(AlgCommon.ResampleEx(frame, ref data, ref num, 5, ref startPosX, 60, 100, false, new Log(7)));
            // The two expected values differ by 100, ten per millimetre of the 10 mm step, so
            // point 101 is expected at the low side's value.
            Assert.Equal(1250, data[100]);
            Assert.Equal(1150, data[101]);
        }

        [Fact]
        public void LinearSmooth5KeepsAStraightLineUpToBothEnds()
        {
            // A straight line is its own linear fit, so smoothing must leave it unchanged,
            // including the end points where a centred window of five does not fit.
            ushort[] heights = { 10, 20, 30, 40, 50, 60, 70 };
            ushort count = 7;
            AlgCommon.LinearSmooth5(ref heights, ref count);
            Assert.Equal(new ushort[] { 10, 20, 30, 40, 50, 60, 70 }, heights);

            List<Point3D> points = new List<Point3D>();
            for (int i = 0; i < 7; i++)
            {
                points.Add(new Point3D { y = 10 * i });
            }
            List<Point3D> smooth;
            // Indices 0 and 6 cover the whole list. Rounding to 9 places lets double arithmetic
            // differ by tiny amounts.
            AlgCommon.LinearSmooth5(points, AxisType.Y, 0, 6, out smooth);
            Assert.Equal(new double[] { 0, 10, 20, 30, 40, 50, 60 }, smooth.ConvertAll(p => Math.Round(p.y, 9)));
        }

        [Fact]
        public void ConverToRealPointGivesTheScanPositionInMillimetresAlongEitherAxis()
        {
            // The 400 sits in the second argument for the X scan and the third for the Y scan.
            // Both must come out as x = 40, the 0.1 mm value read in millimetres.
            Point alongX = new Point(0, 400, 0, 2650);
            Point alongY = new Point(0, 0, 400, 2650);

            AlgCommon.ConvertToRealPoint(new ScanPose { scanDir = AxisType.X, isPositive = true }, ref alongX);
            AlgCommon.ConvertToRealPoint(new ScanPose { scanDir = AxisType.Y, isPositive = true }, ref alongY);

            Assert.Equal(40, alongX.x, 3);
            Assert.Equal(40, alongY.x, 3);
        }

        [Fact]
        public void CornerFindGivesTheApexAndMissesAValley()
        {
            Point pt;
            // An inverted V with slopes of ±1 peaks at x 0 and height 50. The upright V below has
            // no apex to find.
            Assert.True(FindCorner(-30, 30, x => 50 - Math.Abs(x), false, out pt));
            Assert.Equal(0, pt.x, 3);
            Assert.Equal(50, pt.y, 3);

            Assert.False(FindCorner(-30, 30, x => 50 + Math.Abs(x), false, out pt));
        }

        [Fact]
        public void CornerNeedsASharpEnoughKneeSixtyPointsAndRevertHeightForAValley()
        {
            Point pt;
            // Slopes of ±0.36 bend too little to count as a corner. The range -5..5 yields 101
            // rows, or 50 after resampling, under sixty.
            Assert.False(FindCorner(-30, 30, x => 50 - 0.36 * Math.Abs(x), false, out pt));
            Assert.False(FindCorner(-5, 5, x => 50 - Math.Abs(x), false, out pt));

            // revertHeight negates the valley into a peak, so the apex comes back at y -50.
            Assert.True(FindCorner(-30, 30, x => 50 + Math.Abs(x), true, out pt));
            Assert.Equal(0, pt.x, 3);
            Assert.Equal(-50, pt.y, 3);
        }

        [Fact]
        public void CornerMissesPeaksWhoseSideLinesMeetFarFromThem()
        {
            Point pt;
            // A zigzag of 10 mm teeth: each peak is sharp, but the lines fitted before and after it reach the next teeth.
            Assert.False(FindCorner(-30, 30, x => 50 - 2 * Math.Abs((x + 100) % 10 - 5), false, out pt));
        }

        [Fact]
        public void HandEyeSolverRecoversRotationAndTranslationAndMapsALaserPointToTheRobot()
        {
            DenseMatrix r = AlgCalib.GetMatrixByEuler(10, -20, 30);
            DenseVector t = new DenseVector(new double[] { 5, -3, 100 });
            double[][] rows = HandEyeRows(r, t);
            DenseMatrix ts, rs, rs1, rs2, rs3;

            // Row indices are 1-based: {1, 2, 3, 4} takes all four rows.
            AlgCalib.SolveMatrix3(rows, out ts, out rs, out rs1, out rs2, out rs3, 4, new[] { 1, 2, 3, 4 });

            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(t[i], ts[i, 0], 6);
                Assert.Equal(r[i, 1], rs[i, 1], 6);
                Assert.Equal(r[i, 2], rs[i, 2], 6);
            }
            double[] byTarget, byApply;
            // The fourth row is mapped back through the solved matrices, and both routines must
            // reproduce the robot point stored in its columns 10..12.
            AlgCalib.GetTargetByHandEyeMatrix(rows[3], ts, rs, out byTarget);
            AlgCalib.ApplyMatrix(rows[3], ts, rs, out byApply);
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(rows[3][10 + i], byTarget[i], 6);
                Assert.Equal(rows[3][10 + i], byApply[i], 6);
            }
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void HandEyeSolverMethodsUseOnlyTheChosenRows(int method)
        {
            DenseMatrix r = AlgCalib.GetMatrixByEuler(10, -20, 30);
            DenseVector t = new DenseVector(new double[] { 5, -3, 100 });
            double[][] rows = HandEyeRows(r, t);
            // Moving the first row's target x by 50 corrupts it. The solution stays exact only if
            // each method uses just rows 2..4, 1-based, as chosen.
            rows[0][10] += 50;
            DenseMatrix ts, rs, rs1, rs2, rs3;

            AlgCalib.SolveMatrix3(rows, out ts, out rs, out rs1, out rs2, out rs3, method, new[] { 2, 3, 4 });

            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(t[i], ts[i, 0], 6);
                Assert.Equal(r[i, 2], rs[i, 2], 6);
            }
        }

        [Fact]
        public void EulerAndQuaternionConversionsAgree()
        {
            double ex, ey, ez, ax, ay, az;
            // The quaternion has norm 1, since 0.64 + 0.04 + 0.16 + 0.16 = 1, so it is a pure
            // rotation.
            AlgCalib.QtyToEuler(0.8, 0.2, 0.4, 0.4, out ex, out ey, out ez);
            DenseMatrix byEuler = AlgCalib.GetMatrixByEuler(ex, ey, ez);
            DenseMatrix byQuaternion = AlgCalib.GetMatrixByQuaternion3(0.8, 0.2, 0.4, 0.4);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Assert.Equal(byQuaternion[i, j], byEuler[i, j], 9);
                }
            }

            AlgCalib.RotationMatrixToEulerAngles(byEuler, out ax, out ay, out az);
            // RotationMatrixToEulerAngles returns radians while QtyToEuler gives degrees, hence
            // the 180 / PI factor.
            Assert.Equal(ex, ax * 180 / Math.PI, 9);
            Assert.Equal(ey, ay * 180 / Math.PI, 9);
            Assert.Equal(ez, az * 180 / Math.PI, 9);
        }
    }
}

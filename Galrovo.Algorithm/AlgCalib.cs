/*
 * Calibrates a hand-eye relation from robot poses paired with three laser readings, then uses the
 * result to predict or check target positions. Each calibration row is parsed into a flange
 * translation Tf, a rotation Rf and laser values Xs. Each row adds three linear equations of the
 * form Rf·(Xs0·r1 + Xs1·r2 + Xs2·r3 + Ts) = Xb − Tf, and the rows are stacked into one system A·x
 * = b. The system is solved by a chosen factorization, and the solution vector is split into a
 * translation Ts and per-laser column vectors. ApplyMatrix evaluates the same model forward for a
 * new row. Check compares that prediction with a known target.
 */
using System;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Collections.Generic;
using MathNet.Numerics.Distributions;
namespace Galrovo.Algorithm
{
    /// <summary>
    /// Stateless: every member is static and passes data only through parameters and out values, so
    /// calls can be made in any order.
    /// </summary>
    public class AlgCalib
    {
        #region 相机手眼关系计算

        /// <summary>
        /// 根据点云特征，计算出手眼关系
        /// </summary>
        /// <param name="input">输入的点云特征</param>
        /// <param name="standard">目标位置</param>
        /// <param name="Ts">要求的平移矩阵</param>
        /// <param name="Rs">要求的旋转矩阵</param>
        /// <param name="Rs1">要求的激光1旋转矩阵</param>
        /// <param name="Rs2">要求的激光2旋转矩阵</param>
        /// <param name="Rs3">要求的激光3旋转矩阵</param>
        public static void SolveMatrix(Double[][] input, double[] standard, out DenseMatrix Ts, out DenseMatrix Rs, out DenseMatrix Rs1, out DenseMatrix Rs2, out DenseMatrix Rs3)
        {
            // The same target is used as Xb for every row, so all poses are expected to aim at one
            // fixed point.
            DenseVector Tdemand = new DenseVector(standard);
            DenseMatrix A = null;  //手眼矩阵乘激光
            DenseMatrix b = null;  //目标点

            // A and b start null and grow by three rows per input row. The 12 unknowns need at
            // least four well-spread poses for a unique least-squares solution.
            foreach (var singleData in input)
            {
                DenseVector Tf;
                DenseMatrix Rf;
                double[] Xs;
                // Rows are always read with Euler angles in degrees, using the 10-value layout
                // without a per-row target.
                ParseRow(singleData, (int)PoseDsp.Euler, out Tf, out Rf, out Xs);
                GenAb2(Tf, Rf, Xs, Tdemand, ref A, ref b);
            }

            Console.WriteLine("A: \r\n" + A.ToString());
            Console.WriteLine("b: \r\n" + b.ToString());

            DenseMatrix x;
            // Method 4 is the SVD least-squares path in SolveAxb, so it still returns a solution
            // when A has more rows than columns.
            SolveAxb(A, b, 4, out x);

            // x has 12 entries here, which is the layout SplitMatrix expects.
            SplitMatrix(x, out Ts, out Rs, out Rs1, out Rs2, out Rs3);
        }

        /// <summary>
        /// 解析一行标定数据
        /// </summary>
        /// <param name="input">输入的标定数据</param>
        /// <param name="rotate">转换关系：1为四元数，2为欧拉角</param>
        /// <param name="Tf">平移关系</param>
        /// <param name="Rf">旋转关系</param>
        /// <param name="Xs">激光数据</param>
        /// <param name="Xb">目标位置</param>
        private static void ParseRow(Double[] input, int rotate, out DenseVector Tf, out DenseMatrix Rf, out DenseVector Xb, out double[] Xs)
        {
            // Row layout: [0..2] translation, [3..5] Euler angles or [3..6] a quaternion, [7..9]
            // laser values, [10..12] target. The row must hold at least 13 values.
            Tf = new DenseVector(new Double[3] { input[0], input[1], input[2] });
            Xb = new DenseVector(new double[] { input[10], input[11], input[12] });
            switch (rotate)
            {
                case (int)PoseDsp.Qty:
                    // Quaternion order is w at input[3] followed by x, y, z.
                    Rf = GetMatrixByQuaternion(input[3], input[4], input[5], input[6]);
                    break;
                case (int)PoseDsp.Euler:
                    Rf = GetMatrixByEuler(input[3], input[4], input[5]);
                    break;
                default:
                    // Any other rotate code gives an all-zero rotation, which zeroes this row's
                    // block of A.
                    Rf = new DenseMatrix(3, 3);
                    break;
            }
            Xs = new double[]{ input[7], input[8], input[9] };
        }

        /// <summary>
        /// 构建线性方程组 Ax=B
        /// </summary>
        /// <param name="Tf">由控制器获取的平移向量</param>
        /// <param name="Rf">由控制器获取的旋转矩阵</param>
        /// <param name="Xs">由标定工具获取的激光数据</param>
        /// <param name="Xb">激光发射设备的安装位置</param>
        /// <param name="A">A矩阵</param>
        /// <param name="b">b矩阵</param>
        private static void GenAb3(DenseVector Tf, DenseMatrix Rf, double[] Xs, DenseVector Xb, ref DenseMatrix A, ref DenseMatrix b)
        {
            // Builds a 3×9 block [Rf·Xs1 | Rf·Xs2 | Rf]. Xs[0] is left out of this model, so only
            // the second and third laser terms and the translation are unknown.
            DenseMatrix tempA = (DenseMatrix)Rf.Multiply(Xs[1]).Append(Rf.Multiply(Xs[2])).Append(Rf);

            // On the first call A is null, so the block becomes A itself; later blocks are
            // appended below it.
            A = A == null ? tempA : (DenseMatrix)A.Stack(tempA);
            // The right side is the target minus the flange translation, as a 3×1 column that
            // lines up with the three rows just added to A.
            DenseVector tempb = Xb - Tf;
            DenseMatrix tempbm = (DenseMatrix)tempb.ToColumnMatrix();
            b = b == null ? tempbm : (DenseMatrix)b.Stack(tempbm);
        }

        /// <summary>
        /// 使用3组激光数据解算手眼标定矩阵
        /// </summary>
        /// <param name="input">输入的标定数据</param>
        /// <param name="Ts">要求的平移矩阵</param>
        /// <param name="Rs">要求的旋转矩阵</param>
        /// <param name="Rs1">要求的激光1旋转矩阵</param>
        /// <param name="Rs2">要求的激光2旋转矩阵</param>
        /// <param name="Rs3">要求的激光3旋转矩阵</param>
        /// <param name="method">解算方法</param>
        /// <param name="ptIdx">使用第几组解算（目前只有第2组有可加工点）</param>
        public static void SolveMatrix3(Double[][] input, out DenseMatrix Ts, out DenseMatrix Rs, out DenseMatrix Rs1, out DenseMatrix Rs2, out DenseMatrix Rs3, int method, int[] ptIdx)
        {
            DenseMatrix A = null;  //手眼矩阵乘激光
            DenseMatrix b = null;  //目标点
            // index counts rows from 1, so ptIdx values are 1-based. For example, ptIdx {2}
            // selects only input[1].
            int index = 0;
            foreach (var singleData in input)
            {
                index++;
                // A row is appended once for each time its index appears in ptIdx, so duplicates
                // repeat its equations. ptIdx must select at least one row, or A is still null
                // when it is printed.
                foreach (var currentIdx in ptIdx)
                {
                    if (index == currentIdx)
                    {
                        DenseVector Tf;
                        DenseMatrix Rf;
                        double[] Xs;
                        DenseVector Xb;
                        // Uses the 13-value layout, so each selected row carries its own target
                        // Xb.
                        ParseRow(singleData, (int)PoseDsp.Euler, out Tf, out Rf, out Xb, out Xs);
                        GenAb3(Tf, Rf, Xs, Xb, ref A, ref b);
                    }
                }
            }

            Console.WriteLine("A: \r\n" + A.ToString());
            Console.WriteLine("b: \r\n" + b.ToString());

            DenseMatrix x;
            // method picks the factorization in SolveAxb. Only 1, 3 and 4 give a least-squares
            // result when A is not square.
            SolveAxb(A, b, method, out x);

            // x has 9 entries here: [0..2] multiply Xs1, [3..5] multiply Xs2, and [6..8] are the
            // translation.
            SplitMatrix3(x, out Ts, out Rs, out Rs1, out Rs2, out Rs3);
        }

        /// <summary>
        /// 将旋转矩阵转换为欧拉角
        /// </summary>
        /// <param name="R">输入的旋转矩阵</param>
        /// <param name="x">输出欧拉角Rx</param>
        /// <param name="y">输出欧拉角Ry</param>
        /// <param name="z">输出欧拉角Rz</param>
        public static void RotationMatrixToEulerAngles(DenseMatrix R, out double x, out double y, out double z)
        {
            // sy is cos(y) for a matrix built as Rz·Ry·Rx, since row 2 is (−sin y, cos y·sin x,
            // cos y·cos y). Results are in radians, unlike the degree inputs of GetMatrixByEuler.
            double sy = Math.Sqrt(R[2, 1] * R[2, 1] + R[2, 2] * R[2, 2]);

            // Near y = ±90° the x and z rotations cannot be separated. z is then fixed at 0 and
            // the whole remaining rotation goes into x.
            bool singular = sy < 1e-6;

            if (!singular)
            {
                x = Math.Atan2(R[2, 1], R[2, 2]);
                y = Math.Atan2(-R[2, 0], sy);
                z = Math.Atan2(R[1, 0], R[0, 0]);
            }
            else
            {
                x = Math.Atan2(-R[1, 2], R[1, 1]);
                y = Math.Atan2(-R[2, 0], sy);
                z = 0;
            }
        }

        /// <summary>
        /// 解算之后，分离出手眼矩阵与同时发射的3路激光矩阵
        /// </summary>
        /// <param name="x"></param>
        /// <param name="Ts"></param>
        /// <param name="Rs"></param>
        /// <param name="Rs1"></param>
        /// <param name="Rs2"></param>
        /// <param name="Rs3"></param>
        public static void SplitMatrix3(DenseMatrix x, out DenseMatrix Ts, out DenseMatrix Rs, out DenseMatrix Rs1, out DenseMatrix Rs2, out DenseMatrix Rs3)
        {
            // Unpacks the 9-entry solution from GenAb3. Rs1 is zero because Xs[0] had no unknowns,
            // so ApplyMatrix then ignores the first laser value, which matches the fitted model.
            Ts = DenseMatrix.OfArray(new double[,] {
            { x[6,0]},
            { x[7,0]},
            { x[8,0]},
            });
            // Rs keeps the three-column shape of the 12-unknown case: column 0 is zero and columns
            // 1 and 2 hold the Xs1 and Xs2 vectors.
            Rs = DenseMatrix.OfArray(new double[,] {
            { 0 , x[0,0], x[3,0]},
            { 0 , x[1,0], x[4,0]},
            { 0 , x[2,0], x[5,0]},
            });
            Rs1 = DenseMatrix.OfArray(new double[3, 1]  {
            {0 },
            {0 },
            {0 },
            });

            Rs2 = DenseMatrix.OfArray(new double[,] {
            { x[0,0]},
            { x[1,0]},
            { x[2,0]},
            });
            Rs3 = DenseMatrix.OfArray(new double[,] {
            { x[3,0]},
            { x[4,0]},
            { x[5,0]},
            });
        }

        /// <summary>
        /// 解析一行标定数据(3个激光)
        /// </summary>
        /// <param name="input">输入的标定数据</param>
        /// <param name="rotate">转换关系：1为四元数，2为欧拉角</param>
        /// <param name="Tf">平移关系</param>
        /// <param name="Rf">旋转关系</param>
        /// <param name="Xs">激光数据</param>
        private static void ParseRow(Double[] input, int rotate, out DenseVector Tf, out DenseMatrix Rf, out double[] Xs)
        {
            // Needs at least 10 values: translation, rotation and lasers, with no target.
            Tf = new DenseVector(new Double[3] { input[0], input[1], input[2] });
            switch (rotate)
            {
                case (int)PoseDsp.Qty:
                    Rf = GetMatrixByQuaternion(input[3], input[4], input[5], input[6]);
                    break;
                case (int)PoseDsp.Euler:
                    Rf = GetMatrixByEuler(input[3], input[4], input[5]);
                    break;
                default:
                    Rf = new DenseMatrix(3, 3);
                    break;
            }
            Xs = new double[] { input[7], input[8], input[9] };
        }

        /// <summary>
        /// 根据四元数计算得到旋转矩阵
        /// </summary>
        /// <param name="w">四元数四则</param>
        /// <param name="x">四元数四则</param>
        /// <param name="y">四元数四则</param>
        /// <param name="z">四元数四则</param>
        /// <returns>旋转矩阵</returns>
        public static DenseMatrix GetMatrixByQuaternion(double w, double x, double y, double z)
        {
            DenseMatrix R = new DenseMatrix(3, 3);
            // For the same w, x, y, z this is the transpose of GetMatrixByQuaternion3's matrix.
            // The diagonals match only for a unit quaternion.
            R[0, 0] = 1 - 2 * y * y - 2 * z * z;
            R[0, 1] = 2 * x * y + 2 * w * z;
            R[0, 2] = 2 * x * z - 2 * w * y;
            R[1, 0] = 2 * x * y - 2 * w * z;
            R[1, 1] = 1 - 2 * x * x - 2 * z * z;
            R[1, 2] = 2 * y * z + 2 * w * x;
            R[2, 0] = 2 * x * z + 2 * w * y;
            R[2, 1] = 2 * y * z - 2 * w * x;
            R[2, 2] = 1 - 2 * x * x - 2 * y * y;
            return R;
        }

        /// <summary>
        /// 根据旋转角与旋转轴计算得到旋转矩阵
        /// </summary>
        /// <param name="q1">旋转角</param>
        /// <param name="q2">旋转轴X</param>
        /// <param name="q3">旋转轴Y</param>
        /// <param name="q4">旋转轴Z</param>
        /// <returns>旋转矩阵</returns>
        public static DenseMatrix GetMatrixByAxisAngle(double q1, double q2, double q3, double q4)
        {
            // Rodrigues' formula with the angle in radians. The axis is not normalized, so it must
            // be unit length to give a proper rotation.
            double angle = q1;
            double X = q2;
            double Y = q3;
            double Z = q4;
            // Example: angle 0 gives cos 1 and sin 0, so the result is the identity for any axis.
            return DenseMatrix.OfArray(new double[,] {
            { X*X*(1 - Math.Cos(angle)) + Math.Cos(angle), X*Y*(1 - Math.Cos(angle)) - Z*Math.Sin(angle), X*Z*(1 - Math.Cos(angle)) + Y*Math.Sin(angle)},
            { X*Y*(1 - Math.Cos(angle)) + Z*Math.Sin(angle), Y*Y*(1 - Math.Cos(angle)) + Math.Cos(angle), Y*Z*(1 - Math.Cos(angle)) - X*Math.Sin(angle)},
            { X*Z*(1 - Math.Cos(angle)) - Y*Math.Sin(angle), Y*Z*(1 - Math.Cos(angle)) + X*Math.Sin(angle), Z*Z*(1 - Math.Cos(angle)) + Math.Cos(angle)},
            });
        }

        /// <summary>
        /// 根据四元数计算得到旋转矩阵
        /// </summary>
        /// <param name="q1">四元数四则</param>
        /// <param name="q2">四元数四则</param>
        /// <param name="q3">四元数四则</param>
        /// <param name="q4">四元数四则</param>
        /// <returns>旋转矩阵</returns>
        public static DenseMatrix GetMatrixByQuaternion3(double q1, double q2, double q3, double q4)
        {
            double w = q1;
            double x = q2;
            double y = q3;
            double z = q4;
            // The diagonal uses w²±… terms, so a non-unit quaternion scales the matrix instead of
            // only rotating it.
            return DenseMatrix.OfArray(new double[,] {
            { w*w + x*x - y*y -  z*z, 2 * (x*y - w*z),     2 * (x*z + w*y)},
            { 2*(x*y + w*z),     w*w - x*x + y*y - z*z, 2 * (y*z - w*x)  },
            { 2*(x*z - w*y),     2 * (y*z + w*x),     w*w - x*x - y*y + z*z}
            });
        }

        /// <summary>
        /// 四元数转为欧拉角
        /// </summary>
        /// <param name="q1">四元数数值</param>
        /// <param name="q2">四元数数值</param>
        /// <param name="q3">四元数数值</param>
        /// <param name="q4">四元数数值</param>
        /// <param name="ex">欧拉角X轴角度</param>
        /// <param name="ey">欧拉角Y轴角度</param>
        /// <param name="ez">欧拉角Z轴角度</param>
        public static void QtyToEuler(double q1, double q2, double q3, double q4, out double ex, out double ey, out double ez)
        {
            // q1 is w. Outputs are in degrees. Example: (1,0,0,0) gives ex = ey = ez = 0.
            ex = Math.Atan2(2 * (q1 * q2 + q3 * q4), 1 - 2 * (Math.Pow(q2, 2) + Math.Pow(q3, 2)));
            ex = ex * 180 / Math.PI;
            // If rounding or a non-unit quaternion pushes the argument past ±1, Math.Asin returns
            // NaN.
            ey = Math.Asin(2 * (q1 * q3 - q2 * q4));
            ey = ey * 180 / Math.PI;
            ez = Math.Atan2(2 * (q1 * q4 + q2 * q3), 1 - 2 * (Math.Pow(q3, 2) + Math.Pow(q4, 2)));
            ez = ez * 180 / Math.PI;
        }

        /// <summary>
        /// 根据欧拉角计算得到旋转矩阵：先转x，再转y，再转z
        /// </summary>
        /// <param name="angleX">欧拉角数值</param>
        /// <param name="angleY">欧拉角数值</param>
        /// <param name="angleZ">欧拉角数值</param>
        /// <returns>旋转矩阵</returns>
        public static DenseMatrix GetMatrixByEuler(double angleX, double angleY, double angleZ)
        {
            // Inputs are in degrees and are converted to radians before building the three axis
            // rotations.
            double euX = angleX * Math.PI / 180.0;
            double euY = angleY * Math.PI / 180.0;
            double euZ = angleZ * Math.PI / 180.0;
            double[,] matrix1 = { { 1, 0, 0 }, { 0, Math.Cos(euX), (-1) * Math.Sin(euX) }, { 0, Math.Sin(euX), Math.Cos(euX) }, };
            double[,] matrix2 = { { Math.Cos(euY), 0, Math.Sin(euY) }, { 0, 1, 0 }, { (-1) * Math.Sin(euY), 0, Math.Cos(euY) }, };
            double[,] matrix3 = { { Math.Cos(euZ), (-1) * Math.Sin(euZ), 0 }, { Math.Sin(euZ), Math.Cos(euZ), 0 }, { 0, 0, 1 }, };
            DenseMatrix m1 = DenseMatrix.OfArray(matrix1);
            DenseMatrix m2 = DenseMatrix.OfArray(matrix2);
            DenseMatrix m3 = DenseMatrix.OfArray(matrix3);
            // The product Rz·Ry·Rx applies the x rotation to a vector first. Example: angleZ = 90
            // with X and Y at 0 gives about [[0,−1,0],[1,0,0],[0,0,1]], mapping (1,0,0) to
            // (0,1,0).
            return m3 * m2 * m1;
        }

        private static void GenAb1()
        {

        }

        /// <summary>
        /// 构建线性方程组 Ax=B
        /// </summary>
        /// <param name="Tf">由控制器获取的平移向量</param>
        /// <param name="Rf">由控制器获取的旋转矩阵</param>
        /// <param name="Xs">由标定工具获取的激光数据</param>
        /// <param name="Xb">激光发射设备的安装位置</param>
        /// <param name="A">A矩阵</param>
        /// <param name="b">b矩阵</param>
        private static void GenAb2(DenseVector Tf, DenseMatrix Rf, double[] Xs, DenseVector Xb, ref DenseMatrix A, ref DenseMatrix b)
        {
            // Builds the 3×12 block [Rf·Xs0 | Rf·Xs1 | Rf·Xs2 | Rf]. x is then [r1; r2; r3; Ts],
            // and Rf·(Xs0·r1 + Xs1·r2 + Xs2·r3 + Ts) equals the column below.
            DenseMatrix tempA = (DenseMatrix)Rf.Multiply(Xs[0]).Append(Rf.Multiply(Xs[1])).Append(Rf.Multiply(Xs[2])).Append(Rf);

            // Stacking keeps row order: rows 3k..3k+2 of A and b come from the k-th appended pose.
            A = A == null ? tempA : (DenseMatrix)A.Stack(tempA);
            DenseVector tempb = Xb - Tf;
            DenseMatrix tempbm = (DenseMatrix)tempb.ToColumnMatrix();
            b = b == null ? tempbm : (DenseMatrix)b.Stack(tempbm);
        }

        /// <summary>
        /// 解线性方程组
        /// </summary>
        /// <param name="A"></param>
        /// <param name="b"></param>
        /// <param name="x"></param>
        /// <param name="solve"></param>
        /// <returns></returns>
        private static void SolveAxb(DenseMatrix A, DenseMatrix b, int solve, out DenseMatrix x)
        {
            switch (solve)
            {
                // Normal equations: this needs AᵀA to be invertible, meaning A has full column
                // rank. It squares the condition number compared with QR or SVD.
                case 1:
                    var AtA = (DenseMatrix)A.Transpose().Multiply(A);
                    var AtAInv = (DenseMatrix)AtA.Inverse();
                    x = (DenseMatrix)AtAInv.Multiply(A.Transpose()).Multiply(b);
                    break;
                // LU solves only a square system, such as exactly four rows for 12 unknowns.
                case 2:
                    x = (DenseMatrix)A.LU().Solve(b);
                    break;
                // Thin QR gives the least-squares solution when A has at least as many rows as
                // columns and full column rank.
                case 3:
                    x = (DenseMatrix)A.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Thin).Solve(b);
                    break;
                // SVD least squares still gives a result when A is close to rank-deficient.
                case 4:
                    double num = A.ConditionNumber();
                    x = (DenseMatrix)A.Svd(true).Solve(b);
                    break;
                default:
                    // Any other code leaves x null.
                    x = null;
                    break;
            }
            Console.WriteLine("x: \r\n" + x.ToString());
        }

        /// <summary>
        /// 解算之后，分离出手眼矩阵与同时发射的3路激光矩阵
        /// </summary>
        /// <param name="x"></param>
        /// <param name="Ts"></param>
        /// <param name="Rs"></param>
        /// <param name="Rs1"></param>
        /// <param name="Rs2"></param>
        /// <param name="Rs3"></param>
        public static void SplitMatrix(DenseMatrix x, out DenseMatrix Ts, out DenseMatrix Rs, out DenseMatrix Rs1, out DenseMatrix Rs2, out DenseMatrix Rs3)
        {
            // Unpacks the 12-entry solution from GenAb2: [0..2] pair with Xs0, [3..5] with Xs1,
            // [6..8] with Xs2, and [9..11] are the translation.
            Ts = DenseMatrix.OfArray(new double[,] {
            { x[9,0]},
            { x[10,0]},
            { x[11,0]},
            });
            // Rs gathers the three laser vectors as columns, the form that ApplyMatrix and
            // GetTargetByHandEyeMatrix split apart again.
            Rs = DenseMatrix.OfArray(new double[,] {
            { x[0,0], x[3,0],x[6,0]},
            { x[1,0], x[4,0],x[7,0]},
            { x[2,0], x[5,0],x[8,0]},
            });

            Rs1 = DenseMatrix.OfArray(new double[,] {
            { x[0,0]},
            { x[1,0]},
            { x[2,0]}
            });

            Rs2 = DenseMatrix.OfArray(new double[,] {
            { x[3,0]},
            { x[4,0]},
            { x[5,0]}
            });

            Rs3 = DenseMatrix.OfArray(new double[,] {
            { x[6,0]},
            { x[7,0]},
            { x[8,0]}
            });
        }

        /// <summary>
        /// 通过手眼矩阵及激光的数据计算得到目标位置
        /// </summary>
        /// <param name="laser">激光数据</param>
        /// <param name="Ts">手眼矩阵平移部分</param>
        /// <param name="Rs">手眼矩阵旋转部分</param>
        /// <param name="position">目标位置</param>
        public static void GetTargetByHandEyeMatrix(double[] laser, DenseMatrix Ts, DenseMatrix Rs, out double[] position)
        {
            // laser is a full pose row in the 10-value ParseRow layout, not just the three laser
            // readings.
            DenseMatrix TT = DenseMatrix.OfArray(new double[,] {
            { Rs[0,0]},
            { Rs[1,0]},
            { Rs[2,0]},
            });

            DenseMatrix TT2 = DenseMatrix.OfArray(new double[,] {
            { Rs[0,1]},
            { Rs[1,1]},
            { Rs[2,1]},
            });
            DenseMatrix TT3 = DenseMatrix.OfArray(new double[,] {
            { Rs[0,2]},
            { Rs[1,2]},
            { Rs[2,2]},
            });
            // Splits Rs back into its three columns, so the result matches passing Rs1, Rs2 and
            // Rs3 from SplitMatrix directly.
            ApplyMatrix(laser, Ts, TT, TT2, TT3, out position);
        }

        /// <summary>
        /// Does the same as GetTargetByHandEyeMatrix: splits Rs into columns and delegates to the
        /// five-matrix overload.
        /// </summary>
        public static void ApplyMatrix(double[] laser, DenseMatrix Ts, DenseMatrix Rs, out double[] position)
        {
            DenseMatrix TT = DenseMatrix.OfArray(new double[,] {
                    { Rs[0,0]},
                    { Rs[1,0]},
                    { Rs[2,0]},
                    });

            DenseMatrix TT2 = DenseMatrix.OfArray(new double[,] {
            { Rs[0,1]},
            { Rs[1,1]},
            { Rs[2,1]},
            });
            DenseMatrix TT3 = DenseMatrix.OfArray(new double[,] {
            { Rs[0,2]},
            { Rs[1,2]},
            { Rs[2,2]},
            });
            ApplyMatrix(laser, Ts, TT, TT2, TT3, out position);
        }

        /// <summary>
        /// 使用手眼矩阵计算点位
        /// </summary>
        /// <param name="laser">激光数据</param>
        /// <param name="Ts">手眼矩阵平移</param>
        /// <param name="Rs1">坐标系1矩阵</param>
        /// <param name="Rs2">坐标系2矩阵</param>
        /// <param name="Rs3">坐标系3矩阵</param>
        /// <param name="position">目标位置</param>
        /// <returns></returns>
        public static void ApplyMatrix(Double[] laser, DenseMatrix Ts, DenseMatrix Rs1, DenseMatrix Rs2, DenseMatrix Rs3, out double[] position)
        {
            DenseVector Tf;
            DenseMatrix Rf;
            double[] Xs;
            ParseRow(laser, (int)PoseDsp.Euler, out Tf, out Rf, out Xs);    //获取平移矩阵、旋转矩阵和激光数据
            // Computes Rf·(Xs0·Rs1 + Xs1·Rs2 + Xs2·Rs3 + Ts) + Tf, the forward form of the
            // equations built in GenAb2. Example: Euler angles 0 (Rf = I), Tf = 0, Xs = (1,2,3),
            // unit axes for Rs1..Rs3 and Ts = (10,0,0) give (11,2,3).
            DenseMatrix result = (DenseMatrix)Rf.Multiply(Xs[0]).Multiply(Rs1).Add((DenseMatrix)Rf.Multiply(Xs[1]).Multiply(Rs2)).Add((DenseMatrix)Rf.Multiply(Xs[2]).Multiply(Rs3)).Add((DenseMatrix)Rf.Multiply(Ts)).Add(Tf.ToColumnMatrix());
            position = new double[] { result[0, 0], result[1, 0], result[2, 0] };
        }

        /// <summary>
        /// 根据手眼矩阵计算目标点，相比于YT标记位置，偏移多少
        /// </summary>
        /// <param name="laser">激光数据</param>
        /// <param name="standard">目标工位</param>
        /// <param name="Ts">手眼矩阵平移</param>
        /// <param name="Rs1">手眼矩阵旋转1部分</param>
        /// <param name="Rs2">手眼矩阵旋转2部分</param>
        /// <param name="Rs3">手眼矩阵旋转3部分</param>
        /// <param name="deviation">偏移的数据</param>
        /// <returns></returns>
        public static void Check(Double[] laser, double[] standard, DenseMatrix Ts, DenseMatrix Rs1, DenseMatrix Rs2, DenseMatrix Rs3, out double[] deviation)
        {
            ApplyMatrix(laser, Ts, Rs1, Rs2, Rs3, out double[] position);
            // Deviation is the prediction minus the target, per axis. It is all zero when the
            // calibrated model reproduces the target exactly for this row.
            deviation = new double[] { position[0] - standard[0], position[1] - standard[1], position[2] - standard[2] };
        }
        #endregion
    }
}

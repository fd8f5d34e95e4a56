/*
 * Static helpers for laser profile data that turn raw float or ushort arrays into Point3D lists,
 * smooth one coordinate, convert between the scaled ushort height encoding and real heights,
 * filter out isolated points, resample a profile at a fixed x step on each side of x = 0, and fit,
 * intersect and rotate lines in a·p + b·q + c = 0 form. ResampleEx is the longest path: it calls
 * the float-array RemoveNoisePoints, which counts neighbours through GetNeighbourPointNumByRadius
 * and GetPointsDistance2D, then finds the zero crossing, samples outward and packs encoded heights
 * that the ConvertToRealVal overload decodes. The Line-returning FitPointsToLine wraps the
 * coefficient fit and GetLineSlope. No state is shared, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrovo.Platform;
using Galrovo.MotionMidware;
using MathNet.Numerics.LinearAlgebra;

namespace Galrovo.Algorithm
{
    /// <summary>
    /// Holds only static methods and no fields. Every result comes from the arguments, and a method
    /// changes only what it receives through out, ref or a mutable argument.
    /// </summary>
    public class AlgCommon
    {
        /// <summary>
        /// Reads the first data.dataNum rows of data.data and takes columns 0, 1 and 2 as x, y and
        /// z. The array must have at least that many rows and three columns.
        /// </summary>
        public static List<Point3D> ConvertData2Points(ConvertData data)
        {
            List<Point3D> points = new List<Point3D>();
            for (int i = 0; i < data.dataNum; i++)
            {
                Point3D currentPoint = new Point3D();
                currentPoint.x = data.data[i, 0];
                currentPoint.y = data.data[i, 1];
                currentPoint.z = data.data[i, 2];
                points.Add(currentPoint);
            }
            return points;
        }

        /// <summary>
        /// Smooths one coordinate over the inclusive range startPointIndex..endPointIndex with a
        /// five-point linear filter and keeps the other two coordinates of the point at the same
        /// index. The output starts at index 0 for startPointIndex and holds endPointIndex -
        /// startPointIndex + 1 points in input order. Each window reads only from pointList, so
        /// earlier smoothed values never feed later windows.
        /// </summary>
        public static void LinearSmooth5(List<Point3D> pointList, AxisType axis, int startPointIndex, int endPointIndex, out List<Point3D> smoothPointList)
        {
            smoothPointList = new List<Point3D>();
            int totalNum = endPointIndex - startPointIndex + 1;
            // The end formulas reach four points into the range, so with fewer than five points
            // the range is returned unsmoothed. A range with end below start gives an empty list.
            if (totalNum < 5)
            {
                for (int i = startPointIndex; i <= endPointIndex; i++)
                {
                    Point3D currentPoint = pointList.ElementAt(i).Copy();
                    smoothPointList.Add(currentPoint);
                }
                return;
            }
            // The three branches differ only in the coordinate they touch. If axis is not X, Y or
            // Z, nothing is added and the output stays empty.
            if (axis == AxisType.Z)
            {
                Point3D firstPoint = pointList.ElementAt(startPointIndex).Copy();
                // First-point weights 3, 2, 1, 0, -1 over 5 add up to 1, so constants and straight
                // ramps pass through unchanged. For z = 1, 2, 3, 4, 5 this gives (3 + 4 + 3 - 5) /
                // 5 = 1.
                firstPoint.z = (3.0 * pointList.ElementAt(startPointIndex).z + 2.0 * pointList.ElementAt(startPointIndex + 1).z + pointList.ElementAt(startPointIndex + 2).z - pointList.ElementAt(startPointIndex + 4).z) / 5.0;
                smoothPointList.Add(firstPoint);

                firstPoint = pointList.ElementAt(startPointIndex + 1).Copy();
                // Second-point weights 4, 3, 2, 1 over 10 also add up to 1. For z = 1, 2, 3, 4
                // this gives (4 + 6 + 6 + 4) / 10 = 2.
                firstPoint.z = (4.0 * pointList.ElementAt(startPointIndex).z + 3.0 * pointList.ElementAt(startPointIndex + 1).z + 2 * pointList.ElementAt(startPointIndex + 2).z + pointList.ElementAt(startPointIndex + 3).z) / 10.0;
                smoothPointList.Add(firstPoint);

                // The centred five-point mean covers start+2 through end-2. With the two head and
                // two tail points, the output count equals the range length.
                for (int i = startPointIndex + 2; i <= endPointIndex - 2; i++)
                {
                    Point3D currentPoint = pointList.ElementAt(i).Copy();
                    currentPoint.z = (pointList.ElementAt(i - 2).z + pointList.ElementAt(i - 1).z + pointList.ElementAt(i).z + pointList.ElementAt(i + 1).z + pointList.ElementAt(i + 2).z) / 5.0;
                    smoothPointList.Add(currentPoint);
                }
                // Mirrors the second-point formula from the end of the range, with the weights
                // running backward from endPointIndex.
                Point3D lastPoint = pointList.ElementAt(endPointIndex - 1).Copy();
                lastPoint.z = (4.0 * pointList.ElementAt(endPointIndex).z + 3.0 * pointList.ElementAt(endPointIndex - 1).z + 2.0 * pointList.ElementAt(endPointIndex - 2).z + pointList.ElementAt(endPointIndex - 3).z) / 10.0;
                smoothPointList.Add(lastPoint);

                // Mirrors the first-point formula, with the -1 weight on endPointIndex - 4.
                lastPoint = pointList.ElementAt(endPointIndex).Copy();
                lastPoint.z = (3.0 * pointList.ElementAt(endPointIndex).z + 2.0 * pointList.ElementAt(endPointIndex - 1).z + pointList.ElementAt(endPointIndex - 2).z - pointList.ElementAt(endPointIndex - 4).z) / 5.0;
                smoothPointList.Add(lastPoint);
            }
            else if (axis == AxisType.Y)
            {
                Point3D firstPoint = pointList.ElementAt(startPointIndex).Copy();
                firstPoint.y = (3.0 * pointList.ElementAt(startPointIndex).y + 2.0 * pointList.ElementAt(startPointIndex + 1).y + pointList.ElementAt(startPointIndex + 2).y - pointList.ElementAt(startPointIndex + 4).y) / 5.0;
                smoothPointList.Add(firstPoint);

                firstPoint = pointList.ElementAt(startPointIndex + 1).Copy();
                firstPoint.y = (4.0 * pointList.ElementAt(startPointIndex).y + 3.0 * pointList.ElementAt(startPointIndex + 1).y + 2.0 * pointList.ElementAt(startPointIndex + 2).y + pointList.ElementAt(startPointIndex + 3).y) / 10.0;
                smoothPointList.Add(firstPoint);

                for (int i = startPointIndex + 2; i <= endPointIndex - 2; i++)
                {
                    Point3D currentPoint = pointList.ElementAt(i).Copy();
                    currentPoint.y = (pointList.ElementAt(i - 2).y + pointList.ElementAt(i - 1).y + pointList.ElementAt(i).y + pointList.ElementAt(i + 1).y + pointList.ElementAt(i + 2).y) / 5.0;
                    smoothPointList.Add(currentPoint);
                }
                Point3D lastPoint = pointList.ElementAt(endPointIndex - 1).Copy();
                lastPoint.y = (4.0 * pointList.ElementAt(endPointIndex).y + 3.0 * pointList.ElementAt(endPointIndex - 1).y + 2.0 * pointList.ElementAt(endPointIndex - 2).y + pointList.ElementAt(endPointIndex - 3).y) / 10.0;
                smoothPointList.Add(lastPoint);

                lastPoint = pointList.ElementAt(endPointIndex).Copy();
                lastPoint.y = (3.0 * pointList.ElementAt(endPointIndex).y + 2.0 * pointList.ElementAt(endPointIndex - 1).y + pointList.ElementAt(endPointIndex - 2).y - pointList.ElementAt(endPointIndex - 4).y) / 5.0;
                smoothPointList.Add(lastPoint);
            }
            else if (axis == AxisType.X)
            {
                Point3D firstPoint = pointList.ElementAt(startPointIndex).Copy();
                firstPoint.x = (3.0 * pointList.ElementAt(startPointIndex).x + 2.0 * pointList.ElementAt(startPointIndex + 1).x + pointList.ElementAt(startPointIndex + 2).x - pointList.ElementAt(startPointIndex + 4).x) / 5.0;
                smoothPointList.Add(firstPoint);

                firstPoint = pointList.ElementAt(startPointIndex + 1).Copy();
                firstPoint.x = (4.0 * pointList.ElementAt(startPointIndex).x + 3.0 * pointList.ElementAt(startPointIndex + 1).x + 2.0 * pointList.ElementAt(startPointIndex + 2).x + pointList.ElementAt(startPointIndex + 3).x) / 10.0;
                smoothPointList.Add(firstPoint);

                for (int i = startPointIndex + 2; i <= endPointIndex - 2; i++)
                {
                    Point3D currentPoint = pointList.ElementAt(i).Copy();
                    currentPoint.x = (pointList.ElementAt(i - 2).x + pointList.ElementAt(i - 1).x + pointList.ElementAt(i).x + pointList.ElementAt(i + 1).x + pointList.ElementAt(i + 2).x) / 5.0;
                    smoothPointList.Add(currentPoint);
                }
                Point3D lastPoint = pointList.ElementAt(endPointIndex - 1).Copy();
                lastPoint.x = (4.0 * pointList.ElementAt(endPointIndex).x + 3.0 * pointList.ElementAt(endPointIndex - 1).x + 2.0 * pointList.ElementAt(endPointIndex - 2).x + pointList.ElementAt(endPointIndex - 3).x) / 10.0;
                smoothPointList.Add(lastPoint);

                lastPoint = pointList.ElementAt(endPointIndex).Copy();
                lastPoint.x = (3.0 * pointList.ElementAt(endPointIndex).x + 2.0 * pointList.ElementAt(endPointIndex - 1).x + pointList.ElementAt(endPointIndex - 2).x - pointList.ElementAt(endPointIndex - 4).x) / 5.0;
                smoothPointList.Add(lastPoint);
            }
        }

        /// <summary>
        /// Decodes a stored value with fixed constants: real = (4000 - y) / 10 - 200. So y = 2000
        /// gives 0, y = 4000 gives -200 and y = 0 gives 200. ConvertToVirtualVal applies the
        /// reverse mapping.
        /// </summary>
        public static void ConvertToRealVal(ref double y)
        {
            float centerHeight = 200;
            double baseVal = 4000;
            double val = y;
            val = baseVal - val;
            val /= 10.0;
            val -= centerHeight;
            y = val;
        }

        /// <summary>
        /// Decodes a value that ResampleEx encoded as (sign·(d - centerHeight) + 2·sensorRange)·10.
        /// Dividing by 10, subtracting 2·sensorRange, dividing by the sign and adding centerHeight
        /// returns d. For example, with sensorRange 100, centerHeight 200 and no revert, 2500 gives
        /// 250 - 200 = 50 and then 250. With revertHeight the sign is -1, which flips the offset.
        /// </summary>
        public static void ConvertToRealVal(ref double y, float centerHeight, int sensorRange, bool revertHeight)
        {
            int revertSign = revertHeight ? -1 : 1;
            float baseVal = sensorRange * 2;
            double val = (y / 10.0 - baseVal) / revertSign + centerHeight;
            y = val; 
        }

        /// <summary>
        /// Reduces a raw point to a 2D profile. The scan-direction coordinate, divided by 10 and
        /// negated for a negative pass, goes into x. The decoded height goes into y, and z is
        /// cleared. For a scanDir other than X or Y the point is left as it was.
        /// </summary>
        public static void ConvertToRealPoint(ScanPose scanPose, ref Point point)
        {
            if (scanPose.scanDir == AxisType.X)
            {
                if (scanPose.isPositive == false)
                {
                    point.x = -1.0f * point.x / 10.0f;
                }
                else
                {
                    point.x = point.x / 10.0f;
                }
                // z is read into a local before it is zeroed a few lines below, because it is the
                // source of the height.
                double y = point.z;
                AlgCommon.ConvertToRealVal(ref y);
                point.y = (float)y;
                point.z = 0.0f;
            }
            else if (scanPose.scanDir == AxisType.Y)
            {
                if (scanPose.isPositive == false)
                {
                    point.x = -1.0f * point.y / 10.0f;
                }
                else
                {
                    point.x = point.y / 10.0f;
                }
                double y = point.z;
                AlgCommon.ConvertToRealVal(ref y);
                point.y = (float)y;
                point.z = 0.0f;
            }
        }

        /// <summary>
        /// In-place ushort version of the five-point smoother over the first pointNum entries, with
        /// the same weights as the Point3D version. Each result is cast to ushort, which drops the
        /// fraction, so (1 + 2 + 3 + 4 + 6) / 5 = 3.2 is stored as 3. pointNum is passed by ref but
        /// not changed.
        /// </summary>
        public static void LinearSmooth5(ref ushort[] pointList, ref ushort pointNum)
        {
            // A scratch buffer holds the results so that every window reads original values.
            // Writing into pointList during the loops would let already smoothed values feed later
            // windows.
            ushort[] smoothPointList = new ushort[pointNum];
            int startPointIndex = 0;
            int endPointIndex = pointNum - 1;
            int totalNum = pointNum;
            // With fewer than five values only the scratch copy is filled, so pointList comes back
            // untouched.
            if (totalNum < 5)
            {
                for (int i = startPointIndex; i <= endPointIndex; i++)
                {
                    smoothPointList[i] = pointList[i];
                }
                return;
            }
            ushort firstPoint;

            firstPoint = (ushort)((3.0 * pointList.ElementAt(startPointIndex) + 2.0 * pointList.ElementAt(startPointIndex + 1) + pointList.ElementAt(startPointIndex + 2) - pointList.ElementAt(startPointIndex + 4)) / 5.0);
            smoothPointList[0] = firstPoint;

            firstPoint = (ushort)((4.0 * pointList.ElementAt(startPointIndex) + 3.0 * pointList.ElementAt(startPointIndex + 1) + 2 * pointList.ElementAt(startPointIndex + 2) + pointList.ElementAt(startPointIndex + 3)) / 10.0);
            smoothPointList[1] = firstPoint;

            for (int i = startPointIndex + 2; i <= endPointIndex - 2; i++)
            {
                ushort currentPoint = (ushort)((pointList.ElementAt(i - 2) + pointList.ElementAt(i - 1) + pointList.ElementAt(i) + pointList.ElementAt(i + 1) + pointList.ElementAt(i + 2)) / 5.0);
                smoothPointList[i] = currentPoint;
            }
            ushort lastPoint;
            lastPoint = (ushort)((4.0 * pointList.ElementAt(endPointIndex) + 3.0 * pointList.ElementAt(endPointIndex - 1) + 2.0 * pointList.ElementAt(endPointIndex - 2) + pointList.ElementAt(endPointIndex - 3)) / 10.0);
            smoothPointList[endPointIndex - 1] = lastPoint;

            lastPoint = (ushort)((3.0 * pointList.ElementAt(endPointIndex) + 2.0 * pointList.ElementAt(endPointIndex - 1) + pointList.ElementAt(endPointIndex - 2) - pointList.ElementAt(endPointIndex - 4)) / 5.0);
            smoothPointList[endPointIndex] = lastPoint;

            // Results are copied back only after all windows have been computed from the original
            // data.
            for (int i = startPointIndex; i <= endPointIndex; i++)
            {
                pointList[i] = smoothPointList[i];
            }
        }


        /// <summary>
        /// Sorts dataList in place, so the caller's list is reordered, and returns the element at
        /// (Count - 1) / 2. For an even count this is the lower of the two middle values, for
        /// example index 1 of 4. An empty list makes ElementAt(0) throw.
        /// </summary>
        public static double GetOrderMiddleValue(List<double> dataList)
        {
            QuickSort(dataList, 0, dataList.Count - 1);
            int middleIndex = (dataList.Count - 1) / 2;
            return dataList.ElementAt(middleIndex);
        }

        /// <summary>
        /// Recursive quicksort on the inclusive range left..right. Division returns the pivot's
        /// final index, and the pivot is excluded from both recursive calls.
        /// </summary>
        private static void QuickSort(List<double> list, int left, int right)
        {
            if (left < right)
            {
                int loc = Division(list, left, right);
                QuickSort(list, loc + 1, right);
                QuickSort(list, left, loc - 1);
            }
        }

        /// <summary>
        /// The pivot starts at list[left] and moves right. If the next element is smaller, the two
        /// swap and the pivot advances. Otherwise that element is swapped to the right end and
        /// right shrinks. The loop ends when left meets right. Trace for [5,3,8,1]: 5 &gt; 3 gives
        /// [3,5,8,1]; 5 &lt; 8 swaps with the end to give [3,5,1,8]; 5 &gt; 1 gives [3,1,5,8]; the
        /// method returns 2. Each call also writes a separator line to the console.
        /// </summary>
        private static int Division(List<double> list, int left, int right)
        {
            while (left < right)
            {
                if (list[left] > list[left + 1])
                {
                    double temp = list[left];
                    list[left] = list[left + 1];
                    list[left + 1] = temp;
                    left++;
                }
                else
                {
                    double temp = list[right];
                    list[right] = list[left + 1];
                    list[left + 1] = temp;
                    right--;
                }

            }
            Console.WriteLine("--------------\n");
            return left;
        }
        /// <summary>
        /// Mean of one coordinate over the inclusive index range. An axis other than X, Y or Z adds
        /// nothing and gives 0. If endPointIndex is startPointIndex - 1, the count is zero and 0 /
        /// 0 yields NaN.
        /// </summary>
        public static double getAvgValue(List<Point3D> pointList, int startPointIndex, int endPointIndex, AxisType axis)
        {
            double avgValue = 0;
            for (int i = startPointIndex; i <= endPointIndex; i++)
            {
                if (axis == AxisType.X)
                {
                    avgValue += pointList.ElementAt(i).x;
                }
                else if (axis == AxisType.Y)
                {
                    avgValue += pointList.ElementAt(i).y;
                }
                else if (axis == AxisType.Z)
                {
                    avgValue += pointList.ElementAt(i).z;
                }
            }
            int totalNum = endPointIndex - startPointIndex + 1;
            avgValue = avgValue / totalNum;
            return avgValue;
        }

        #region 线型切模值

        public static bool ConvertLapDataToPoint3D(AlgLapData algLapData, int step, out List<Point3D> points)
        {
            points = new List<Point3D>();
            // half centres x on the middle sample. The product (i - half)·step is an int and is
            // divided by 10.0 as a double. With 5 samples and step 20, x is -4, -2, 0, 2, 4.
            int half = (int)algLapData.dataResampleNum / 2;
            for (int i = 0; i < (int)algLapData.dataResampleNum; i++)
            {
                Point3D point = new Point3D();
                point.x = (i - half) * step / 10.0;
                point.y = algLapData.dataResample[i];

                // Heights are decoded with the fixed-constant ConvertToRealVal, not with the
                // sensorRange-based overload used for ResampleEx output.
                ConvertToRealVal(ref point.y);
                point.z = 0;
                points.Add(point);
            }
            return true;
        }

        /// <summary>
        /// Same conversion as ConvertLapDataToPoint3D, taking the length from the array. It always
        /// returns true.
        /// </summary>
        public static bool ConvertUshortDataToRealPoint3D(ushort[] data, int step, out List<Point3D> points)
        {
            points = new List<Point3D>();
            int dataSize = data.Length;
            int half = dataSize / 2;
            for (int i = 0; i < dataSize; i++)
            {
                Point3D point = new Point3D();
                point.x = (i - half) * step / 10.0;
                point.y = data[i];

                ConvertToRealVal(ref point.y);
                point.z = 0;
                points.Add(point);
            }
            return true;
        }

        /// <summary>
        /// Reverse of the fixed-constant ConvertToRealVal: (y + 200)·10 is subtracted from 4000. So
        /// y = 0 gives 2000 and y = -200 gives 4000. Both casts to ushort drop fractions.
        /// </summary>
        public static void ConvertToVirtualVal(ref double y)
        {
            float centerHeight = 200;
            ushort baseVal = 4000;
            ushort val;
            float yVal = (float)y;
            val = (ushort)((yVal + centerHeight) * 10.0f);
            val = (ushort)(baseVal - val);
            y = val;
        }

        #endregion

        /// <summary>
        /// Row count comes from dimension 0, and columns 0..2 become x, y and z.
        /// </summary>
        public static List<Point3D> ConvertDataToPoint3D(float[,] pointList)
        {
            int num = pointList.GetLength(0);
            List<Point3D> points = new List<Point3D>();
            for (int i = 0; i < num; i++ )
            {
                Point3D pt = new Point3D { x = pointList[i, 0], y = pointList[i, 1], z = pointList[i, 2] };
                points.Add(pt);
            }
            return points;
        }

        /// <summary>
        /// Keeps a point when at least 10 other points within 50 indices lie closer than 5 units in
        /// the x–y plane, and its y lies strictly between minValidHeight and maxValidHeight.
        /// Survivors are packed at the front of a fixed 1280-row array in input order. Returns
        /// false if nothing survives, and the array is then left all zeros.
        /// </summary>
        public static bool RemoveNoisePoints(float[,] originPoints, out float[,] filterPoints, float minValidHeight, float maxValidHeight, Log myLog)
        {
            int BOUNDING_BOX_SIZE = 50;
            float NOISE_BOUNDING_BOX_RADIUS = 5;
            int MIN_BOUNDING_BOX_POINT_NUM = 10;

            List<Point3D> pointList = ConvertDataToPoint3D(originPoints);
            const int num = 1280;
            filterPoints = new float[num, 3];
            int filterPtNum = 0;
            // Axis Y makes GetPointsDistance2D measure in the x–y plane, where y holds height.
            AxisType axis = AxisType.Y;
            for (int i = 0; i < pointList.Count; i++)
            {
                int neighbourNum = GetNeighbourPointNumByRadius(pointList, i, BOUNDING_BOX_SIZE, NOISE_BOUNDING_BOX_RADIUS, axis);                
                if (neighbourNum >= MIN_BOUNDING_BOX_POINT_NUM 
                    && pointList.ElementAt(i).y > minValidHeight 
                    && pointList.ElementAt(i).y < maxValidHeight)
                {
                    filterPoints[filterPtNum, 0] = (float)pointList.ElementAt(i).x;
                    filterPoints[filterPtNum, 1] = (float)pointList.ElementAt(i).y;
                    filterPoints[filterPtNum, 2] = (float)pointList.ElementAt(i).z;
                    filterPtNum++;
                }
            }
            
            // The padding below reads the last survivor, so it needs at least one.
            if (filterPtNum < 1)
            {
                return false;
            }

            // The removed count is taken from the fixed 1280 rows, not from the input's row count.
            myLog.DBP_Line("total remove noisy pt num:" + (num - filterPtNum).ToString() + ", remain:" + filterPtNum.ToString());

            if (filterPtNum < num)
            {
                //the other point duplicate the last valid point.
                for (int i = filterPtNum; i < num; i++)
                {
                    // Every row past the survivors repeats the last survivor, so the whole array
                    // holds survivor values instead of zeros.
                    filterPoints[i, 0] = filterPoints[filterPtNum - 1, 0];
                    filterPoints[i, 1] = filterPoints[filterPtNum - 1, 1];
                    filterPoints[i, 2] = filterPoints[filterPtNum - 1, 2];
                }
            }

            return true;
        }

        /// <summary>
        /// Resamples a profile into at most 125 + 125 encoded heights spaced step/10 apart in x,
        /// counted out from the sample where x crosses zero. The steps are: drop isolated and
        /// out-of-window points, find the zero crossing, walk left and then right, merging each
        /// side's bracketing pair. It then joins both sides left to right and trims each side to
        /// 125. dataResample must hold at least 250 entries. startPosX returns the x of the first
        /// sample in tenths of the x unit.
        /// </summary>
        public static bool ResampleEx(float[,] frameData0, ref ushort[] dataResample, ref ushort dataResampleNum, ushort step, ref short startPosX, int sensorRange, float centerHeight, bool revertHeight, Log myLog)
        {
            int num = frameData0.GetLength(0);
            int oriPosition = 0;//原点位置
            int tempLeftStart, tempRightStart, i1, j1, k;
            int leftRange = 0, rightRange = 0;           
            int cutStartPos = 3;
            int cutEndPos = num - cutStartPos;
            float tempPositionX, distance;
            // range is 2·sensorRange. It is the offset that lifts the signed height difference
            // above zero in the ushort encoding.
            ushort range = (ushort)(sensorRange * 2);
            bool flag;
            int revertSign = revertHeight ? -1 : 1;

            ushort[] leftRange0 = new ushort[num];
            ushort[] rightRange0 = new ushort[num];
            ushort halfRange = 0;
            ushort DATA_RESAMPLE_MAX_LEN = 125;
            ushort[] frameData1 = new ushort[num];

            myLog.DBP("去噪点");
            float[,] filterFrameData0;
            // The height window is centerHeight ± (sensorRange + 10). The return value is not
            // checked: if nothing survives, the array is all zeros, the first pair below matches
            // at index 0, and the origin check then rejects it.
            RemoveNoisePoints(frameData0, out filterFrameData0, centerHeight - sensorRange - 10.0f, centerHeight + sensorRange + 10.0f, myLog);

            // The origin is the first index whose x is ≤ 0 while the next x is ≥ 0.
            for (i1 = 0; i1 < num - 1; i1++)
            {
                if (0 >= filterFrameData0[i1, 0] && 0 <= filterFrameData0[i1 + 1, 0])
                {
                    oriPosition = i1;
                    break;
                }
            }
            // An index of 0 means either no crossing was found or it fell on the first pair. An
            // origin within 3 samples of either end is rejected as well.
            if (oriPosition == 0 || oriPosition >= cutEndPos || oriPosition <= cutStartPos)
            {
                myLog.DBP("[WARNING!!!]:数据没有原点!!! \r\n");
                return false;
            } 
            myLog.DBP("原点位置{0}\r\n", oriPosition);

            myLog.DBP("重采样");
            //重采样处理
            dataResampleNum = 0;
            // The left walk starts at the origin's own x, so the origin sample becomes the first
            // left entry. At most oriPosition samples are taken on this side.
            tempPositionX = filterFrameData0[oriPosition, 0];
            tempLeftStart = oriPosition;
            tempRightStart = oriPosition;
            leftRange = oriPosition;    
            rightRange = num - oriPosition - 1;            
            for (j1 = 0; j1 < leftRange; j1++)
            {
                flag = false;
                // Each lookup scans down from the origin again, because tempLeftStart is never
                // moved. It looks for the pair whose x values bracket the target x.
                for (k = tempLeftStart; k > 0; k--)
                {
                    if (tempPositionX <= filterFrameData0[k, 0] && tempPositionX >= filterFrameData0[k - 1, 0])
                    {
                        // The smaller y of the bracketing pair is used. A height outside
                        // centerHeight ± sensorRange is replaced by centerHeight + sensorRange.
                        distance = Math.Min(filterFrameData0[k, 1], filterFrameData0[k - 1, 1]);
                        if (distance > centerHeight + sensorRange || distance < centerHeight - sensorRange)
                        {
                            distance = centerHeight + sensorRange;
                        }
                        // Encoding example with centerHeight 200 and sensorRange 100: d = 250
                        // gives (50 + 200)·10 = 2500. A clamped d = 300 gives 3000, or 1000 when
                        // revertHeight flips the sign.
                        leftRange0[j1] = (ushort)((revertSign * (distance - centerHeight) + range) * 10);
                        tempPositionX -= step / 10.0f;
                        flag = true;
                        break;
                    }
                }
                if (flag == false)
                {
                    // The first target x with no bracketing pair ends the side. leftRange becomes
                    // the number of samples collected.
                    leftRange = j1;
                    break;
                }
                
            }
            // The right walk starts one step past the origin, so the origin sample appears only
            // once, on the left.
            tempPositionX = filterFrameData0[oriPosition, 0] + step / 10.0f;
            for (j1 = 0; j1 < rightRange; j1++)
            {
                flag = false;
                for (k = tempRightStart; k < num - 1; k++)
                {
                    if (tempPositionX >= filterFrameData0[k, 0] && tempPositionX <= filterFrameData0[k + 1, 0])
                    {
                        distance = Math.Min(filterFrameData0[k, 1], filterFrameData0[k + 1, 1]);
                        if (distance > centerHeight + sensorRange || distance < centerHeight - sensorRange)
                        {
                            distance = centerHeight + sensorRange;
                        }
                        rightRange0[j1] = (ushort)((revertSign * (distance - centerHeight) + range) * 10);
                        tempPositionX += step / 10.0f;
                        flag = true;
                        break;
                    }
                }
                if (flag == false)
                {
                    rightRange = j1;
                    break;
                } 
            }

            //把左边及右边的数据整合在一起,从左到右
            for (k = 0; k < leftRange; k++)
            {
                // Left samples were collected outward from the origin and are reversed here, so
                // frameData1 runs left to right and the right samples start at index leftRange.
                frameData1[k] = leftRange0[leftRange - 1 - k];
            }
            for (k = 0; k < rightRange; k++)
            {
                frameData1[leftRange + k] = rightRange0[k];
            }
           
            halfRange = 0;
            // When more than 125 samples lie on the left, halfRange skips the outermost ones. With
            // leftRange 140, copying starts at frameData1[15], and the 125 samples nearest the
            // origin are kept.
            if (leftRange >= DATA_RESAMPLE_MAX_LEN)
            {
                halfRange = (ushort)(leftRange - DATA_RESAMPLE_MAX_LEN);
                leftRange = DATA_RESAMPLE_MAX_LEN;
            }
            // Capping rightRange drops the samples farthest to the right. They already sit after
            // the left block, so no offset is needed.
            if (rightRange >= DATA_RESAMPLE_MAX_LEN)
            {
                rightRange = DATA_RESAMPLE_MAX_LEN;
            }
            // The first sample lies leftRange steps of step/10 left of the origin, so in tenths
            // its x is -leftRange·step. For leftRange 125 and step 5 that is -625.
            startPosX = (short)(leftRange * step);
            startPosX = (short)(-startPosX);          
            dataResampleNum = (ushort)(leftRange + rightRange);

            // Because halfRange + leftRange equals the untrimmed left count, the copied right part
            // starts exactly at the first right sample.
            for (k = 0; k < (int)dataResampleNum; k++)
            {
                dataResample[k] = frameData1[(int)halfRange + k];
            }
            return true;
        }

        /// <summary>
        /// Keeps every sampleRate-th row from row 0 and rounds the row count down. For 10 rows and
        /// a rate of 3, rows 0, 3 and 6 are kept and row 9 is dropped. sampleRate must be positive,
        /// because zero makes the integer division throw.
        /// </summary>
        public static bool ResampleData(float[,] originData, int sampleRate, bool revertHeight, out float[,] resampledData)
        {
            int dataNum = originData.GetLength(0);
            int dataDim = originData.GetLength(1);
            int resampleDataNum = dataNum / sampleRate;
            resampledData = new float[resampleDataNum, dataDim];
            for (int i = 0; i < resampleDataNum; i++)
            {
                for (int j = 0; j < dataDim; j++)
                {
                    // With revertHeight, column 1 is negated in every kept row. The
                    // non-short-circuit & gives the same result as && for these bool operands.
                    if (j == 1 & revertHeight)
                    {
                        resampledData[i, j] = -1.0f * originData[i * sampleRate, j];
                    }
                    else
                    {
                        resampledData[i, j] = originData[i * sampleRate, j];
                    }
                }
            }

            return true;

        }
        /// <summary>
        /// Euclidean distance projected onto the chosen plane. Any selection other than XY, XZ or
        /// YZ uses all three coordinates.
        /// </summary>
        public static Double GetPointsDistance(Point3D pt1, Point3D pt2, AxisSelection axis)
        {
            if (axis == AxisSelection.XY)
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y));
            }
            else if (axis == AxisSelection.XZ)
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
            else if (axis == AxisSelection.YZ)
            {
                return Math.Sqrt((pt1.y - pt2.y) * (pt1.y - pt2.y) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
            else
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
        }

        /// <summary>
        /// Same distance for Point values. The XYZ branch and the fallback branch compute the same
        /// 3D distance.
        /// </summary>
        public static Double GetPointsDistance(Point pt1, Point pt2, AxisSelection axis)
        {
            if (axis == AxisSelection.XY)
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y));
            }
            else if (axis == AxisSelection.XZ)
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
            else if (axis == AxisSelection.YZ)
            {
                return Math.Sqrt((pt1.y - pt2.y) * (pt1.y - pt2.y) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
            else if (axis == AxisSelection.XYZ)
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
            else
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
        }

        /// <summary>
        /// Solves a·p + b·q + c = 0 for the requested coordinate. Given x, it returns -(a·x + c)/b.
        /// Given y or z as the base, it returns (-c - b·base)/a. For a = 1, b = -1, c = 2, x = 3
        /// gives 5. X→Z uses the same formula as X→Y, and axis pairs that are not handled return 0.
        /// </summary>
        public static Double GetPointOnLineByValue(Line line, AxisType baseAxis, AxisType targetAxis, double baseValue)
        {

            if (baseAxis == AxisType.X && targetAxis == AxisType.Y)
            {
                return (-1.0f * (line.a * baseValue + line.c)) / line.b;
            }
            else if (baseAxis == AxisType.X && targetAxis == AxisType.Z)
            {
                return (-1.0f * (line.a * baseValue + line.c)) / line.b;
            }
            else if (baseAxis == AxisType.Y && targetAxis == AxisType.X)
            {
                return (-1.0f * line.c - line.b * baseValue) / line.a;
            }
            else if (baseAxis == AxisType.Z && targetAxis == AxisType.Y)
            {
                return (-1.0f * line.c - line.b * baseValue) / line.a;
            }
            return 0.0;
        }

        /*
         * 获取以当前点为圆形，指定半径内点集中所有点坐标的圆心
         */
        public static Boolean GetCenterPointByRadius(List<Point3D> pointList, int pointIndex, Point3D currentPoint, float Radius, int direction, out Point3D centerPoint, AxisSelection axis)
        {
            // Walks away from pointIndex in one direction, lower indices for a negative direction
            // and higher otherwise, and stops at the first point farther than Radius from
            // currentPoint. Only the unbroken run is averaged into the two coordinates of the
            // chosen plane, and the third keeps its default. For x = 0, 1, 2, 5 on y = 0, starting
            // at index 0 with Radius 2.5 and walking upward, indices 1 and 2 are taken and x =
            // 1.5. Returns false when the first neighbour is already out of range or no neighbour
            // exists.
            centerPoint = new Point3D();
            Double avgX = 0;
            Double avgY = 0;
            int count = 0;
            if (direction < 0) //向坐标原点方向，point[index]面向下点个点集
            {
                for (int i = pointIndex - 1; i >= 0; i--)
                {
                    Double dist = GetPointsDistance(currentPoint, pointList.ElementAt(i), axis);
                    if(dist <= Radius)
                    {
                        if(axis == AxisSelection.XY)
                        {
                            avgX += pointList.ElementAt(i).x;
                            avgY += pointList.ElementAt(i).y;
                        }
                        else if(axis == AxisSelection.XZ)
                        {
                            avgX += pointList.ElementAt(i).x;
                            avgY += pointList.ElementAt(i).z;
                        }
                        else if(axis == AxisSelection.YZ)
                        {
                            avgX += pointList.ElementAt(i).y;
                            avgY += pointList.ElementAt(i).z;
                        }
                        count++;
                    }
                    else
                    {
                        break;
                    }
                }
                // With a selection other than XY, XZ or YZ, points are counted but not summed, so
                // centerPoint keeps its default coordinates.
                if(count > 0)
                {
                    if(axis == AxisSelection.XY)
                    {
                        centerPoint.x = avgX / count;
                        centerPoint.y = avgY / count;
                    }
                    else if (axis == AxisSelection.XZ)
                    {
                        centerPoint.x = avgX / count;
                        centerPoint.z = avgY / count;
                    } 
                    else if (axis == AxisSelection.YZ)
                    {
                        centerPoint.y = avgX / count;
                        centerPoint.z = avgY / count;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                for (int i = pointIndex + 1; i <= pointList.Count - 1; i++)
                {
                    Double dist = GetPointsDistance(currentPoint, pointList.ElementAt(i), axis);
                    if (dist <= Radius)
                    {
                        if (axis == AxisSelection.XY)
                        {
                            avgX += pointList.ElementAt(i).x;
                            avgY += pointList.ElementAt(i).y;
                        }
                        else if (axis == AxisSelection.XZ)
                        {
                            avgX += pointList.ElementAt(i).x;
                            avgY += pointList.ElementAt(i).z;
                        }
                        else if (axis == AxisSelection.YZ)
                        {
                            avgX += pointList.ElementAt(i).y;
                            avgY += pointList.ElementAt(i).z;
                        }
                        count++;
                    }
                    else
                    {
                        break;
                    }
                }
                if (count > 0)
                {
                    if (axis == AxisSelection.XY)
                    {
                        centerPoint.x = avgX / count;
                        centerPoint.y = avgY / count;
                    }
                    else if (axis == AxisSelection.XZ)
                    {
                        centerPoint.x = avgX / count;
                        centerPoint.z = avgY / count;
                    }
                    else if (axis == AxisSelection.YZ)
                    {
                        centerPoint.y = avgX / count;
                        centerPoint.z = avgY / count;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the dependent coordinate of wp to q = -(a/b)·p - c/b, which places wp on the line
        /// in the chosen plane. b must be nonzero. Any other selection leaves wp unchanged.
        /// </summary>
        public static void MovePointToLine(Point3D wp, AxisSelection axis, Line line)
        {
            if (axis == AxisSelection.XY)
            {
                wp.y = -line.a / line.b * wp.x - line.c / line.b;
            }
            else if (axis == AxisSelection.XZ)
            {
                wp.z = -line.a / line.b * wp.x - line.c / line.b;
            }
            else if (axis == AxisSelection.YZ)
            {
                wp.z = -line.a / line.b * wp.y - line.c / line.b;
            }
        }

        /// <summary>
        /// Standard rotation by angle radians about the origin, counterclockwise: (1, 0) at π/2
        /// gives (0, 1).
        /// </summary>
        public static void GetCounterClockwiseRotatedPoint(Double x, Double y, Double angle, out Double outX, out Double outY)
        {
            outX = x * Math.Cos(angle) - y * Math.Sin(angle);
            outY = y * Math.Cos(angle) + x * Math.Sin(angle);
        }

        /// <summary>
        /// Rotation in the opposite sense: (1, 0) at π/2 gives (0, -1).
        /// </summary>
        public static void GetClockwiseRotatedPoint(Double x, Double y, Double angle, out Double outX, out Double outY)
        {
            outX = x * Math.Cos(angle) + y * Math.Sin(angle);
            outY = y * Math.Cos(angle) - x * Math.Sin(angle);
        }

        /// <summary>
        /// Returns the direction angle of the segment in the x–y plane, from Atan, so it lies in
        /// (-π/2, π/2). Equal x values give π/2. Swapping the two points gives the same angle, so
        /// direction along the segment is not kept. For example, (0, 0) to (1, 1) gives π/4.
        /// </summary>
        public static Double GetSlopeByTwoPoints(Point3D startPoint, Point3D endPoint)
        {
            if(endPoint.x == startPoint.x)
            {
                return Math.PI / 2.0;
            }
            else
            {
                return Math.Atan((endPoint.y - startPoint.y) / (endPoint.x - startPoint.x));
            }
        }

        /// <summary>
        /// Same angle in the chosen plane, with the first named axis as the run. Equal run values
        /// give π/2, and an unhandled selection gives 0.
        /// </summary>
        public static Double GetSlopeByTwoPoints(Point3D startPoint, Point3D endPoint, AxisSelection axis)
        {
            if (axis == AxisSelection.XY)
            {
                if (endPoint.x == startPoint.x)
                {
                    return Math.PI / 2.0;
                }
                else
                {
                    return Math.Atan((endPoint.y - startPoint.y) / (endPoint.x - startPoint.x));
                }
            }
            else if (axis == AxisSelection.XZ)
            {
                if (endPoint.x == startPoint.x)
                {
                    return Math.PI / 2.0;
                }
                else
                {
                    return Math.Atan((endPoint.z - startPoint.z) / (endPoint.x - startPoint.x));
                }
            }
            else if (axis == AxisSelection.YZ)
            {
                if (endPoint.y == startPoint.y)
                {
                    return Math.PI / 2.0;
                }
                else
                {
                    return Math.Atan((endPoint.z - startPoint.z) / (endPoint.y - startPoint.y));
                }
            }
            else
            {
                return 0;
            }
        }

        //返回指定半径内的集合，不包括当前点，方向为调用方提供的方向
        public static List<Point3D> GetNeighbourPointsByRadius(List<Point3D> pointList, int pointIndex, int boundingBoxSize, float Radius, int direction, AxisSelection axis)
        {
            // Unlike GetCenterPointByRadius, the scan does not stop at a distant point. Every
            // point within boundingBoxSize indices on the requested side that lies strictly closer
            // than Radius is collected, nearest index first. A direction of 0 returns an empty
            // list.
            Point3D currentPoint = pointList.ElementAt(pointIndex);
            List<Point3D> ptList = new List<Point3D>();
            //计算面积上下界起始边界位置
            int bottomBound = Math.Max(pointIndex - boundingBoxSize, 0);
            int upperBound = Math.Min(pointIndex + boundingBoxSize, pointList.Count - 1);
            if (direction < 0)//向坐标原点方向，point[index]面向下点个点集
            {
                for (int i = pointIndex - 1; i >= bottomBound; --i)
                {
                    double distance = GetPointsDistance(currentPoint, pointList.ElementAt(i), axis);
                    if (distance < Radius)
                    {
                        ptList.Add(pointList.ElementAt(i));
                    }
                }
            }
            else if (direction > 0)//向坐标原点反方向，point[index]面向上点个点集
            {
                for (int i = pointIndex + 1; i <= upperBound; ++i)
                {
                    double distance = GetPointsDistance(currentPoint, pointList.ElementAt(i), axis);
                    
                    if (distance < Radius)
                    {
                        ptList.Add(pointList.ElementAt(i));
                    }
                }
            }
            return ptList;
        }

        /// <summary>
        /// Radians to degrees: π gives 180.
        /// </summary>
        public static Double Arc2Angle(Double arc)
        {
            return arc * 180.0 / Math.PI;
        }

        /// <summary>
        /// Degrees to radians: 180 gives π.
        /// </summary>
        public static Double Angle2Arc(Double angle)
        {
            return angle * Math.PI / 180;
        }
        
        /// <summary>
        /// The axis argument picks the plane. X and Y both measure in the x–y plane, Z (the
        /// default) measures in x–z, and any other value uses all three coordinates.
        /// </summary>
        public static Double GetPointsDistance2D(Point3D pt1, Point3D pt2, AxisType axis = AxisType.Z)
        {
            if (axis == AxisType.X)
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y));
            }
            else if (axis == AxisType.Y)
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y));
            }
            else if (axis == AxisType.Z)
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
            else
            {
                return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y) + (pt1.z - pt2.z) * (pt1.z - pt2.z));
            }
        }

        /// <summary>
        /// Counts the other points in the index window pointIndex ± boundingBoxSize, clamped to the
        /// list, that lie strictly closer than Radius. For index 3 with a window of 50 in a list of
        /// 10, indices 0..9 except 3 are tested, so the count is at most 9. The cost is
        /// proportional to the window, not to the list.
        /// </summary>
        public static int GetNeighbourPointNumByRadius(List<Point3D> pointList, int pointIndex, int boundingBoxSize, float Radius, AxisType axis)
        {
            Point3D currentPoint = pointList.ElementAt(pointIndex);
            int pointListNum = 0;
            //计算面积上下界起始边界位置
            int bottomBound = Math.Max(pointIndex - boundingBoxSize, 0);
            int upperBound = Math.Min(pointIndex + boundingBoxSize, pointList.Count - 1);

            //在BOUNDING_BOX范围内搜索
            for (int i = bottomBound; i <= upperBound; ++i)
            {
                if (i == pointIndex)//跳过中间点
                {
                    continue;
                }
                double distance = AlgCommon.GetPointsDistance2D(currentPoint, pointList.ElementAt(i), axis);
                if (distance < Radius)
                {
                    pointListNum++;
                }
            }
            return pointListNum;
        }

        public static void RemoveNoisePoints(List<Point3D> pointList, int startPtIndex, out List<Point3D> newPointList, int BOUNDING_BOX_SIZE, float NOISE_BOUNDING_BOX_RADIUS, int MIN_BOUNDING_BOX_POINT_NUM, AxisType axis, double minValue, double maxValue, bool checkValueRange)
        {
            // Up to three points from startPtIndex are kept without a neighbour test. Points after
            // them, up to but not including the last three in the list, must pass the neighbour
            // count. Points before startPtIndex and the final three are never added. For 20 points
            // starting at 0, points 0–2 are kept as they are, 3–16 are tested, and 17–19 are
            // dropped.
            newPointList = new List<Point3D>();
            int removeNum = 3;
            int endPtIndex = Math.Min(startPtIndex + removeNum, pointList.Count - 1);
            for (int i = 0; i < removeNum; i++)
            {
                if (startPtIndex + i < endPtIndex)
                {
                    // The value-range check applies only when axis is Y. Points with y outside
                    // minValue..maxValue are skipped in both loops.
                    if(checkValueRange)
                    {
                        if(axis == AxisType.Y)
                        {
                            if(pointList.ElementAt(startPtIndex + i).y < minValue || pointList.ElementAt(startPtIndex + i).y > maxValue)
                            {
                                continue;
                            }
                        }
                    }
                    Point3D wp = pointList.ElementAt(startPtIndex + i).Copy();
                    newPointList.Add(wp);
                }
            }

            int tailStartIndex = Math.Max(pointList.Count - removeNum, 0);

            for (int i = endPtIndex; i < tailStartIndex; i++)
            {
                if (checkValueRange)
                {
                    if (axis == AxisType.Y)
                    {
                        if (pointList.ElementAt(i).y < minValue || pointList.ElementAt(i).y > maxValue)
                        {
                            continue;
                        }
                    }
                }
                // Neighbours are counted over the whole input list, including points that are
                // themselves excluded from the output.
                int neighbourNum = GetNeighbourPointNumByRadius(pointList, i, BOUNDING_BOX_SIZE, NOISE_BOUNDING_BOX_RADIUS, axis);
                if (neighbourNum >= MIN_BOUNDING_BOX_POINT_NUM)
                {
                    Point3D wp = pointList.ElementAt(i).Copy();
                    int count = newPointList.Count;
                    if (count > 0)
                    {
                        newPointList.Add(wp);
                    }
                    else
                    {
                        newPointList.Add(wp);
                    }

                }
            }
        }

        /// <summary>
        /// Orthogonal least-squares line through the inclusive range in the chosen plane. p and q
        /// are the plane's first and second coordinates. The line passes through the centroid, and
        /// (a, b) is the unit eigenvector of the scatter matrix for the smaller eigenvalue, which
        /// is the line's normal. For (0, 1), (1, 3), (2, 5): the centroid is (1, 3), d11 = 2, d12 =
        /// 4, d22 = 8, D = 0, a ≈ 0.894, b ≈ -0.447, c ≈ 0.447, which is y = 2x + 1.
        /// </summary>
        public static void FitPointsToLine(List<Point3D> points, int startPointIndex, int endPointIndex, AxisSelection axis, out double a, out double b, out double c)  // 直线拟合
        {
            a = 0.0;
            b = 0.0;
            c = 0.0;
            double pavg = 0, qavg = 0, d11 = 0, d12 = 0, d22 = 0;
            int n = endPointIndex - startPointIndex + 1;
            //计算平均值
            for (int i = startPointIndex; i <= endPointIndex; i++)
            {
                if (axis == AxisSelection.XY)
                {
                    pavg += points.ElementAt(i).x;
                    qavg += points.ElementAt(i).y;
                }
                else if (axis == AxisSelection.XZ)
                {
                    pavg += points.ElementAt(i).x;
                    qavg += points.ElementAt(i).z;
                }
                else if (axis == AxisSelection.YZ)
                {
                    pavg += points.ElementAt(i).y;
                    qavg += points.ElementAt(i).z;
                }
            }
            pavg = pavg / n;
            qavg = qavg / n;

            for (int i = startPointIndex; i <= endPointIndex; i++)
            {
                double curX = 0;
                double curY = 0;
                if (axis == AxisSelection.XY)
                {
                    curX = points.ElementAt(i).x;
                    curY = points.ElementAt(i).y;
                }
                else if (axis == AxisSelection.XZ)
                {
                    curX = points.ElementAt(i).x;
                    curY = points.ElementAt(i).z;
                }
                else if (axis == AxisSelection.YZ)
                {
                    curX = points.ElementAt(i).y;
                    curY = points.ElementAt(i).z;
                }
                d11 += (curX - pavg) * (curX - pavg);  // pi平均数的平方和
                d12 += (curX - pavg) * (curY - qavg);  // （pi-q平均值） （q平均值-q平均值）的和
                d22 += (curY - qavg) * (curY - qavg);
            }
            // With no covariance, the wider spread decides the line. More spread in q gives the
            // vertical line p = pavg, more spread in p gives q = qavg, and equal spread (for
            // example a single point) gives all-zero coefficients.
            bool b1 = d12 == 0 && d11 < d22;//特殊情况
            bool b2 = d12 == 0 && d11 > d22;//特殊情况
            bool b3 = d12 == 0 && d11 == d22;
            if (b1)
            {
                a = 1.0;
                b = 0.0;
                c = -1 * pavg;
                return;
            }
            else if (b2)
            {
                a = 0.0;
                b = 1.0;
                c = -1 * qavg;
                return;
            }
            else if (b3)
            {
                a = 0.0;
                b = 0.0;
                c = 0.0;
                return;
            }

            // Smaller eigenvalue of [[d11, d12], [d12, d22]]. Its eigenvector is perpendicular to
            // the direction of greatest spread.
            double D = (d11 + d22 - Math.Sqrt((d11 - d22) * (d11 - d22) + 4 * d12 * d12)) / 2.0; //求解后得到的特征值

            double den = Math.Sqrt(d12 * d12 + (D - d11) * (D - d11));//中间值，用来做直线标准式方程时特征向量的分母（下面）
            // A near-zero den happens when d12 is tiny but not exactly zero. Nearly equal spreads
            // leave the zero coefficients; otherwise a vertical line through pavg is returned.
            if (Math.Abs(den) < 0.00001)
            {
                if (Math.Abs((d11 / d22) - 1) < 0.00001)
                {
                    return;
                }
                a = 1.0;
                b = 0.0;
                c = -pavg;
                return;
            }

            // Dividing by den makes a² + b² = 1, so |a·p + b·q + c| is a point's perpendicular
            // distance from the line.
            a = d12 / den;         //直线的标准式的方程系数
            b = (D - d11) / den;
            c = -a * pavg - b * qavg;

            return;
        }

        /// <summary>
        /// Returns the line's direction angle as Atan(-a/b). Vertical lines (b = 0) give π/2. The
        /// fitted y = 2x + 1 gives Atan(2) ≈ 1.107.
        /// </summary>
        public static double GetLineSlope(Line line)
        {
            if(line.b == 0)
            {
                return Math.PI/2.0;
            }
            else
            {
                return Math.Atan(-line.a / line.b);
            }
        }

        /// <summary>
        /// Rejects an empty list, a reversed range, or a start index past the end, and then returns
        /// false with a default line. startPoint and endPoint are the list's points at the range
        /// ends, not their projections onto the fitted line.
        /// </summary>
        public static Boolean FitPointsToLine(List<Point3D> pointList, int startPtIndex, int endPtIndex, AxisSelection axis, out Line line)
        {
            line = new Line();
            if (pointList.Count == 0 || endPtIndex < startPtIndex || startPtIndex >= pointList.Count)
                return false;
            AlgCommon.FitPointsToLine(pointList, startPtIndex, endPtIndex, axis, out line.a, out line.b, out line.c);
            line.slope = AlgCommon.GetLineSlope(line);
            line.startPoint = pointList.ElementAt(startPtIndex);
            line.endPoint = pointList.ElementAt(endPtIndex);
            return true;
        }

        /// <summary>
        /// Builds the line through two points in slope form k·p - q + c = 0, with c = q1 - k·p1,
        /// and does not normalise it. For (0, 1), (1, 3) this gives 2x - y + 1 = 0. Equal p values
        /// give the vertical line (1, 0, -p1). Selections other than XY and XZ leave newLine as it
        /// was constructed.
        /// </summary>
        public static void FitTwoPointsToLine(Point3D point1, Point3D point2, AxisSelection axis, out Line newLine)
        {
            newLine = new Line();
            if(axis == AxisSelection.XY)
            {
                if(point2.x - point1.x == 0)
                {
                    newLine.a = 1;
                    newLine.b = 0;
                    newLine.c = -point1.x;
                }
                else
                {
                    double k = (point2.y - point1.y) / (point2.x - point1.x);
                    newLine.a = k;
                    newLine.b = -1.0;
                    newLine.c = point1.y - newLine.a * point1.x;
                }
            }
            else if(axis == AxisSelection.XZ)
            {
                if (point2.x - point1.x == 0)
                {
                    newLine.a = 1;
                    newLine.b = 0;
                    newLine.c = -point1.x;
                }
                else
                {
                    double k = (point2.z - point1.z) / (point2.x - point1.x);
                    newLine.a = k;
                    newLine.b = -1.0;
                    newLine.c = point1.z - newLine.a * point1.x;
                }
            }
        }

        /// <summary>
        /// Solves the two line equations with Cramer's rule, using the divisor line2.a·line1.b -
        /// line1.a·line2.b. For 2x - y + 1 = 0 and x + y - 4 = 0 the divisor is -3, and the result
        /// is (1, 3). Parallel lines make the divisor zero, so the double division gives infinities
        /// or NaN. The coordinate outside the plane is set to 0.
        /// </summary>
        public static Point3D GetLinesIntersectionPoint(Line line1, Line line2, AxisSelection axis)
        {
            Point3D intersection = new Point3D();
            if(axis == AxisSelection.XY)
            {
                intersection.x = (line2.b * line1.c - line1.b * line2.c) / (line2.a * line1.b - line1.a * line2.b);
                intersection.y = (line1.a * line2.c - line2.a * line1.c) / (line2.a * line1.b - line1.a * line2.b);
                intersection.z = 0;
            }
            else if(axis == AxisSelection.XZ)
            {
                intersection.x = (line2.b * line1.c - line1.b * line2.c) / (line2.a * line1.b - line1.a * line2.b);
                intersection.z = (line1.a * line2.c - line2.a * line1.c) / (line2.a * line1.b - line1.a * line2.b);
                intersection.y = 0;
            }
            else if(axis == AxisSelection.YZ)
            {
                intersection.x = 0;
                intersection.y = (line2.b * line1.c - line1.b * line2.c) / (line2.a * line1.b - line1.a * line2.b);
                intersection.z = (line1.a * line2.c - line2.a * line1.c) / (line2.a * line1.b - line1.a * line2.b);
            }

            return intersection;
        }

        /// <summary>
        /// Uses the same formulas as GetClockwiseRotatedPoint, so (1, 0) at π/2 gives (0, -1).
        /// </summary>
        public static void GetAntiClockwiseRotatedValues(double x, double y, double angleArc, out double x1, out double y1)
        {
            x1 = x * Math.Cos(angleArc) + y * Math.Sin(angleArc);
            y1 = y * Math.Cos(angleArc) - x * Math.Sin(angleArc);
        }

    }
}

/*
 * Holds double-precision points with fit and angle data, integer codes for knee-point kinds, and a
 * line record kept both in ax + by + c = 0 form and as slope, height, sample count, length and end
 * points.
 */
namespace Galrovo.Platform
{
    public class Point3D
    {
        public int index;
        public double x;
        public double y;
        public double z;

        public double frontAngle;
        public double backAngle;
        public double curveAngle;
        public double slopeAngle;       // 最小二乘拟合斜率角度
        public Line leftLine;           // 左侧拟合直线
        public Line rightLine;          // 右侧拟合直线

        // 1 - 第一种拐点，搭接平台分割间隙端点
        // 2 - 第二种拐点，角接立板直线与弧线分割拐点
        // 3 - 第三种拐点，角接立板弧线拐点
        // 4 - 第四种拐点，搭接平台高度分割间隙拐点
        // 5 - 第五种拐点，角接平台高度分割间隙拐点
        public int kneeType = 0;

        public bool hasPointLoss = false;

        public override string ToString()
        {
            // Prints one decimal per coordinate, so (1.26, 2, 3) prints as 1.3,2.0,3.0.
            return this.x.ToString("F1") + "," + this.y.ToString("F1") + "," + this.z.ToString("F1");
        }

        /// <summary>
        /// The copy carries only the coordinates and the front, back and curve angles; index, slope
        /// angle, the fitted lines, kneeType and hasPointLoss keep their defaults.
        /// </summary>
        public Point3D Copy()
        {
            Point3D pt = new Point3D();
            pt.x = this.x;
            pt.y = this.y;
            pt.z = this.z;
            pt.frontAngle = this.frontAngle;
            pt.backAngle = this.backAngle;
            pt.curveAngle = this.curveAngle;
            return pt;

        }

    }

    /// <summary>
    /// Constants 1 to 5 match the kneeType codes on Point3D; a new point's kneeType of 0 matches
    /// none of them.
    /// </summary>
    public class KneePointType
    {
        // 第一种拐点，搭接平台分割间隙端点
        public const int LapPlatformEnd = 1;
        // 第二种拐点，角接立板直线与弧线分割拐点
        public const int CornerCurvePeak = 2;
        // 第三种拐点，角接立板弧线拐点
        public const int CornerLineCross = 3;
        // 第四种拐点，搭接平台高度分割间隙拐点
        public const int LapPlatformHeight = 4;
        // 第五种拐点，角接平台高度分割间隙拐点
        public const int CornerPlatformHeight = 5;
    }

    /// <summary>
    /// 直线数据结构体
    /// 直线表达式：  ax + by + c = 0
    /// </summary>
    public class Line
    {
        public double p;
        public double theta;
        public Point3D startPoint;
        public Point3D endPoint;

        /// <summary>
        /// A new line counts as a Normal line in the XY plane until these are set.
        /// </summary>
        public LineType lineType = LineType.Normal;
        public AxisSelection axis = AxisSelection.XY;

        /// <summary>
        /// 直线表达式  ax + by + c = 0
        /// </summary>
        public double a = 0;
        /// <summary>
        /// 直线表达式  ax + by + c = 0
        /// </summary>
        public double b = 0;
        /// <summary>
        /// 直线表达式  ax + by + c = 0
        /// </summary>
        public double c = 0;

        /// <summary>
        /// 直线斜率
        /// </summary>
        public double slope;
        /// <summary>
        /// 直线高度，（XZ平面特征）
        /// </summary>
        public double height = 0;
        /// <summary>
        /// 直线的样本数据量
        /// </summary>
        public int pointNum = 0;
        /// <summary>
        /// 直线的长度
        /// </summary>
        public double length = 0;

        public override string ToString()
        {
            // Prints a, b, c, slope and height with two decimals; theta, the end points, pointNum
            // and length are left out.
            return "(" + this.a.ToString("F2") + "," + this.b.ToString("F2") + "," + this.c.ToString("F2") + "," + this.slope.ToString("F2") + "," + this.height.ToString("F2") + ")";
        }
    }
}

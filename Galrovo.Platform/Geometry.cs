/*
 * Plain geometry holders with public fields: float points with an id, a CP point, a box given by
 * its minimum corner and sizes, and an edge joining two points.
 */
namespace Galrovo.Platform
{
    public enum AxisSelection
    {
        XY,
        YZ,
        XZ,
        XYZ
    }

    public enum LineType
    {
        Normal = 1,
        Hough = 2
    }

    public class Point
    {
        public int id;
        public float x;
        public float y;
        public float z;

        public override string ToString()
        {
         // Coordinates are rounded to whole numbers, so id 3 at (1.6, 2.4, 0) prints as 3:(2,2,0).
         return id.ToString() + ":(" + x.ToString("F0") + "," + y.ToString("F0") + "," + z.ToString("F0") + ")";
        }

        public Point()
        {

        }

        public Point(int idx, float x, float y, float z)
        {
            this.id = idx;
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Returns a separate Point with the same id and coordinates, so later changes to either
        /// one don't reach the other.
        /// </summary>
        public Point copy()
        {
            Point newPoint = new Point(this.id, this.x, this.y, this.z);
            return newPoint;
        }
    }

    public class CP
    {
        public int idx;
        public float x;
        public float y;
        public float z;
    }

    public class Cube
    {
        public int id;
        public float sizeX;
        public float sizeY;
        public float sizeZ;
        public float minX;
        public float minY;
        public float minZ;
    }


    /// <summary>
    /// 焊缝长度
    /// </summary>
    public class Edge
    {
        public int id;
        public Point startPt;
        public Point endPt;
        public float length;

        public Edge()
        {
            // Both ends start as fresh points so ToString works on a new edge; length stays 0
            // until a caller sets it, as it is not derived from the points here.
            this.startPt = new Point();
            this.endPt = new Point();
            this.length = 0;
        }

        public override string ToString()
        {
            return id.ToString() + "," + startPt.ToString() + " - " + endPt.ToString();
        }
    }
}

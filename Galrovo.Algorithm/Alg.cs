/*
 * Holds the data passed through a scan-recognition step. ScanPose describes a scan direction with
 * integer offsets and rotations. Node bundles a pose with path types, reference ids, two algorithm
 * configs, coordinates and retry and move settings. ScanResult holds a recognized point, its end
 * points and a Node. Alg is the abstract entry whose Find fills a ScanResult passed by reference,
 * takes a Log also by reference and reports success as a bool.
 */
using Galrovo.MotionMidware;
using Galrovo.Platform;

namespace Galrovo.Algorithm
{
    public struct ScanPose
    {
        public int id;
        public AxisType scanDir;
        public bool isPositive;
        public int dx;
        public int dy;
        public int dz;
        public int rx;
        public int ry;
        public int rz;

        public override string ToString()
        {

            return "id: " + id + ", "
                + "scanDir: " + scanDir + ", "
                + "isPositive: " + isPositive + ", "
                + "dx: " + dx + ", "
                + "dy: " + dy + ", "
                + "dz: " + dz + ", "
                + "rx: " + rx + ", "
                + "ry: " + ry + ", "
                + "rz: " + rz;
        }
    }

    public class Node
    {
        public int id;
        /// <summary>
        /// recogNum starts at 1, unlike the other numeric fields, which start at 0.
        /// </summary>
        public int recogNum = 1;
        public Galrovo.Algorithm.ScanPose scanPose;
        public Galrovo.Platform.PathType type;
        public ScanType scanType;
        public Galrovo.Platform.Point offSet;
        public Galrovo.MotionMidware.Coord coord;
        public int refID;
        public AlgCfg algCfg;
        public Galrovo.Platform.PathType type2;
        public int refID2;
        public AlgCfg algCfg2;
        public Galrovo.MotionMidware.Coord coord2;
        public int retryTimes;
        public Galrovo.MotionMidware.AxisType moveDir;
        public int moveDis;
        public bool enable;

        /// <summary>
        /// Only offSet is allocated here; algCfg and algCfg2 stay null until assigned.
        /// </summary>
        public Node()
        {
            offSet = new Point();
        }

        public override string ToString()
        {
            return id + "," + coord;
        }
    }

    public class ScanResult
    {
        public int id;
        public Galrovo.Platform.Point recPt;
        public Galrovo.Platform.PathType pathType;
        public int refID;
        public Galrovo.Algorithm.Node node;
        public Galrovo.MotionMidware.Coord scanPos;
        public Galrovo.MotionMidware.Coord tcpAbsPos;
        public Galrovo.Platform.GrooveType grooveType;
        public AlgLapFuncType funcType;
        public Point leftEndPt;
        public Point rightEndPt;

        /// <summary>
        /// A new ScanResult always carries a fresh Node, so result.node.recogNum is 1 until
        /// changed.
        /// </summary>
        public ScanResult()
        {
            recPt = new Point();
            node = new Node();
            leftEndPt = new Point();
            rightEndPt = new Point();
        }

        public override string ToString()
        {
            return recPt.id + ": " + recPt.x + "," + recPt.y + "," + recPt.z;
        }
    }

    public abstract class Alg
    {
        /// <summary>
        /// data and algcfg are untyped, so each implementation must cast them to the types it
        /// expects.
        /// </summary>
        public abstract bool Find(object data, object algcfg, ref ScanResult result, RecogPosition recogPos, ref Galrovo.Platform.Log log);

    }

    public class AlgCfg
    {
        public Galrovo.Platform.GrooveType grooveType;
    }

}

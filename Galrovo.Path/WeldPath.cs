/*
 * Loads a workpiece's stored weld paths and weld points through a per-device storage object and
 * builds Path objects from them. Each Path carries start and end coordinates, CP points and a
 * typed weld parameter set. The other methods then correct those paths with measured data.
 * Corrections come from per-point offsets or actual points looked up by point id, or from scan
 * results: each scan's recognised point is added to its scan position and fitted to lines in the
 * XY and XZ planes. The edge helpers remap axes so the chosen extension axis becomes the fit's
 * first coordinate, then read the other two coordinates off the fitted lines. getBasePath is the
 * shared loader: getActualPath, getActualPathByPoints and the Node overload of Generate each call
 * it again, and turn a null result into PATH_NO_BASIC_PATH.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;

namespace Galrovo.Path
{
    /// <summary>
    /// Abstract base that holds one device's storage and log plus the workpiece settings wpType,
    /// edgeNum and scanNum, which getPointEdges checks against. Both Generate overloads are
    /// virtual, so a derived type can supply its own generation step.
    /// </summary>
    public abstract class WeldPath : Galrovo.Path.Path
    {
        /// <summary>
        /// One corrected point produced by the Node overload of Generate. nodeId takes the base
        /// path's pathId, and coord takes the base start coordinate shifted by the matching scan
        /// result.
        /// </summary>
        public class Node
        {
            public int nodeId;
            public Platform.PathType pathType;
            public MotionMidware.Coord coord;
        }

        /// <summary>
        /// Binds the object to one device: storage and log are both created from devID. Every
        /// loader below reads through myStorage and writes progress through myLog, so both must
        /// exist before any other method runs.
        /// </summary>
        public WeldPath(int devID)
        {
            this.devID = devID;
            myStorage = ParaStorage.StorageFactory.getStorage(devID);
            myLog = new Platform.Log(devID);
        }

        /// <summary>
        /// Settings shared by all weld motions. Each subclass sets moveType in its constructor, so
        /// the object's moveType follows the class that getBasePath picked, not the raw stored
        /// value.
        /// </summary>
        public abstract class WeldParam
        {
            public Platform.MoveType moveType;
            public int weldSpeed;
            public float weldAmp;
            public float weldVol;
            public int fireOnTime;
            public int fireOffTime;

            /// <summary>
            /// Joins the six shared settings with commas in declaration order. For example, a
            /// straight parameter with speed 10, amp 120, vol 18 and fire times 200 and 300 prints
            /// as STRAIGHT,10,120,18,200,300. getBasePath writes this text to its log lines.
            /// </summary>
            public override string ToString()
            {
                return moveType.ToString() + "," + weldSpeed.ToString() + "," +
                    weldAmp.ToString() + "," + weldVol.ToString() + "," + fireOnTime.ToString() + "," + fireOffTime.ToString();
            }
        }

        /// <summary>
        /// Straight motion adds no fields of its own. It is the only motion for which getBasePath
        /// fills weldSpeed, from the Speed key.
        /// </summary>
        public class StraightWeldParam : WeldParam
        {


            public StraightWeldParam() : base()
            {
                moveType = Platform.MoveType.STRAIGHT;
            }


        }

        /// <summary>
        /// Swing motion. getBasePath fills the four sw fields from their own keys and leaves
        /// weldSpeed at its default of 0; the swing speed goes into swSpeed instead.
        /// </summary>
        public class SwingWeldParam : WeldParam
        {
            /// <summary>
            /// 摆动范围
            /// </summary>
            public int swRange;// 摆动范围
            /// <summary>
            /// 摆动间距
            /// </summary>
            public int swInterval;// 摆动间距
            /// <summary>
            /// 摆动角度
            /// </summary>
            public int swAngle;// 摆动角度
            /// <summary>
            /// 摆动速度
            /// </summary>
            public int swSpeed;// 摆动速度

            public SwingWeldParam() : base()
            {
                moveType = Platform.MoveType.SWING;
            }

            /// <summary>
            /// Appends only swRange to the shared text, so swInterval, swAngle and swSpeed do not
            /// appear in the log line.
            /// </summary>
            public override string ToString()
            {
                return base.ToString() + "," + swRange.ToString();
            }
        }

        /// <summary>
        /// Back-and-forth motion. getBasePath fills the four bf fields and leaves weldSpeed at 0.
        /// </summary>
        public class BackForthWeldParam : WeldParam
        {
            /// <summary>
            /// 往焊距离
            /// </summary>
            public int bfFwDis;// 往焊距离
            /// <summary>
            /// 往焊速度
            /// </summary>
            public int bfFwdSpeed;// 往焊速度
            /// <summary>
            /// 回退距离
            /// </summary>
            public int bfRevDis;// 回退距离
            /// <summary>
            /// 回退速度
            /// </summary>
            public int bfRevSpeed;// 回退速度

            public BackForthWeldParam() : base()
            {
                moveType = Platform.MoveType.BACK_FORTH;
            }

            /// <summary>
            /// Appends only bfFwDis to the shared text; the other three bf fields stay out of the
            /// log line.
            /// </summary>
            public override string ToString()
            {
                return base.ToString() + "," + bfFwDis.ToString();
            }
        }

        /// <summary>
        /// Build-up motion with nine stw fields. stwWaveAxis is stored as an integer and cast to
        /// AxisType when loaded.
        /// </summary>
        public class BuildUpWeldParam : WeldParam
        {
            /// <summary>
            /// 往焊距离
            /// </summary>
            public int stwFwDis;// 往焊距离
            /// <summary>
            /// 往焊速度
            /// </summary>
            public int stwFwSpeed;// 往焊速度
            /// <summary>
            /// 回退距离
            /// </summary>
            public int stwRevDis;// 回退距离
            /// <summary>
            /// 回退速度
            /// </summary>
            public int stwRevSpeed;// 回退速度
            /// <summary>
            /// 停留时间
            /// </summary>
            public int stwHoldTime;// 停留时间
            /// <summary>
            /// 焊枪停留时间
            /// </summary>
            public int stwStopTime;// 焊枪停留时间
            /// <summary>
            /// 摆动方向
            /// </summary>
            public MotionMidware.AxisType stwWaveAxis; // 摆动方向
            /// <summary>
            /// 摆动范围
            /// </summary>
            public int stwWaveRange; // 摆动范围
            /// <summary>
            /// 摆动速度
            /// </summary>
            public int stwWaveSpeed; // 摆动速度

            public BuildUpWeldParam() : base()
            {
                moveType = Platform.MoveType.BUILD_UP;
            }

            /// <summary>
            /// Appends only stwFwDis to the shared text, so the remaining eight stw fields are not
            /// logged.
            /// </summary>
            public override string ToString()
            {
                return base.ToString() + "," + stwFwDis.ToString();
            }
        }

        /// <summary>
        /// One weld path of a workpiece as getBasePath builds it. refID names an edge or a point
        /// depending on pathType. startCoord and endCoord hold position plus rx, ry and rz angles,
        /// and startCP and endCP hold the CP record's start and end points.
        /// </summary>
        public class Path
        {
            public int groupID;
            public int wpID;
            public int pathId;
            public int dir = 1;//1:正向, 0:反向. 
            public Platform.PathType pathType;
            public int refID;
            public bool enable;
            public MotionMidware.Coord startCoord;
            public MotionMidware.Coord endCoord;
            public Platform.Point startCP;
            public Platform.Point endCP;
            public WeldParam weldParam;

            /// <summary>
            /// Creates both CP points so the loaders can assign their fields directly.
            /// </summary>
            public Path()
            {
                startCP = new Platform.Point();
                endCP = new Platform.Point();
            }

            /// <summary>
            /// Builds a one-line description for the log. It calls weldParam.ToString, so weldParam
            /// must be set; getBasePath sets it for every move type, including unknown ones.
            /// </summary>
            public override string ToString()
            {
                return pathId.ToString()
                    + "- "
                    + refID.ToString()
                    + ": "
                    + startCoord.ToString()
                    + " -> "
                    + endCoord.ToString()
                    + ","
                    + weldParam.ToString()
                    + "," + enable.ToString()
                    + ",CP: " + startCP.ToString()
                    + " - " + endCP.ToString();
            }

            /// <summary>
            /// Field-by-field copy. Coordinates and CP points go through their own copy methods,
            /// but weldParam is assigned by reference. The copy and the original therefore hold the
            /// same WeldParam object, and a change to its fields shows in both.
            /// </summary>
            public Path copy()
            {
                Path path = new Path();
                path.groupID = this.groupID;
                path.wpID = this.wpID;
                path.pathId = this.pathId;
                path.pathType = this.pathType;
                path.refID = this.refID;
                path.enable = this.enable;
                path.dir = this.dir;
                path.startCoord = this.startCoord.copy();
                path.endCoord = this.endCoord.copy();
                path.startCP = this.startCP.copy();
                path.endCP = this.endCP.copy();
                path.weldParam = this.weldParam;
                return path;
            }
        }

        /// <summary>
        /// Workpiece type. Here it is only used to name the workpiece in getPointEdges' log line.
        /// </summary>
        public Platform.WPType wpType;
        /// <summary>
        /// Minimum number of edges getPointEdges requires before it reports SUCCESS.
        /// </summary>
        public int edgeNum;
        /// <summary>
        /// Minimum number of scan results getPointEdges requires. This check runs before the
        /// edge-count check.
        /// </summary>
        public int scanNum;
        public const int MAX_PATH_POINTS_DEVIATION = 200;
        /// <summary>
        /// Returns the weld path records sorted by their PathId, with at most one record per id. It
        /// works in two passes over the list instead of sorting: the first pass finds the largest
        /// id, the second collects records id by id.
        /// </summary>
        private List<Dictionary<string, object>> GetOrderPath(List<Dictionary<string, object>> originPaths)
        {
            List<Dictionary<string, object>> orderResults = new List<Dictionary<string, object>>();
            int count = 1;
            // Finds the largest PathId, starting from 1. An empty list, or ids all below 1, leave
            // count at 1, so the second pass finds nothing and returns an empty list.
            for (int i = 1; i <= originPaths.Count; i++)
            {
                foreach (var res in originPaths)
                {
                    // A missing PathId key or non-numeric text throws here. getBasePath's catch
                    // turns that into a null result.
                    int pathId = int.Parse(res["PathId"].ToString());
                    if (pathId > count)
                    {
                        count = pathId;
                    }
                }
            }

            // Walks ids 1 to count and takes the first record with each id. Missing ids are
            // skipped, a repeated id keeps only its first record, and ids below 1 are dropped. For
            // ids 3, 1, 3, 5 the result holds the records with ids 1, 3 (the first one) and 5, in
            // that order.
            for (int i = 1; i <= count; i++)
            {
                foreach (var res in originPaths)
                {
                    int pathId = int.Parse(res["PathId"].ToString());
                    if (pathId == i)
                    {
                        orderResults.Add(res);
                        break;
                    }
                }
            }

            return orderResults;
        }

        /// <summary>
        /// Same two-pass ordering as GetOrderPath, keyed on PtID. When the ids run 1 to n without
        /// gaps, the point with id k ends up at index k-1, which is the layout the id-1 lookups in
        /// getActualPath and getActualPathByPoints expect.
        /// </summary>
        private List<Dictionary<string, object>> GetOrderPoints(List<Dictionary<string, object>> originPoints)
        {
            myLog.DBP_Line("order points:");
            List<Dictionary<string, object>> orderResults = new List<Dictionary<string, object>>();
            int count = 1;
            for (int i = 1; i <= originPoints.Count; i++)
            {
                foreach (var res in originPoints)
                {
                    // Throws on a missing or non-numeric PtID; getPoints' catch reports that as a
                    // null list.
                    int ptId = int.Parse(res["PtID"].ToString());
                    if (ptId > count)
                    {
                        count = ptId;
                    }
                }
            }

            for (int i = 1; i <= count; i++)
            {
                foreach (var res in originPoints)
                {
                    int ptId = int.Parse(res["PtID"].ToString());
                    if (ptId == i)
                    {
                        orderResults.Add(res);
                        break;
                    }
                }
            }

            return orderResults;
        }

        /// <summary>
        /// Loads every stored path of the group and workpiece in PathId order. For each path it
        /// reads the weld parameters for its move type, then the coordinates and CP points for its
        /// path type. Any exception on the way makes the whole call return null rather than a
        /// partial list.
        /// </summary>
        public List<Path> getBasePath(int groupID, int wpID)
        {
            try
            {
                List<Path> paths = new List<Path>();
                // Storage returns raw key/value records, so every field below is read by key and
                // parsed from its text form.
                List<Dictionary<string, object>> results = myStorage.LoadAllWeldPaths(groupID, wpID);
                var orderResults = GetOrderPath(results);

                foreach (var res in orderResults)
                {
                    Path path = new Path();
                    path.groupID = groupID;
                    path.wpID = wpID;
                    // PathId, PathDir, MvType, PathType and RefID have no default. If one is
                    // missing, the dictionary indexer throws and the method returns null.
                    path.pathId = int.Parse(res["PathId"].ToString());
                    path.dir = int.Parse(res["PathDir"].ToString());
                    // Enable is true only when the key exists and its value unboxes to true. A
                    // value stored as anything other than a bool throws on the cast.
                    path.enable = res.ContainsKey("Enable") && (bool)(res["Enable"]) == true;
                    // The stored integer selects which WeldParam subclass is created. Its settings
                    // are read in the switch below.
                    Platform.MoveType type = (Platform.MoveType)int.Parse(res["MvType"].ToString());
                    WeldParam myWeldParam = null;
                    // Each setting falls back to 0 when its key is absent. Present values go
                    // through int.Parse, so text with a decimal part or non-digits throws and the
                    // method returns null. weldAmp and weldVol are float fields but only ever
                    // receive these integer values.
                    switch (type)
                    {
                        case Platform.MoveType.STRAIGHT:
                            StraightWeldParam straightWeldParam = new StraightWeldParam();
                            straightWeldParam.weldSpeed = !res.ContainsKey("Speed") ? 0 : int.Parse(res["Speed"].ToString());
                            straightWeldParam.weldAmp = !res.ContainsKey("Weldtage") ? 0 : int.Parse(res["Weldtage"].ToString());
                            straightWeldParam.weldVol = !res.ContainsKey("Weldent") ? 0 : int.Parse(res["Weldent"].ToString());
                            straightWeldParam.fireOnTime = !res.ContainsKey("FIRENOTime") ? 0 : int.Parse(res["FIRENOTime"].ToString());
                            straightWeldParam.fireOffTime = !res.ContainsKey("FIREOFFTime") ? 0 : int.Parse(res["FIREOFFTime"].ToString());
                            myLog.DBP_Line("get weld param: " + straightWeldParam.ToString());
                            path.weldParam = straightWeldParam;

                            break;
                        // Swing, back-and-forth and build-up do not read the Speed key, so their
                        // weldSpeed stays 0.
                        case Platform.MoveType.SWING:
                            SwingWeldParam swingWeldParam = new SwingWeldParam();
                            swingWeldParam.weldAmp = !res.ContainsKey("Weldtage") ? 0 : int.Parse(res["Weldtage"].ToString());
                            swingWeldParam.weldVol = !res.ContainsKey("Weldent") ? 0 : int.Parse(res["Weldent"].ToString());
                            swingWeldParam.fireOnTime = !res.ContainsKey("FIRENOTime") ? 0 : int.Parse(res["FIRENOTime"].ToString());
                            swingWeldParam.fireOffTime = !res.ContainsKey("FIREOFFTime") ? 0 : int.Parse(res["FIREOFFTime"].ToString());
                            swingWeldParam.swRange = !res.ContainsKey("SWlie") ? 0 : int.Parse(res["SWlie"].ToString());
                            swingWeldParam.swInterval = !res.ContainsKey("SWlies") ? 0 : int.Parse(res["SWlies"].ToString());
                            swingWeldParam.swAngle = !res.ContainsKey("SWinane") ? 0 : int.Parse(res["SWinane"].ToString());
                            swingWeldParam.swSpeed = !res.ContainsKey("Speeds") ? 0 : int.Parse(res["Speeds"].ToString());
                            myLog.DBP_Line("get weld param: " + swingWeldParam.ToString());
                            path.weldParam = swingWeldParam;

                            break;
                        case Platform.MoveType.BACK_FORTH:
                            BackForthWeldParam backForthWeldParam = new BackForthWeldParam();
                            backForthWeldParam.weldAmp = !res.ContainsKey("Weldtage") ? 0 : int.Parse(res["Weldtage"].ToString());
                            backForthWeldParam.weldVol = !res.ContainsKey("Weldent") ? 0 : int.Parse(res["Weldent"].ToString());
                            backForthWeldParam.fireOnTime = !res.ContainsKey("FIRENOTime") ? 0 : int.Parse(res["FIRENOTime"].ToString());
                            backForthWeldParam.fireOffTime = !res.ContainsKey("FIREOFFTime") ? 0 : int.Parse(res["FIREOFFTime"].ToString());
                            backForthWeldParam.bfFwDis = !res.ContainsKey("FoDiste") ? 0 : int.Parse(res["FoDiste"].ToString());
                            backForthWeldParam.bfFwdSpeed = !res.ContainsKey("FOrSpeed") ? 0 : int.Parse(res["FOrSpeed"].ToString());
                            backForthWeldParam.bfRevDis = !res.ContainsKey("Pulldisce") ? 0 : int.Parse(res["Pulldisce"].ToString());
                            backForthWeldParam.bfRevSpeed = !res.ContainsKey("Pullspd") ? 0 : int.Parse(res["Pullspd"].ToString());
                            myLog.DBP_Line("get weld param: " + backForthWeldParam.ToString());
                            path.weldParam = backForthWeldParam;
                            break;
                        case Platform.MoveType.BUILD_UP:

                            BuildUpWeldParam buildUpWeldParam = new BuildUpWeldParam();
                            buildUpWeldParam.weldAmp = !res.ContainsKey("Weldtage") ? 0 : int.Parse(res["Weldtage"].ToString());
                            buildUpWeldParam.weldVol = !res.ContainsKey("Weldent") ? 0 : int.Parse(res["Weldent"].ToString());
                            buildUpWeldParam.fireOnTime = !res.ContainsKey("FIRENOTime") ? 0 : int.Parse(res["FIRENOTime"].ToString());
                            buildUpWeldParam.fireOffTime = !res.ContainsKey("FIREOFFTime") ? 0 : int.Parse(res["FIREOFFTime"].ToString());
                            buildUpWeldParam.stwFwDis = !res.ContainsKey("Forwaes") ? 0 : int.Parse(res["Forwaes"].ToString());
                            buildUpWeldParam.stwFwSpeed = !res.ContainsKey("Forwds") ? 0 : int.Parse(res["Forwds"].ToString());
                            buildUpWeldParam.stwRevDis = !res.ContainsKey("Pulldisces") ? 0 : int.Parse(res["Pulldisces"].ToString());
                            buildUpWeldParam.stwRevSpeed = !res.ContainsKey("Pullspeed") ? 0 : int.Parse(res["Pullspeed"].ToString());
                            buildUpWeldParam.stwHoldTime = !res.ContainsKey("Holdtime") ? 0 : int.Parse(res["Holdtime"].ToString());
                            buildUpWeldParam.stwStopTime = !res.ContainsKey("STOPTime") ? 0 : int.Parse(res["STOPTime"].ToString());
                            // The integer is cast to AxisType without a range check. A missing
                            // WaveAxis key gives the enum value 0.
                            buildUpWeldParam.stwWaveAxis = (MotionMidware.AxisType)(!res.ContainsKey("WaveAxis") ? 0 : int.Parse(res["WaveAxis"].ToString()));
                            buildUpWeldParam.stwWaveRange = !res.ContainsKey("WaveRange") ? 0 : int.Parse(res["WaveRange"].ToString());
                            buildUpWeldParam.stwWaveSpeed = !res.ContainsKey("WaveSpeed") ? 0 : int.Parse(res["WaveSpeed"].ToString());
                            myLog.DBP_Line("get weld param: " + buildUpWeldParam.ToString());
                            path.weldParam = buildUpWeldParam;
                            break;
                        // Any MvType outside the four cases is loaded as a straight path. The
                        // object's moveType then reads STRAIGHT even though the stored value was
                        // different.
                        default:
                            StraightWeldParam straightWeldParam1 = new StraightWeldParam();
                            straightWeldParam1.weldSpeed = !res.ContainsKey("Speed") ? 0 : int.Parse(res["Speed"].ToString());
                            straightWeldParam1.weldAmp = !res.ContainsKey("Weldtage") ? 0 : int.Parse(res["Weldtage"].ToString());
                            straightWeldParam1.weldVol = !res.ContainsKey("Weldent") ? 0 : int.Parse(res["Weldent"].ToString());
                            straightWeldParam1.fireOnTime = !res.ContainsKey("FIRENOTime") ? 0 : int.Parse(res["FIRENOTime"].ToString());
                            straightWeldParam1.fireOffTime = !res.ContainsKey("FIREOFFTime") ? 0 : int.Parse(res["FIREOFFTime"].ToString());
                            myLog.DBP_Line("get weld param: " + straightWeldParam1.ToString());
                            path.weldParam = straightWeldParam1;
                            break;
                    }
                    // PathType decides which coordinate branch runs below, and RefID is the edge
                    // or point id that branch looks up.
                    path.pathType = (Platform.PathType)int.Parse(res["PathType"].ToString());
                    int refId = int.Parse(res["RefID"].ToString());
                    path.refID = refId;
                    // One CP record per path, keyed by pathId. It supplies the start and end
                    // angles (StAg*, EdAg*) and the CP start and end points for both branches.
                    var CP = myStorage.LoadCP(groupID, wpID, path.pathId);
                    // For an edge, refId is an edge id. The edge record gives the start and end
                    // point ids, and each point is loaded separately for x, y and z. The point ids
                    // go into startCoord.id and endCoord.id, which getActualPath and
                    // getActualPathByPoints later use as list indexes minus one.
                    if (path.pathType == Platform.PathType.EDGE)
                    {
                        var weldEdge = myStorage.LoadWeldEdge(groupID, wpID, refId);
                        int sPtId = int.Parse(weldEdge["sPtID"].ToString());
                        int ePtId = int.Parse(weldEdge["ePtID"].ToString());
                        var res_start = myStorage.LoadWeldPoint(groupID, wpID, sPtId);
                        path.startCoord.id = sPtId;
                        path.startCoord.x = !res_start.ContainsKey("PtX") ? 0 : int.Parse(res_start["PtX"].ToString());
                        path.startCoord.y = !res_start.ContainsKey("PtY") ? 0 : int.Parse(res_start["PtY"].ToString());
                        path.startCoord.z = !res_start.ContainsKey("PtZ") ? 0 : int.Parse(res_start["PtZ"].ToString());
                        path.startCoord.rx = !CP.ContainsKey("StAgX") ? 0 : int.Parse(CP["StAgX"].ToString());
                        path.startCoord.ry = !CP.ContainsKey("StAgY") ? 0 : int.Parse(CP["StAgY"].ToString());
                        path.startCoord.rz = !CP.ContainsKey("StAgZ") ? 0 : int.Parse(CP["StAgZ"].ToString());
                        path.startCP.id = sPtId;
                        path.startCP.x = !CP.ContainsKey("CpStartX") ? 0 : int.Parse(CP["CpStartX"].ToString());
                        path.startCP.y = !CP.ContainsKey("CpStartY") ? 0 : int.Parse(CP["CpStartY"].ToString());
                        path.startCP.z = !CP.ContainsKey("CpStartZ") ? 0 : int.Parse(CP["CpStartZ"].ToString());
                        var res_end = myStorage.LoadWeldPoint(groupID, wpID, ePtId);
                        path.endCoord.id = ePtId;
                        path.endCoord.x = !res_end.ContainsKey("PtX") ? 0 : int.Parse(res_end["PtX"].ToString());
                        path.endCoord.y = !res_end.ContainsKey("PtY") ? 0 : int.Parse(res_end["PtY"].ToString());
                        path.endCoord.z = !res_end.ContainsKey("PtZ") ? 0 : int.Parse(res_end["PtZ"].ToString());
                        path.endCoord.rx = !CP.ContainsKey("EdAgX") ? 0 : int.Parse(CP["EdAgX"].ToString());
                        path.endCoord.ry = !CP.ContainsKey("EdAgY") ? 0 : int.Parse(CP["EdAgY"].ToString());
                        path.endCoord.rz = !CP.ContainsKey("EdAgZ") ? 0 : int.Parse(CP["EdAgZ"].ToString());
                        path.endCP.id = ePtId;
                        path.endCP.x = !CP.ContainsKey("CpEndX") ? 0 : int.Parse(CP["CpEndX"].ToString());
                        path.endCP.y = !CP.ContainsKey("CpEndY") ? 0 : int.Parse(CP["CpEndY"].ToString());
                        path.endCP.z = !CP.ContainsKey("CpEndZ") ? 0 : int.Parse(CP["CpEndZ"].ToString());
                    }
                    else if (path.pathType == Platform.PathType.POINT || path.pathType == Platform.PathType.TRANSIT_POINT)
                    {
                        var res_point = myStorage.LoadWeldPoint(groupID, wpID, refId);
                        path.startCoord.id = refId;
                        path.startCoord.x = !res_point.ContainsKey("PtX") ? 0 : int.Parse(res_point["PtX"].ToString());
                        path.startCoord.y = !res_point.ContainsKey("PtY") ? 0 : int.Parse(res_point["PtY"].ToString());
                        path.startCoord.z = !res_point.ContainsKey("PtZ") ? 0 : int.Parse(res_point["PtZ"].ToString());
                        path.startCoord.rx = !CP.ContainsKey("StAgX") ? 0 : int.Parse(CP["StAgX"].ToString());
                        path.startCoord.ry = !CP.ContainsKey("StAgY") ? 0 : int.Parse(CP["StAgY"].ToString());
                        path.startCoord.rz = !CP.ContainsKey("StAgZ") ? 0 : int.Parse(CP["StAgZ"].ToString());
                        path.startCP.id = refId;
                        path.startCP.x = !CP.ContainsKey("CpStartX") ? 0 : int.Parse(CP["CpStartX"].ToString());
                        path.startCP.y = !CP.ContainsKey("CpStartY") ? 0 : int.Parse(CP["CpStartY"].ToString());
                        path.startCP.z = !CP.ContainsKey("CpStartZ") ? 0 : int.Parse(CP["CpStartZ"].ToString());

                        path.endCoord.id = refId;
                        path.endCoord.x = !res_point.ContainsKey("PtX") ? 0 : int.Parse(res_point["PtX"].ToString());
                        path.endCoord.y = !res_point.ContainsKey("PtY") ? 0 : int.Parse(res_point["PtY"].ToString());
                        path.endCoord.z = !res_point.ContainsKey("PtZ") ? 0 : int.Parse(res_point["PtZ"].ToString());
                        path.endCoord.rx = !CP.ContainsKey("EdAgX") ? 0 : int.Parse(CP["EdAgX"].ToString());
                        path.endCoord.ry = !CP.ContainsKey("EdAgY") ? 0 : int.Parse(CP["EdAgY"].ToString());
                        path.endCoord.rz = !CP.ContainsKey("EdAgZ") ? 0 : int.Parse(CP["EdAgZ"].ToString());
                        path.endCP.id = refId;
                        path.endCP.x = !CP.ContainsKey("CpEndX") ? 0 : int.Parse(CP["CpEndX"].ToString());
                        path.endCP.y = !CP.ContainsKey("CpEndY") ? 0 : int.Parse(CP["CpEndY"].ToString());
                        path.endCP.z = !CP.ContainsKey("CpEndZ") ? 0 : int.Parse(CP["CpEndZ"].ToString());
                    }

                    // Path types other than EDGE, POINT and TRANSIT_POINT reach this line with no
                    // coordinates read from storage.
                    myLog.DBP_Line("base path: " + path.ToString());
                    paths.Add(path);
                }


                return paths;
            }
            catch (Exception e)
            {
                // Any failure while loading or parsing is logged with its message and reported as
                // null. The callers in this class map null to PATH_NO_BASIC_PATH.
                myLog.DBP_Line("获取基准路径失败: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Loads all stored weld points of the group and workpiece in PtID order, with integer x, y
        /// and z. Returns null on any failure.
        /// </summary>
        protected List<Platform.Point> getPoints(int groupID, int wpID)
        {
            List<Platform.Point> points = new List<Platform.Point>();

            try
            {
                List<Dictionary<string, object>> results = myStorage.LoadAllWeldPoints(groupID, wpID);
                var orderResults = GetOrderPoints(results);
                foreach (var res in orderResults)
                {
                    Platform.Point point = new Platform.Point();
                    point.id = int.Parse(res["PtID"].ToString());
                    // Unlike getBasePath, PtX, PtY and PtZ have no default here. A missing
                    // coordinate throws and the whole list becomes null.
                    point.x = int.Parse(res["PtX"].ToString());
                    point.y = int.Parse(res["PtY"].ToString());
                    point.z = int.Parse(res["PtZ"].ToString());
                    points.Add(point);

                    myLog.DBP_Line("point: " + point.ToString());
                }

                return points;
            }
            catch (Exception e)
            {
                myLog.DBP_Line("获取点集合失败: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Finds an edge's two end points from two scan results. It fits lines through the scans in
        /// two planes and evaluates them at the edge's own end positions along extendAxis. The out
        /// points are created first, so they are set even when no branch matches.
        /// </summary>
        public int GetEdgeEndPointOffsets(Platform.Edge edge, MotionMidware.AxisType extendAxis, Algorithm.ScanResult scanResult1, Algorithm.ScanResult scanResult2, out Platform.Point startPt, out Platform.Point endPt)
        {
            startPt = new Platform.Point();
            endPt = new Platform.Point();
            //外延XY, XZ端点
            if (extendAxis == MotionMidware.AxisType.X)
            {
                // Each scan gives one point: its scan position along x, plus the recognised y and
                // z. The XY and XZ fits are lines through these two points. Each end point keeps
                // the edge's x and takes y and z from the lines at that x.
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = scanResult1.scanPos.x;
                ps1.y = scanResult1.recPt.y;
                ps1.z = scanResult1.recPt.z;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = scanResult2.scanPos.x;
                ps2.y = scanResult2.recPt.y;
                ps2.z = scanResult2.recPt.z;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY1, newLineXZ1;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY1);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ1);
                startPt.x = edge.startPt.x;
                startPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY1, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.startPt.x);
                startPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ1, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.startPt.x);
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLineXY4:" + newLineXY1.ToString());
                endPt.x = edge.endPt.x;
                endPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY1, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.endPt.x);
                endPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ1, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.endPt.x);

                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLineXZ1:" + newLineXZ1.ToString());
            }
            //外延Y
            else if (extendAxis == MotionMidware.AxisType.Y)
            {
                // For the Y axis the coordinates are rotated before fitting. The scan position
                // along y becomes the fit's x, and the recognised x becomes the fit's y. The lines
                // are then evaluated at the edge's y, which yields the end point's x (from the XY
                // line) and z (from the XZ line).
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = scanResult1.scanPos.y;
                ps1.y = scanResult1.recPt.x;
                ps1.z = scanResult1.recPt.z;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = scanResult2.scanPos.y;
                ps2.y = scanResult2.recPt.x;
                ps2.z = scanResult2.recPt.z;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY2, newLineXZ2;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY2);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ2);
                startPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY2, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.startPt.y);
                startPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ2, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.startPt.y);
                startPt.y = edge.startPt.y;
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLine1:" + newLineXY2.ToString());
                endPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY2, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.endPt.y);
                endPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ2, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.endPt.y);
                endPt.y = edge.endPt.y;
                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLine2:" + newLineXZ2.ToString());
            }
            //外延Z
            else if (extendAxis == MotionMidware.AxisType.Z)
            {
                // For the Z axis the scan position along z becomes the fit's x, with recognised x
                // and y as the fit's y and z. Evaluating at the edge's z then yields the end
                // point's x and y.
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = scanResult1.scanPos.z;
                ps1.y = scanResult1.recPt.x;
                ps1.z = scanResult1.recPt.y;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = scanResult2.scanPos.z;
                ps2.y = scanResult2.recPt.x;
                ps2.z = scanResult2.recPt.y;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY3, newLineXZ3;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY3);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ3);
                startPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY3, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.startPt.z);
                startPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ3, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.startPt.z);
                startPt.z = edge.startPt.z;
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLineXY4:" + newLineXY3.ToString());
                endPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY3, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.endPt.z);
                endPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ3, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.endPt.z);
                endPt.z = edge.endPt.z;
                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLineXZ1:" + newLineXZ3.ToString());
            }
            // Any other extendAxis leaves both points as freshly constructed and still returns
            // SUCCESS.
            return Platform.ErrorCode.SUCCESS;
        }


        /// <summary>
        /// Default generation. It shifts each base path's start coordinate by the recognised point
        /// of the scan result at the same list index and appends one Node per path. Returns
        /// PATH_NO_BASIC_PATH when the base paths cannot be loaded.
        /// </summary>
        public virtual int Generate(int devID, int groupID, int wpID, List<Algorithm.ScanResult> scanResultList, ref List<Node> actualPathsList)
        {
            List<Path> paths = getBasePath(groupID, wpID);
            if (paths == null)
            {
                return Platform.ErrorCode.PATH_NO_BASIC_PATH;
            }
            

            // Paths and scan results are paired by position, not by refID, so scanResultList needs
            // at least as many entries as there are paths. With fewer entries the indexer throws,
            // and nothing here catches it.
            for (int i = 0; i < paths.Count; i++)
            {
                Node node = new Node();
                node.nodeId = paths[i].pathId;
                node.pathType = paths[i].pathType;
                // EDGE and POINT both offset the start coordinate. For example, a start of (1000,
                // 500, 200) and a recognised point of (3.7, -2.2, 0.9) give (1003, 498, 200),
                // because each component is truncated to int before adding. Other path types keep
                // the coordinate the new Node was created with.
                switch (paths[i].pathType)
                {
                    case Platform.PathType.EDGE:
                        node.coord.x = (int)scanResultList[i].recPt.x + paths[i].startCoord.x;
                        node.coord.y = (int)scanResultList[i].recPt.y + paths[i].startCoord.y;
                        node.coord.z = (int)scanResultList[i].recPt.z + paths[i].startCoord.z;
                        break;
                    case Platform.PathType.POINT:
                        node.coord.x = (int)scanResultList[i].recPt.x + paths[i].startCoord.x;
                        node.coord.y = (int)scanResultList[i].recPt.y + paths[i].startCoord.y;
                        node.coord.z = (int)scanResultList[i].recPt.z + paths[i].startCoord.z;
                        break;
                }
                // Nodes are appended to the caller's list without clearing it first, so repeated
                // calls accumulate nodes.
                actualPathsList.Add(node);
            }

            return Platform.ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Returns the scan results that belong to one path, matched on both pathType and refID, in
        /// their original order. Returns an empty list when none match.
        /// </summary>
        public List<Algorithm.ScanResult> getScanResultsByPath(List<Algorithm.ScanResult> scanResultsList, Platform.PathType pathType, int refID)
        {
            List<Algorithm.ScanResult> scanResults = new List<Algorithm.ScanResult>();
            foreach (Algorithm.ScanResult result in scanResultsList)
            {
                if (result.pathType == pathType && result.refID == refID)
                {
                    scanResults.Add(result);
                }
            }
            return scanResults;
        }

        /// <summary>
        /// Path overload of Generate. It leaves actualPathsList unchanged and returns SUCCESS.
        /// </summary>
        public virtual int Generate(int devID, int groupID, int wpID, List<Algorithm.ScanResult> scanResultList, ref List<Path> actualPathsList)
        {
            return Platform.ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Same computation as GetEdgeEndPointOffsets. Two scan results are fitted to lines in the
        /// XY and XZ planes of the axis-remapped frame, and the edge's end positions along
        /// extendAxis give the other two coordinates.
        /// </summary>
        public int GetEdgeEndPoints(Platform.Edge edge, MotionMidware.AxisType extendAxis, Algorithm.ScanResult scanResult1, Algorithm.ScanResult scanResult2, out Platform.Point startPt, out Platform.Point endPt)
        {
            startPt = new Platform.Point();
            endPt = new Platform.Point();
            //外延XY, XZ端点
            if (extendAxis == MotionMidware.AxisType.X)
            {
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = scanResult1.scanPos.x;
                ps1.y = scanResult1.recPt.y;
                ps1.z = scanResult1.recPt.z;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = scanResult2.scanPos.x;
                ps2.y = scanResult2.recPt.y;
                ps2.z = scanResult2.recPt.z;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY1, newLineXZ1;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY1);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ1);
                startPt.x = edge.startPt.x;
                startPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY1, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.startPt.x);
                startPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ1, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.startPt.x);
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLineXY4:" + newLineXY1.ToString());
                endPt.x = edge.endPt.x;
                endPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY1, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.endPt.x);
                endPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ1, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.endPt.x);

                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLineXZ1:" + newLineXZ1.ToString());
            }
            //外延Y
            else if (extendAxis == MotionMidware.AxisType.Y)
            {
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = scanResult1.scanPos.y;
                ps1.y = scanResult1.recPt.x;
                ps1.z = scanResult1.recPt.z;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = scanResult2.scanPos.y;
                ps2.y = scanResult2.recPt.x;
                ps2.z = scanResult2.recPt.z;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY2, newLineXZ2;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY2);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ2);
                startPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY2, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.startPt.y);
                startPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ2, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.startPt.y);
                startPt.y = edge.startPt.y;
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLine1:" + newLineXY2.ToString());
                endPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY2, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.endPt.y);
                endPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ2, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.endPt.y);
                endPt.y = edge.endPt.y;
                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLine2:" + newLineXZ2.ToString());
            }
            //外延Z
            else if (extendAxis == MotionMidware.AxisType.Z)
            {
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = scanResult1.scanPos.z;
                ps1.y = scanResult1.recPt.x;
                ps1.z = scanResult1.recPt.y;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = scanResult2.scanPos.z;
                ps2.y = scanResult2.recPt.x;
                ps2.z = scanResult2.recPt.y;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY3, newLineXZ3;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY3);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ3);
                startPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY3, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.startPt.z);
                startPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ3, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.startPt.z);
                startPt.z = edge.startPt.z;
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLineXY4:" + newLineXY3.ToString());
                endPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY3, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, edge.endPt.z);
                endPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ3, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, edge.endPt.z);
                endPt.z = edge.endPt.z;
                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLineXZ1:" + newLineXZ3.ToString());
            }
            return Platform.ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Fills one coordinate of target with the value the line through start and end takes at
        /// the midpoint along extendAxis. For X, with start.x 100 and end.x 300, target.y becomes
        /// the XY line's value at 200. The Y case sets target.x the same way. Any other axis leaves
        /// target untouched, and every case returns SUCCESS.
        /// </summary>
        public int GetSubpoint(Platform.Point start, Platform.Point end, MotionMidware.AxisType extendAxis, ref Platform.Point target)
        {
            //外延XY, XZ端点
            if (extendAxis == MotionMidware.AxisType.X)
            {
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = start.x;
                ps1.y = start.y;
                ps1.z = start.z;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = end.x;
                ps2.y = end.y;
                ps2.z = end.z;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY);

                target.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, (start.x + end.x) / 2);
                myLog.DBP_Line("Subpoint:" + target.ToString() + ",newLine:" + newLineXY.ToString());
            }
            //外延Y
            else if (extendAxis == MotionMidware.AxisType.Y)
            {
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = start.y;
                ps1.y = start.x;
                ps1.z = start.z;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = end.y;
                ps2.y = end.x;
                ps2.z = end.z;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXZ;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXZ);
 
                target.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, (start.y + end.y) / 2);

                myLog.DBP_Line("Subpoint:" + target.ToString() + ",newLine:" + newLineXZ.ToString());
            }

            return Platform.ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Finds an edge's end points from two measured points on it. It fits lines through them,
        /// pushes each end 200 units beyond its middle point along extendAxis, and reads the other
        /// two coordinates off the lines at those positions.
        /// </summary>
        public int GetEdgeEndPoints(Platform.Edge edge, MotionMidware.AxisType extendAxis, Platform.Point middlePt1, Platform.Point middlePt2, out Platform.Point startPt, out Platform.Point endPt)
        {
            myLog.DBP_Line("edge:" + edge.ToString() + ",middlePt1:" + middlePt1.ToString() + ",middlePt2:" + middlePt2.ToString());
            startPt = new Platform.Point();
            endPt = new Platform.Point();
            //外延XY, XZ端点
            if (extendAxis == MotionMidware.AxisType.X)
            {
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = middlePt1.x;
                ps1.y = middlePt1.y;
                ps1.z = middlePt1.z;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = middlePt2.x;
                ps2.y = middlePt2.y;
                ps2.z = middlePt2.z;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY4, newLineXZ4;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY4);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ4);
                // The end beyond middlePt1 moves away from middlePt2, and vice versa. For
                // middlePt1.x = 500 and middlePt2.x = 100, startPt.x is 700 and endPt.x is -100.
                // Equal x values take the else branch.
                if (middlePt1.x > middlePt2.x)
                {
                    startPt.x = middlePt1.x + 200;
                    endPt.x = middlePt2.x-200;
                }
                else
                {
                    startPt.x = middlePt1.x -200;
                    endPt.x = middlePt2.x +200;
                }
                startPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY4, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, startPt.x);
                startPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ4, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, startPt.x);
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLineXY4:" + newLineXY4.ToString());
                endPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY4, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, endPt.x);
                endPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ4, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, endPt.x);

                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLineXZ1:" + newLineXZ4.ToString());
            }
            //外延Y
            else if (extendAxis == MotionMidware.AxisType.Y)
            {
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = middlePt1.y;
                ps1.y = middlePt1.x;
                ps1.z = middlePt1.z;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = middlePt2.y;
                ps2.y = middlePt2.x;
                ps2.z = middlePt2.z;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());

                if (middlePt1.x > middlePt2.x)
                {
                    startPt.x = middlePt1.x + 200;
                    endPt.x = middlePt2.x - 200;
                }
                else
                {
                    startPt.x = middlePt1.x - 200;
                    endPt.x = middlePt2.x + 200;
                }

                Platform.Line newLineXY5, newLineXZ5;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY5);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ5);
                // In the Y case the extension is along y. With middlePt1.y = 50 and middlePt2.y =
                // 400, startPt.y is -150 and endPt.y is 600. x and z then come from the XY and XZ
                // lines of the rotated frame at those y values.
                if (middlePt1.y > middlePt2.y)
                {
                    startPt.y = middlePt1.y + 200;
                    endPt.y = middlePt2.y - 200;
                }
                else
                {
                    startPt.y = middlePt1.y - 200;
                    endPt.y = middlePt2.y + 200;
                }
                startPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY5, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, startPt.y);
                startPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ5, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, startPt.y);
  
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLine1:" + newLineXY5.ToString());
                endPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY5, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, endPt.y);
                endPt.z = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ5, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, endPt.y);
                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLine2:" + newLineXZ5.ToString());
            }
            //外延Z
            else if (extendAxis == MotionMidware.AxisType.Z)
            {
                Platform.Point3D ps1 = new Platform.Point3D();
                ps1.x = middlePt1.z;
                ps1.y = middlePt1.x;
                ps1.z = middlePt1.y;
                Platform.Point3D ps2 = new Platform.Point3D();
                ps2.x = middlePt2.z;
                ps2.y = middlePt2.x;
                ps2.z = middlePt2.y;
                myLog.DBP_Line("ps1:" + ps1.ToString() + ",ps2:" + ps2.ToString());
                Platform.Line newLineXY3, newLineXZ3;
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XY, out newLineXY3);
                Algorithm.AlgCommon.FitTwoPointsToLine(ps1, ps2, Platform.AxisSelection.XZ, out newLineXZ3);
                // In the Z case z is extended by 200 at each end, and x and y are read from the
                // rotated lines at the new z values.
                if (middlePt1.z > middlePt2.z)
                {
                    startPt.z = middlePt1.z + 200;
                    endPt.z = middlePt2.z - 200;
                }
                else
                {
                    startPt.z = middlePt1.z - 200;
                    endPt.z = middlePt2.z + 200;
                }
                startPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY3, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, startPt.z);
                startPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ3, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, startPt.z);
                myLog.DBP_Line("startPt:" + startPt.ToString() + ",newLineXY4:" + newLineXY3.ToString());
                endPt.x = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXY3, MotionMidware.AxisType.X, MotionMidware.AxisType.Y, endPt.z);
                endPt.y = (float)Algorithm.AlgCommon.GetPointOnLineByValue(newLineXZ3, MotionMidware.AxisType.X, MotionMidware.AxisType.Z, endPt.z);

                myLog.DBP_Line("endPt:" + endPt.ToString() + ",newLineXZ1:" + newLineXZ3.ToString());
            }
            return Platform.ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Intersects two lines, each given by two points, after projecting both onto the XY plane.
        /// The z of the input points is passed along, but both fits use only XY.
        /// </summary>
        public void Intersection(Platform.Point line1Start, Platform.Point line1End, Platform.Point line2Start, Platform.Point line2End, out Platform.Point3D intersection)
        {
            Platform.Point3D start1 = new Platform.Point3D { x = line1Start.x, y = line1Start.y, z = line1Start.z };
            Platform.Point3D end1 = new Platform.Point3D { x = line1End.x, y = line1End.y, z = line1End.z };
            Platform.Point3D start2 = new Platform.Point3D { x = line2Start.x, y = line2Start.y, z = line2Start.z };
            Platform.Point3D end2 = new Platform.Point3D { x = line2End.x, y = line2End.y, z = line2End.z };
            Platform.Line myLine1;
            Algorithm.AlgCommon.FitTwoPointsToLine(start1, end1, Platform.AxisSelection.XY, out myLine1);
            Platform.Line myLine2;
            Algorithm.AlgCommon.FitTwoPointsToLine(start2, end2, Platform.AxisSelection.XY, out myLine2);
            intersection = Algorithm.AlgCommon.GetLinesIntersectionPoint(myLine1, myLine2, Platform.AxisSelection.XY);
        }

        /// <summary>
        /// Corrects a base path with the scans taken for it. The path is copied first so the
        /// caller's path is not reassigned. With one scan there is nothing to fit, so y and z are
        /// set directly; with several scans, lines are fitted and the base ends are moved onto
        /// them.
        /// </summary>
        public Path getActualPathByScanResult(Path path, List<Algorithm.ScanResult> scanResults)
        {
            Path actualPath = path.copy();
            if (scanResults.Count == 1)
            {
                // With a single scan, start and end keep their base x and both take the same y and
                // z: the scan position plus the recognised point truncated to int. For example,
                // scanPos y 200 and recPt y 4.8 give 204.
                actualPath.startCoord.x = path.startCoord.x;
                actualPath.startCoord.y = scanResults[0].scanPos.y + (int)scanResults.ElementAt(0).recPt.y;
                actualPath.startCoord.z = scanResults[0].scanPos.z + (int)scanResults.ElementAt(0).recPt.z;

                actualPath.endCoord.x = path.endCoord.x;
                actualPath.endCoord.y = scanResults[0].scanPos.y + (int)scanResults.ElementAt(0).recPt.y;
                actualPath.endCoord.z = scanResults[0].scanPos.z + (int)scanResults.ElementAt(0).recPt.z;
            }
            else
            {
                List<Platform.Point3D> points = ConvertScanResult2Point3D(scanResults);
                // Turns each recognised point into an absolute position by adding its scan
                // position. Index i lines up with scanResults because the conversion keeps the
                // list order.
                for (int i = 0; i < points.Count; i++)
                {
                    points[i].x = points[i].x + scanResults[i].scanPos.x;
                    points[i].y = points[i].y + scanResults[i].scanPos.y;
                    points[i].z = points[i].z + scanResults[i].scanPos.z;
                }
                Platform.Point3D pathStartPt = ConvertCoordTo3D(path.startCoord);
                Platform.Point3D pathEndPt = ConvertCoordTo3D(path.endCoord);
                Platform.Line myLineXY;
                // The absolute points are fitted in the XY plane and in the XZ plane. The base
                // start and end are passed through MovePointToLine for each fitted line.
                Algorithm.AlgCommon.FitPointsToLine(points, 0, points.Count - 1, Platform.AxisSelection.XY, out myLineXY);
                Algorithm.AlgCommon.MovePointToLine(pathStartPt, Platform.AxisSelection.XY, myLineXY);
                Algorithm.AlgCommon.MovePointToLine(pathEndPt, Platform.AxisSelection.XY, myLineXY);
                Platform.Line myLineZY;
                Algorithm.AlgCommon.FitPointsToLine(points, 0, points.Count - 1, Platform.AxisSelection.XZ, out myLineZY);
                Algorithm.AlgCommon.MovePointToLine(pathStartPt, Platform.AxisSelection.XZ, myLineZY);
                Algorithm.AlgCommon.MovePointToLine(pathEndPt, Platform.AxisSelection.XZ, myLineZY);
                // The converted Coord gets only x, y and z, truncated to int, from the moved
                // points; the angle values of the base coordinates are not copied over.
                actualPath.startCoord = ConvertPoint3D2Coord(pathStartPt);
                actualPath.endCoord = ConvertPoint3D2Coord(pathEndPt);
            }
            return actualPath;
        }

        /// <summary>
        /// Copies x, y and z of a Point into a new Point3D.
        /// </summary>
        public Platform.Point3D ConvertPointTo3D(Platform.Point pt)
        {
            Platform.Point3D point3D = new Platform.Point3D();
            point3D.x = pt.x;
            point3D.y = pt.y;
            point3D.z = pt.z;
            return point3D;
        }

        /// <summary>
        /// Copies x, y and z of a Coord into a new Point3D, for use with the fitting helpers.
        /// </summary>
        public Platform.Point3D ConvertCoordTo3D(MotionMidware.Coord pt)
        {
            Platform.Point3D point3D = new Platform.Point3D();
            point3D.x = pt.x;
            point3D.y = pt.y;
            point3D.z = pt.z;
            return point3D;
        }


        /// <summary>
        /// Builds a Coord from x, y and z only. The casts truncate toward zero, so 12.7 becomes 12
        /// and -12.7 becomes -12.
        /// </summary>
        public MotionMidware.Coord ConvertPoint3D2Coord(Platform.Point3D pt)
        {
            MotionMidware.Coord coord = new MotionMidware.Coord();
            coord.x = (int)pt.x;
            coord.y = (int)pt.y;
            coord.z = (int)pt.z;
            return coord;
        }

        /// <summary>
        /// Converts each scan's recognised point, in list order, to a Point3D. The scan position is
        /// not included, so the points stay relative until a caller adds it.
        /// </summary>
        public List<Platform.Point3D> ConvertScanResult2Point3D(List<Algorithm.ScanResult> scanResults)
        {
            List<Platform.Point3D> points = new List<Platform.Point3D>();
            foreach (Algorithm.ScanResult result in scanResults)
            {
                Platform.Point3D pt = new Platform.Point3D();
                pt.x = result.recPt.x;
                pt.y = result.recPt.y;
                pt.z = result.recPt.z;
                points.Add(pt);
            }
            return points;
        }

        /// <summary>
        /// Loads the workpiece's edges and points and prepares one zero offset per point. It then
        /// checks the scan and edge counts against scanNum and edgeNum. All three out lists are
        /// assigned on every return path, including the failure returns.
        /// </summary>
        public int getPointEdges(int groupID, int wpID,
            List<Algorithm.ScanResult> scanResults,
            out List<Platform.Edge> edges,
            out List<Platform.Point> points,
            out List<Platform.Point> pointOffsets)
        {
            myLog.DBP_Line(Platform.EnumExtensions.ToDescription(wpType) + "获得边数据");
            edges = getEdges(groupID, wpID);
            points = getPoints(groupID, wpID);
            // A null point list means getPoints failed. Both lists are handed back empty so
            // callers can still iterate them.
            if (points == null)
            {
                points = new List<Platform.Point>();
                pointOffsets = new List<Platform.Point>();
                return Platform.ErrorCode.PATH_NO_BASIC_PATH;
            }
            // Offsets are built before the count checks, so callers also receive a zero offset per
            // point, with matching ids, when SCAN_RESULT_NOT_ENOUGH or PATH_NO_ENOUGH_EDGE is
            // returned.
            pointOffsets = new List<Platform.Point>(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                Platform.Point offset = new Platform.Point();
                offset.id = points[i].id;
                offset.x = 0;
                offset.y = 0;
                offset.z = 0;
                pointOffsets.Add(offset);
            }
            if (scanResults.Count < scanNum)
            {
                myLog.DBP_Line("generate path failed:scanResults.Count < " + scanNum.ToString() + ",code:" + Platform.ErrorCode.SCAN_RESULT_NOT_ENOUGH.ToString());
                return Platform.ErrorCode.SCAN_RESULT_NOT_ENOUGH;
            }
            // A null edge list is treated the same as too few edges.
            if (edges == null || edges.Count < edgeNum)
            {
                myLog.DBP_Line("generate path failed:edges.Count < " + edgeNum.ToString() + ",code:" + Platform.ErrorCode.PATH_NO_ENOUGH_EDGE.ToString());
                return Platform.ErrorCode.PATH_NO_ENOUGH_EDGE;
            }
            return Platform.ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Absolute position of a recognised point: recPt plus the scan position. For recPt (1, 2,
        /// 3) and scanPos (100, 200, 300) the result is (101, 202, 303).
        /// </summary>
        public Platform.Point GetScanTargetPoint(Platform.Point recPt, MotionMidware.Coord scanPos)
        {
            Platform.Point ret = new Platform.Point();
            ret.x = recPt.x + scanPos.x;
            ret.y = recPt.y + scanPos.y;
            ret.z = recPt.z + scanPos.z;
            myLog.DBP_Line("recPt: " + recPt.ToString() + ",scanPos:" + scanPos.ToString() + " --> sp: " + ret.ToString());
            return ret;
        }

        /// <summary>
        /// Offset of the absolute scanned position from a reference point. With the numbers above
        /// and refPt (100, 200, 300) the result is (1, 2, 3).
        /// </summary>
        public Platform.Point GetScanPointOffset(Platform.Point recPt, MotionMidware.Coord scanPos, Platform.Point refPt)
        {
            Platform.Point ret = new Platform.Point();
            ret.x = recPt.x + scanPos.x - refPt.x;
            ret.y = recPt.y + scanPos.y - refPt.y;
            ret.z = recPt.z + scanPos.z - refPt.z;
            myLog.DBP_Line("recPt: " + recPt.ToString() + ",scanPos:" + scanPos.ToString() + ",refPt:" + refPt.ToString() + " --> sp: " + ret.ToString());
            return ret;
        }

        /// <summary>
        /// Starts from a copy of the base point so id and other fields carry over, then adds the
        /// offset to x, y and z.
        /// </summary>
        public int getActualPoint(Platform.Point basePoint, Platform.Point pointOffset, out Platform.Point actualPoint)
        {
            actualPoint = basePoint.copy();
            actualPoint.x = basePoint.x + pointOffset.x;
            actualPoint.y = basePoint.y + pointOffset.y;
            actualPoint.z = basePoint.z + pointOffset.z;
            return Platform.ErrorCode.SUCCESS;
        }

        // 点偏置值 = 实际点 - 基准点
        public int getPointOffsets(List<Platform.Point> basePoints,
            List<Platform.Point> actualPoints,
            out List<Platform.Point> pointOffsets)
        {
            // Pairs base and actual points by list index, not by id, so actualPoints needs at
            // least as many entries as basePoints. Each offset starts as a copy of its base point
            // and keeps that point's id.
            pointOffsets = new List<Platform.Point>();
            for (int i = 0; i < basePoints.Count; i++)
            {
                Platform.Point offset = basePoints[i].copy();
                offset.x = actualPoints[i].x - basePoints[i].x;
                offset.y = actualPoints[i].y - basePoints[i].y;
                offset.z = actualPoints[i].z - basePoints[i].z;
                myLog.DBP_Line("base:" + basePoints[i].ToString() + ", act:" + actualPoints[i].ToString() + " --> , off:" + offset.ToString());
                pointOffsets.Add(offset);
            }
            return Platform.ErrorCode.SUCCESS;
        }

        // 实际点 = 基准点 + 点偏置值
        public int getActualPoints(List<Platform.Point> basePoints,
            List<Platform.Point> pointOffsets,
            out List<Platform.Point> actualPoints)
        {

            // Inverse of getPointOffsets: each actual point is a copy of its base point moved by
            // the offset at the same index. For base (10, 20, 30) and offset (1, -2, 0) the result
            // is (11, 18, 30).
            actualPoints = new List<Platform.Point>();
            for (int i = 0; i < basePoints.Count; i++)
            {
                Platform.Point actual = basePoints[i].copy();
                actual.x += pointOffsets[i].x;
                actual.y += pointOffsets[i].y;
                actual.z += pointOffsets[i].z;
                myLog.DBP_Line("base:" + basePoints[i].ToString() + ", off:" + pointOffsets[i].ToString() + " --> " + actual.ToString());
                actualPoints.Add(actual);
            }
            return Platform.ErrorCode.SUCCESS;
        }

        /// <summary>
        /// Reloads the base paths and moves each path's start and end by the offset of the point
        /// they refer to. Paths with dir 0 then have their ends swapped. The caller's list is
        /// cleared only after the base paths load, so on PATH_NO_BASIC_PATH it keeps its old
        /// contents.
        /// </summary>
        public int getActualPath(int groupID, int wpID, List<Platform.Point> pointOffsets, ref List<Path> actualPaths)
        {
            foreach (var offset in pointOffsets)
            {
                myLog.DBP_Line("点偏移值:" + offset.ToString());
            }
            List<Path> paths = getBasePath(groupID, wpID);

            if (paths == null)
            {
                myLog.DBP_Line("Get base path failed:" + Platform.ErrorCode.PATH_NO_BASIC_PATH.ToString());
                return Platform.ErrorCode.PATH_NO_BASIC_PATH;
            }

            actualPaths.Clear();
            for (int i = 0; i < paths.Count; i++)
            {
                Path myPath = paths[i].copy();
                // Offsets are looked up by point id minus one, so id 1 reads index 0. This relies
                // on the list holding the point with id k at index k-1; an id of 0 or beyond the
                // list throws ArgumentOutOfRangeException. Each offset component is truncated to
                // int before it is added.
                myPath.startCoord.x += (int)pointOffsets[myPath.startCoord.id - 1].x;
                myPath.startCoord.y += (int)pointOffsets[myPath.startCoord.id - 1].y;
                myPath.startCoord.z += (int)pointOffsets[myPath.startCoord.id - 1].z;

                myPath.endCoord.x += (int)pointOffsets[myPath.endCoord.id - 1].x;
                myPath.endCoord.y += (int)pointOffsets[myPath.endCoord.id - 1].y;
                myPath.endCoord.z += (int)pointOffsets[myPath.endCoord.id - 1].z;
                // The swap happens after the offsets are applied, so each physical end keeps its
                // own offset and only the travel order is reversed.
                if (myPath.dir == 0)// 路径反向
                {
                    myLog.DBP_Line("路径反向, id:" + myPath.pathId.ToString());
                    var temp = myPath.startCoord.copy();
                    myPath.startCoord = myPath.endCoord;
                    myPath.endCoord = temp;

                }
                actualPaths.Add(myPath);
                myLog.DBP_Line("actualPath:" + myPath.ToString());
            }
            return Platform.ErrorCode.SUCCESS;
        }

         /// <summary>
         /// Like getActualPath, but each end takes the actual point's x, y and z outright instead
         /// of adding an offset. The angles come unchanged from the base path, and the ends are
         /// swapped for dir 0.
         /// </summary>
         public int getActualPathByPoints(int groupID, int wpID, List<Platform.Point> actualPoints,ref List<Path> actualPaths)
        {
            List<Path> paths = getBasePath(groupID, wpID);

            if (paths == null)
            {
                myLog.DBP_Line("Get base path failed:" + Platform.ErrorCode.PATH_NO_BASIC_PATH.ToString());
                return Platform.ErrorCode.PATH_NO_BASIC_PATH;
            }

            actualPaths.Clear();
            for (int i = 0; i < paths.Count; i++)
            {
                Path myPath = paths[i].copy();
                // Uses the same id minus one indexing as getActualPath, so actualPoints must hold
                // the point with id k at index k-1. Coordinates are truncated to int.
                myPath.startCoord.x =(int)actualPoints[myPath.startCoord.id - 1].x;
                myPath.startCoord.y =(int)actualPoints[myPath.startCoord.id - 1].y;
                myPath.startCoord.z =(int)actualPoints[myPath.startCoord.id - 1].z;

                myPath.endCoord.x = (int)actualPoints[myPath.endCoord.id - 1].x;
                myPath.endCoord.y = (int)actualPoints[myPath.endCoord.id - 1].y;
                myPath.endCoord.z =(int)actualPoints[myPath.endCoord.id - 1].z;
                if (myPath.dir == 0)// 路径反向
                {
                    myLog.DBP_Line("路径反向, id:" + myPath.pathId.ToString());
                    var temp = myPath.startCoord.copy();
                    myPath.startCoord = myPath.endCoord;
                    myPath.endCoord = temp;

                }
                actualPaths.Add(myPath);
                myLog.DBP_Line("actualPath:" + myPath.ToString());
            }
            return Platform.ErrorCode.SUCCESS;
        }


    }
}

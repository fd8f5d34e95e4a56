using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.ParaStorage;
using Galrovo.Platform;
using Newtonsoft.Json;

namespace GalrovoTests
{
    /// <summary>
    /// Writes a device's parameter files in the working directory (as a user does) and has its Storage read them again.
    /// One enabled group 0 holding one enabled workpiece 0.
    /// </summary>
    public static class WorkpieceData
    {
        /// <summary>
        /// points: {x, y, z} get PtID 1.. in order; edges: {sPtID, ePtID} get EdgeID 1.. in order; each path gets a zero PathCP.
        /// </summary>
        public static Dictionary<string, object> Store(int devId, WPType type, int[][] points, int[][] edges, params Dictionary<string, object>[] paths)
        {
            // Ids start at 1, so edges name points as 1.., and PathCP ties each zero constant to
            // its path by PathId.
            Dictionary<string, object> wp = new Dictionary<string, object>
            {
                { "WPNo", 0 }, { "WPEnable", true }, { "WPType", (int)type },
                { "WPOffsetX", 0 }, { "WPOffsetY", 0 }, { "WPOffsetZ", 0 }, { "WPXRev", false }, { "WPYRev", false },
                { "Pt", points.Select((p, i) => new Dictionary<string, object> { { "PtID", i + 1 }, { "PtX", p[0] }, { "PtY", p[1] }, { "PtZ", p[2] } }).ToList() },
                { "Edge", edges.Select((e, i) => new Dictionary<string, object> { { "EdgeID", i + 1 }, { "sPtID", e[0] }, { "ePtID", e[1] } }).ToList() },
                { "ScanNode", new List<Dictionary<string, object>>() },
                { "Path", paths.ToList() },
                { "PathCP", paths.Select(p => new Dictionary<string, object> { { "PathId", p["PathId"] }, { "CpStartX", 0 }, { "CpStartY", 0 }, { "CpStartZ", 0 }, { "CpEndX", 0 }, { "CpEndY", 0 }, { "CpEndZ", 0 } }).ToList() },
            };
            // Always replaces the group file with a single group 0.
            Write("WorkpieceParam" + devId + ".json", new[] { new Dictionary<string, object> { { "WpGroupID", 0 }, { "WpGroupEn", true }, { "WP", new[] { wp } } } });
            // An existing WorkParam file is kept, so basic parameters a test wrote first survive.
            if (!File.Exists("WorkParam" + devId + ".json"))
            {
                Write("WorkParam" + devId + ".json", new[] { new Dictionary<string, object> { { "HeadNo", 0 }, { "DeviceType", 0 } } });
            }
            // The storage reads the files again, so the test works on what was just written.
            StorageFactory.getStorage(devId).refreshData();
            return wp;
        }

        /// <summary>
        /// A straight weld path along an edge (PathType 1 = EDGE, RefID = edge id).
        /// </summary>
        public static Dictionary<string, object> EdgePath(int pathId, int edgeId, int speed = 100)
        {
            return new Dictionary<string, object>
            {
                { "PathId", pathId }, { "PathDir", 1 }, { "Enable", true }, { "MvType", 0 }, { "PathType", (int)PathType.EDGE }, { "RefID", edgeId },
                { "Speed", speed }, { "Weldtage", 180 }, { "Weldent", 22 },
            };
        }

        /// <summary>
        /// A scan result of edge 1 as Recognition hands it on: the recognised point (sensor offset) and the scan position.
        /// </summary>
        public static ScanResult Scan(int id, float x, float y, float z, int scanX, int scanY, int scanZ)
        {
            ScanResult result = new ScanResult();
            result.id = id;
            // The point takes the same id as the result.
            result.recPt = new Point(id, x, y, z);
            result.pathType = PathType.EDGE;
            // Always refers to edge 1.
            result.refID = 1;
            result.node.enable = true;
            result.scanPos = new Coord { x = scanX, y = scanY, z = scanZ };
            // The node sits at the scan position, not at the recognised point.
            result.node.coord = result.scanPos;
            return result;
        }

        public static void Write(string file, object data)
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
    }
}

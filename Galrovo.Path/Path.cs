/*
 * Builds a workpiece's weld edges from stored records. Edge rows are put in EdgeID order, and each
 * edge's start and end point rows are looked up and parsed into integer coordinates. The
 * straight-line XYZ length between the two points is stored on the edge. Path declares the storage
 * and log fields it reads through but never assigns them; ScanNode's constructor sets both.
 * GetEdge rebuilds the full list on every call and picks one edge from it.
 */
using Galrovo.Algorithm;
using Galrovo.ParaStorage;
using Galrovo.Platform;
using System;
using System.Collections.Generic;

namespace Galrovo.Path
{
    public class Path
    {
        protected Storage myStorage;
        protected Log myLog;
        public int devID;

        /// <summary>
        /// Returns edges sorted by EdgeID, keeping only the first record for each id from 1 up to
        /// the largest id found. Ids below 1 are dropped, gaps are skipped and later duplicates are
        /// ignored. For example, ids 3, 1, 3 give a maximum of 3: i=1 takes the id-1 record, i=2
        /// finds nothing and i=3 takes the first id-3 record. The cost grows with the maximum id
        /// times the edge count.
        /// </summary>
        private List<Dictionary<string, object>> GetOrderEdges(List<Dictionary<string, object>> originEdges)
        {
            List<Dictionary<string, object>> orderEdges = new List<Dictionary<string, object>>();

            // Starting at 1 keeps the loop bound positive, and an empty input still yields an
            // empty list.
            int maxEdgeId = 1;
            foreach (Dictionary<string, object> edge in originEdges)
            {
                int edgeId = int.Parse(edge["EdgeID"].ToString());
                if (edgeId > maxEdgeId)
                    maxEdgeId = edgeId;
            }

            for (int i = 1; i <= maxEdgeId; i++)
            {
                foreach (Dictionary<string, object> edge in originEdges)
                {
                    int edgeId = int.Parse(edge["EdgeID"].ToString());
                    if (edgeId == i)
                    {
                        orderEdges.Add(edge);
                        break;
                    }
                }
            }

            return orderEdges;
        }

        public List<Edge> getEdges(int groupID, int wpID)
        {
            try
            {
                Dictionary<string, object> basicParam = myStorage.LoadBasicParam();
                Dictionary<string, object> workpiece = myStorage.LoadWP(groupID, wpID);
                List<Edge> edges = new List<Edge>();

                List<Dictionary<string, object>> originEdges = myStorage.LoadAllWeldEdges(groupID, wpID);
                List<Dictionary<string, object>> orderEdges = GetOrderEdges(originEdges);

                // Any missing key or unparsable value in an edge or point record throws, and the
                // catch turns that into null for the whole list rather than a partial one.
                foreach (Dictionary<string, object> originEdge in orderEdges)
                {
                    int startPtId = int.Parse(originEdge["sPtID"].ToString());
                    int endPtId = int.Parse(originEdge["ePtID"].ToString());

                    Dictionary<string, object> startPoint = myStorage.LoadWeldPoint(groupID, wpID, startPtId);
                    Edge edge = new Edge();
                    edge.id = int.Parse(originEdge["EdgeID"].ToString());
                    edge.startPt.id = startPtId;
                    edge.startPt.x = int.Parse(startPoint["PtX"].ToString());
                    edge.startPt.y = int.Parse(startPoint["PtY"].ToString());
                    edge.startPt.z = int.Parse(startPoint["PtZ"].ToString());

                    Dictionary<string, object> endPoint = myStorage.LoadWeldPoint(groupID, wpID, endPtId);
                    edge.endPt.id = endPtId;
                    edge.endPt.x = int.Parse(endPoint["PtX"].ToString());
                    edge.endPt.y = int.Parse(endPoint["PtY"].ToString());
                    edge.endPt.z = int.Parse(endPoint["PtZ"].ToString());

                    // The length is the 3D distance between the two integer end points, narrowed
                    // to float.
                    edge.length = (float)AlgCommon.GetPointsDistance(edge.startPt, edge.endPt, AxisSelection.XYZ);
                    edges.Add(edge);
                    myLog.DBP_Line("edge: " + edge.ToString());
                }

                return edges;
            }
            catch (Exception ex)
            {
                myLog.DBP_Line("获取边失败: " + ex.Message);
                return null;
            }
        }

        public Edge GetEdge(int groupID, int wpID, int edgeId)
        {
            // A null from getEdges (a load failure) and an id with no matching edge both return
            // null.
            List<Edge> edges = getEdges(groupID, wpID);
            if (edges == null)
                return null;

            foreach (Edge edge in edges)
            {
                if (edge.id == edgeId)
                    return edge;
            }
            return null;
        }
    }
}

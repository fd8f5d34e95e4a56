/*
 * Turns a workpiece's stored scan node records into Node objects in ScanNodeID order. Generate
 * refreshes the device's storage, loads the work poses and the scan nodes, and fills defaults for
 * optional fields. It then builds the recognition algorithm settings from the groove type and
 * attaches the matching work pose to each node. Results go into the caller's list and an error
 * code is returned.
 */
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.ParaStorage;
using Galrovo.Platform;
using System;
using System.Collections.Generic;

namespace Galrovo.Path
{
    public class ScanNode:Path
    {
        /// <summary>
        /// Binds this instance to the device's storage and a new log; the inherited edge loaders
        /// read through these two fields.
        /// </summary>
        public ScanNode(int devID) {
            myStorage = StorageFactory.getStorage(devID);
            myLog = new Log(devID);
        }

        
        /// <summary>
        /// Unlike edge ordering, the upper bound here is the record count, so only ids 1 to Count
        /// are kept. For example, ids 1, 2, 5 give a count of 3, so 1 and 2 are kept and 5 is
        /// dropped. The first record of each id wins.
        /// </summary>
        private List<Dictionary<string, object>> GetOrderScanNodes(List<Dictionary<string, object>> originNodes)
        {
            myLog.DBP_Line($"order scan nodes:");
            List<Dictionary<string, object>> orderScanNodes = new List<Dictionary<string, object>>();

            for (int i = 1; i <= originNodes.Count; i++)
            {
                foreach (Dictionary<string, object> node in originNodes)
                {
                    int scanNodeId = int.Parse(node["ScanNodeID"].ToString());
                    if (scanNodeId == i)
                    {
                        orderScanNodes.Add(node);
                        break;
                    }
                }
            }

            return orderScanNodes;
        }

        public int Generate(int groupID,int wpID,ref List<Node> nodeList)
        {
            // The refresh runs first so that the poses and nodes read below reflect the current
            // stored data.
            myStorage.refreshData();
            List<Dictionary<string, object>> posList = myStorage.LoadWorkPoses();

            // This check runs before nodeList is cleared, so on SCAN_NO_POSE the caller's list is
            // left as it was. On SCAN_NO_NODE the list has already been emptied.
            if (posList==null || posList.Count==0)
            {
                myLog.DBP_Line($"Generate scan nodes failed:{ErrorCode.SCAN_NO_POSE}");
                return ErrorCode.SCAN_NO_POSE;
            }

            nodeList.Clear();

            var originScanNodes = myStorage.LoadAllScanNodes(groupID, wpID);
            if (originScanNodes == null || originScanNodes.Count == 0)
            {
                myLog.DBP_Line($"Generate origin scan nodes failed:{ErrorCode.SCAN_NO_NODE}");
                return ErrorCode.SCAN_NO_NODE;
            }

            var orderScanNodes = GetOrderScanNodes(originScanNodes);
            
            foreach (var originScanNode in orderScanNodes)
            {
                
                Node node = new Node();
                node.id = int.Parse(originScanNode["ScanNodeID"].ToString());
                node.coord.x = int.Parse(originScanNode["ScanPosX"].ToString());
                node.coord.y = int.Parse(originScanNode["ScanPosY"].ToString());
                node.coord.z = int.Parse(originScanNode["ScanPosZ"].ToString());

                // Optional keys fall back to defaults: scan type 1, one recognition point, no
                // retries, move direction 0, move distance 0, and enabled. Parse errors are not
                // caught in this method and reach the caller.
                node.scanType = (ScanType)(!originScanNode.ContainsKey("ScanType")? 1 :Convert.ToInt32(originScanNode["ScanType"]));
                node.recogNum = !originScanNode.ContainsKey("RecogPtNum") ? 1: int.Parse(originScanNode["RecogPtNum"].ToString());
                node.retryTimes = !originScanNode.ContainsKey("retryTimes") ? 0 : int.Parse(originScanNode["retryTimes"].ToString());
                node.moveDir = (AxisType)(!originScanNode.ContainsKey("moveDir") ? 0 : int.Parse(originScanNode["moveDir"].ToString()));
                node.moveDis = !originScanNode.ContainsKey("moveDis") ? 0 : int.Parse(originScanNode["moveDis"].ToString());
                node.enable = !originScanNode.ContainsKey("Enable") ? true : bool.Parse(originScanNode["Enable"].ToString());

                // A missing GrooveType counts as value 1. Corner gets default corner settings. Lap
                // requires the HighDiff, StepWidth and UpToDown keys, with LapType defaulting to 0
                // and RecogPos to LowPlainPoint. Any other value gets default lap settings.
                GrooveType grooveType = (GrooveType)(!originScanNode.ContainsKey("GrooveType") ? 1: int.Parse(originScanNode["GrooveType"].ToString()));
                switch (grooveType)
                {
                    case GrooveType.Corner:
                        AlgCornerCfg cornerCfg = new AlgCornerCfg();
                        node.algCfg = cornerCfg;
                        break;
                    case GrooveType.Lap:
                        AlgLapCfg lapCfg = new AlgLapCfg();
                        lapCfg.heightDif = ushort.Parse(originScanNode["HighDiff"].ToString());
                        lapCfg.stepWidth = ushort.Parse(originScanNode["StepWidth"].ToString());
                        lapCfg.searchDir = (SearchDirection)int.Parse(originScanNode["UpToDown"].ToString());
                        lapCfg.funcType =(AlgLapFuncType) (originScanNode.ContainsKey("LapType")?int.Parse(originScanNode["LapType"].ToString()):0);
                        lapCfg.recogPosition =(RecogPosition) (originScanNode.ContainsKey("RecogPos") ? int.Parse(originScanNode["RecogPos"].ToString()) : (int)RecogPosition.LowPlainPoint);
                        node.algCfg = lapCfg;
                        break;
                    default:
                        node.algCfg = new AlgLapCfg();
                        break;
                }

                // PathType, RefID and WorkPoseID have no defaults, so a record without them
                // throws.
                node.type = (PathType)int.Parse(originScanNode["PathType"].ToString());
                node.refID = int.Parse(originScanNode["RefID"].ToString());

                int wpPosID = int.Parse(originScanNode["WorkPoseID"].ToString());
                // Every pose is checked, so if several share the id the last one wins. With no
                // match, scanPose keeps whatever the new Node already holds.
                foreach (var pose in posList)
                {
                    if(int.Parse(pose["WorkPoseID"].ToString()) == wpPosID)
                    {
                        ScanPose scanPose = new ScanPose();
                        scanPose.id = wpPosID;
                        // Only an IsPos of 1 counts as positive; any other number gives false.
                        scanPose.isPositive = int.Parse(pose["IsPos"].ToString())==1? true:false;
                        scanPose.scanDir = (AxisType)int.Parse(pose["ScanDir"].ToString());
                        scanPose.rx = int.Parse(pose["ScanAgX"].ToString());
                        scanPose.ry = int.Parse(pose["ScanAgY"].ToString());
                        scanPose.rz = int.Parse(pose["ScanAgZ"].ToString());
                        scanPose.dx = int.Parse(pose["TorchCamDisX"].ToString());
                        scanPose.dy = int.Parse(pose["TorchCamDisY"].ToString());
                        scanPose.dz = int.Parse(pose["TorchCamDisZ"].ToString());
                        node.scanPose = scanPose;
                    }
                }
                nodeList.Add(node);
            }
            return ErrorCode.SUCCESS;
        }

    }
}

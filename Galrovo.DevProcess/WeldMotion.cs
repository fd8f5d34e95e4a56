/*
 * Drives welding as a small state machine polled through LoopCall. While the system status is a
 * welding state, an idle step starts node or path welding from the given lists, and later calls
 * step the chosen mode until it reports done. Leaving the welding states resets to idle and stops
 * both modes. UpdateCp and CpEdit pass straight to path mode.
 */
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Path;
using Galrovo.Platform;
using System;
using System.Collections.Generic;

namespace Galrovo.DevProcess
{
    public class WeldMotion
    {
        /// <summary>
        /// IDLE picks the work; each of the other two steps one sub-mode per LoopCall.
        /// </summary>
        enum STA
        {
            IDLE = 0,
            NODE_WELD,
            PATH_WELD,
        }

        STA mySta;

        SharePara mySharePara = new SharePara();
        WeldMotionNode myNodeMode;
        public WeldMotionPath myPathMode;

        /// <summary>
        /// Keeps the caller's SharePara and passes it by ref to both sub-mode constructors.
        /// </summary>
        public WeldMotion(ref SharePara sharePara)
        {
            mySharePara = sharePara;

            myNodeMode = new WeldMotionNode(ref mySharePara);
            myPathMode = new WeldMotionPath(ref mySharePara);
        }

        /// <summary>
        /// With both lists empty the state stays IDLE, so both empty-list messages repeat on every
        /// LoopCall.
        /// </summary>
        void Idle(ref List<WeldPath.Node> nodeList, ref List<WeldPath.Path> pathList)
        {
            if (0 != nodeList.Count)
            {
                myNodeMode.Start(ref nodeList);
                mySta = STA.NODE_WELD;
            }
            else
            {
                mySharePara.myLog.DBP("weld node list is empty...\r\n");
            }

            // This check runs after the node check, so with both lists non-empty node mode is
            // started but the state ends as PATH_WELD.
            if (0 != pathList.Count)
            {
                myPathMode.Start(ref pathList);
                mySta = STA.PATH_WELD;
            }
            else
            {
                mySharePara.myLog.DBP("weld path list is empty...\r\n");
            }
        }

        public void UpdateCp()
        {
            myPathMode.UpdateCp();
        }

        public void CpEdit(AxisType type, bool isForward)
        {
            myPathMode.CpEdit(type, isForward);
        }

        void NodeWeld(ref SYS_STA sysSta)
        {
            myNodeMode.Run(ref sysSta);

            if(true == myNodeMode.IsDone())
            {
                // On completion the state returns to idle, wpId advances and the status becomes
                // PREPARE, so the next LoopCall takes the stop branch.
                mySta = STA.IDLE;

                mySharePara.wpId++;

                sysSta = SYS_STA.PREPARE;
            }
        }

        void PathWeld(ref SYS_STA sysSta, ScanPose firstScanPose, Coord firstPosScanRetryDis)
        {
            myPathMode.Run(ref sysSta, firstScanPose, firstPosScanRetryDis);

            if (true == myPathMode.IsDone())
            {
                // Same completion handling as NodeWeld.
                mySta = STA.IDLE;

                mySharePara.wpId++;

                sysSta = SYS_STA.PREPARE;
            }
        }

        public void LoopCall(ref SYS_STA sysSta, ref List<WeldPath.Node> nodeList, ref List<WeldPath.Path> pathList, ScanPose firstScanPose, Coord firstPosScanRetryDis)
        {
            // WELDING_PAUSE counts as welding here, so a pause keeps the current phase and keeps
            // calling the sub-mode's Run.
            if ((SYS_STA.WELDING_CP != sysSta) &&
                (SYS_STA.WELDING != sysSta) &&
                (SYS_STA.WELDING_PAUSE != sysSta))
            {
                mySta = STA.IDLE;
                myNodeMode.Stop();
                myPathMode.Stop();
                return;
            }

            switch (mySta)
            {
                case STA.IDLE:
                    Idle(ref nodeList, ref pathList);
                    break;
                case STA.NODE_WELD:
                    NodeWeld(ref sysSta);
                    break;
                case STA.PATH_WELD:
                    PathWeld(ref sysSta, firstScanPose, firstPosScanRetryDis);
                    break;
                default:
                    break;
            }
        }
    }
}

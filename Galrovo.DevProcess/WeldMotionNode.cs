/*
 * Drives a node-by-node weld as a tick-driven state machine: Start loads a node list, and each Run
 * made while the system state is WELDING performs one non-blocking step. The sequence rewrites the
 * recorded X position, moves to node 0, lowers the gun on Z, sets the position to node 0, jogs X,
 * Y and Z by the stored CP start values, then switches the system state to WELDING_PAUSE. While
 * paused, OnCpX, OnCpY and OnCpZ nudge the CP in 10-unit steps from panel buttons, and OnContinue
 * saves it and restores WELDING. Welding then moves through the remaining nodes, and Stop returns
 * to IDLE, which IsDone reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrovo.Path;
using Galrovo.MotionMidware;
using Galrovo.Algorithm;
using Galrovo.ParaStorage;
using Galrovo.Sensor;
using Galrovo.Platform;


namespace Galrovo.DevProcess
{
    class WeldMotionNode
    {
        /// <summary>
        /// Steps of the weld; any device call that returns false leaves the step unchanged, so it
        /// is retried on the next Run.
        /// </summary>
        private enum STA
        {
            IDLE,

            GOTO_WELD_START_POS,
            GOTO_WELD_START_POS_WAIT,
            GUN_DOWN,
            GUN_DOWN_WAIT,

            CP_RUN,
            CP_RUN_WAIT,

            WELD_BY_NODE,
            WELD_BY_NODE_WAIT,
        }

        #region local vars
        STA mySta;
        SharePara mySharePara = new SharePara();
        /// <summary>
        /// Index of the next node to weld to; GunDownWait sets it to 1 because node 0 is reached by
        /// the start move and gun descent.
        /// </summary>
        int myWeldNodeIndex;
        List<WeldPath.Node> myNodeList = new List<WeldPath.Node>();
        /// <summary>
        /// CP start values: loaded from storage in CpRun, adjusted by OnCpX, OnCpY and OnCpZ, and
        /// written back by OnContinue.
        /// </summary>
        Coord myCurCp = new Coord();
        /// <summary>
        /// How many of CpRun's three jogs the device has accepted (0 none, 1 X, 2 X and Y), so a
        /// refused jog is retried alone without repeating axes already started.
        /// </summary>
        int myCpJoggedAxes = 0;
        /// <summary>
        /// Per-axis latches that make a held button give a single jog; set when a jog is accepted,
        /// cleared once both buttons of that axis read released.
        /// </summary>
        bool myXKeyDown = false;
        bool myYKeyDown = false;
        bool myZKeyDown = false;
        #endregion

        public WeldMotionNode(ref SharePara sharePara)
        {
            mySharePara = sharePara;
            mySta = STA.IDLE;
        }

        /// <summary>
        /// Ignored unless idle, so calling it mid-weld does not restart the sequence; myNodeList
        /// then refers to the caller's list itself, since List&lt;T&gt; is a reference type.
        /// </summary>
        public void Start(ref List<WeldPath.Node> nodeList)
        {
            if (mySta == STA.IDLE)
            {
                myNodeList = nodeList;
                myWeldNodeIndex = 0;
                myCpJoggedAxes = 0;
                mySta = STA.GOTO_WELD_START_POS;
            }
        }

        /// <summary>
        /// Run has no IDLE case, so after Stop nothing moves until Start is called again.
        /// </summary>
        public void Stop()
        {
            mySta = STA.IDLE;
        }

        public bool IsDone()
        {
            if (mySta == STA.IDLE)
            {
                return true;
            }
            return false;
        }



        #region node weld

        private void GotoWeldStartPos()
        {
            // 起弧降低点位置设置
            int startSpd = 300;
            // No motion is commanded between GetPos and Mov: x is lowered by downheight and
            // written back with SetPos, then the move to node 0 is issued at startSpd.
            int downheight = 3800;

            Coord curPos = new Coord();
            if (!mySharePara.myExeDev.GetPos(ref curPos))
                return;

            myWeldNodeIndex = 0;
            curPos.x -= downheight;
            if (!mySharePara.myExeDev.SetPos(curPos))
                return;

            // Node 0 must exist; an empty list makes the indexer throw
            // ArgumentOutOfRangeException.
            if (!mySharePara.myExeDev.Mov(CoordType.WELD_NODE, myNodeList[0].coord, startSpd))
                return;

            mySharePara.myLog.DBP("goto weld start pos:{0}, speed:{1}\r\n", myNodeList[0].coord, startSpd);
            mySta = STA.GOTO_WELD_START_POS_WAIT;
        }

        private void GotoWeldStartPosWait()
        {
            if (!mySharePara.myExeDev.MovIsDone(CoordType.WELD_NODE))
                return;

            mySharePara.myLog.DBP("goto weld start pos done!\r\n");
            mySta = STA.GUN_DOWN;
        }

        private void GunDown()
        {
            int reDown = 3000;   //调整microjet和焊枪之间差
            int speed = 200;

            // deltaZ must not be positive: node 0 at z 1000 jogs Z by 1000 - 3000 = -2000 at speed
            // 200, while z 3500 gives +500, which is logged as an error and stops the weld.
            int deltaZ = myNodeList[0].coord.z - reDown;
            if (deltaZ > 0)
            {
                mySharePara.myLog.DBP("gun down distance error!\r\n");
                Stop();
                return;
            }

            if (!mySharePara.myExeDev.Jog(AxisType.Z, deltaZ, speed))
                return;

            mySharePara.myLog.DBP("gun down!\r\n");
            mySta = STA.GUN_DOWN_WAIT;
        }

        private void GunDownWait()
        {
            if (!mySharePara.myExeDev.JogIsDone(AxisType.Z))
                return;

            // After the descent the recorded position is set to node 0's coordinate, and the index
            // moves to 1 so welding starts with the second node.
            mySharePara.myExeDev.SetPos(myNodeList.ElementAt(0).coord);
            myWeldNodeIndex++;

            mySharePara.myLog.DBP("gun down done!\r\n");
            mySta = STA.CP_RUN;
        }

        private void CpRun()
        {
            int speed = 300;

            mySharePara.myLog.DBP("cp run!\r\n");

            Dictionary<string, object> pParam_dic = new Dictionary<string, object>();
            // Reads CP record 0 for the current groupId and wpId; its start values become myCurCp,
            // the base for later edits.
            pParam_dic = mySharePara.myStorage.LoadCP(mySharePara.groupId, mySharePara.wpId, 0);
            myCurCp.x = Convert.ToInt32(pParam_dic["CpStartX"]);
            myCurCp.y = Convert.ToInt32(pParam_dic["CpStartY"]);
            myCurCp.z = Convert.ToInt32(pParam_dic["CpStartZ"]);

            // Example: X accepted and Y refused leaves the counter at 1, so the next tick skips X
            // and retries Y; once Z is accepted it returns to 0 for the next run.
            if (myCpJoggedAxes == 0 && mySharePara.myExeDev.Jog(AxisType.X, myCurCp.x, speed))
                myCpJoggedAxes = 1;
            if (myCpJoggedAxes == 1 && mySharePara.myExeDev.Jog(AxisType.Y, myCurCp.y, speed))
                myCpJoggedAxes = 2;
            if (myCpJoggedAxes != 2 || !mySharePara.myExeDev.Jog(AxisType.Z, myCurCp.z, speed))
                return;
            myCpJoggedAxes = 0;

            mySharePara.myLog.DBP("x:{0}, y:{1}, z:{2}!\r\n", myCurCp.x, myCurCp.y, myCurCp.z);
            mySta = STA.CP_RUN_WAIT;
        }

        private void CpRunWait(ref SYS_STA sysSta)
        {
            if (!mySharePara.myExeDev.JogIsDone(AxisType.X) || !mySharePara.myExeDev.JogIsDone(AxisType.Y) || !mySharePara.myExeDev.JogIsDone(AxisType.Z))
                return;

            mySharePara.myLog.DBP("cp run done!\r\n");
            Process.SetVirtualBtn(mySharePara.myDevId, VIRTUAL_BTN.NONE);

            // With WELDING_PAUSE, Run returns at once on later ticks; welding resumes at
            // WELD_BY_NODE only after sysSta is WELDING again, as OnContinue sets it.
            sysSta = SYS_STA.WELDING_PAUSE;

            mySta = STA.WELD_BY_NODE;
        }

        private void Weld()
        {
            int speed = 100;

            if (!mySharePara.myExeDev.Mov(CoordType.WELD_NODE, myNodeList.ElementAt(myWeldNodeIndex).coord, speed))
                return;

            mySharePara.myLog.DBP("weld to pos:{0}, speed:{1}\r\n", myNodeList.ElementAt(myWeldNodeIndex).coord, speed);
            myWeldNodeIndex++;
            mySta = STA.WELD_BY_NODE_WAIT;
        }

        private void WeldWait()
        {
            if (!mySharePara.myExeDev.MovIsDone(CoordType.WELD_NODE))
                return;

            // With three nodes: GunDownWait leaves the index at 1, Weld moves to node 1 (index 2),
            // then node 2 (index 3); 3 < 3 fails and the weld stops.
            if (myWeldNodeIndex < myNodeList.Count)
            {
                mySharePara.myLog.DBP("weld is done!\r\n");
                mySta = STA.WELD_BY_NODE;
                return;
            }

            mySharePara.myLog.DBP("All weld is done!\r\n");
            Stop();
        }
        #endregion

        #region cp edit
        /// <summary>
        /// Each new press of BTN_X_FWD or BTN_X_REV jogs X by 10 at speed 1000 and adds the same
        /// step to myCurCp.x; if Jog refuses, no latch is set and the jog is retried while the
        /// button is held.
        /// </summary>
        private void OnCpX()
        {
            bool xAdd = false;
            bool xMinus = false;

            int speed = 1000;
            int mmDelta = 10;

            // JOG position X
            mySharePara.myExeDev.ReadInput(InputType.BTN_X_FWD, ref xAdd);
            // Forward is checked first; if both buttons are pressed, the latch set here blocks the
            // reverse jog.
            if (xAdd && !myXKeyDown)
            {
                if (mySharePara.myExeDev.Jog(AxisType.X, mmDelta, speed))
                {
                    myCurCp.x += mmDelta;
                    myXKeyDown = true;
                }
            }

            mySharePara.myExeDev.ReadInput(InputType.BTN_X_REV, ref xMinus);
            if (xMinus && !myXKeyDown)
            {
                if (mySharePara.myExeDev.Jog(AxisType.X, -mmDelta, speed))
                {
                    myCurCp.x -= mmDelta;
                    myXKeyDown = true;
                }
            }

            // The inputs are read again so the latch clears only when both buttons are released,
            // making one press equal one step.
            if (myXKeyDown)
            {
                mySharePara.myExeDev.ReadInput(InputType.BTN_X_FWD, ref xAdd);
                mySharePara.myExeDev.ReadInput(InputType.BTN_X_REV, ref xMinus);
                if (!xAdd && !xMinus)
                {
                    myXKeyDown = false;
                }
            }
        }

        /// <summary>
        /// Same press-and-release handling as OnCpX, for Y at speed 100.
        /// </summary>
        private void OnCpY()
        {
            bool yAdd = false;
            bool yMinus = false;

            int speed = 100;
            int mmDelta = 10;

            // JOG position Y
            mySharePara.myExeDev.ReadInput(InputType.BTN_Y_FWD, ref yAdd);
            if (yAdd && !myYKeyDown)
            {
                if (mySharePara.myExeDev.Jog(AxisType.Y, mmDelta, speed))
                {
                    myCurCp.y += mmDelta;
                    myYKeyDown = true;
                }
            }

            mySharePara.myExeDev.ReadInput(InputType.BTN_Y_REV, ref yMinus);
            if (yMinus && !myYKeyDown)
            {
                if (mySharePara.myExeDev.Jog(AxisType.Y, -mmDelta, speed))
                {
                    myCurCp.y -= mmDelta;
                    myYKeyDown = true;
                }
            }

            if (myYKeyDown)
            {
                mySharePara.myExeDev.ReadInput(InputType.BTN_Y_FWD, ref yAdd);
                mySharePara.myExeDev.ReadInput(InputType.BTN_Y_REV, ref yMinus);
                if (!yAdd && !yMinus)
                {
                    myYKeyDown = false;
                }
            }
        }

        /// <summary>
        /// Same handling for Z at speed 100, with each step applied to myCurCp.z.
        /// </summary>
        private void OnCpZ()
        {
            bool zAdd = false;
            bool zMinus = false;

            int speed = 100;
            int mmDelta = 10;

            // JOG position Z
            mySharePara.myExeDev.ReadInput(InputType.BTN_Z_FWD, ref zAdd);
            if (zAdd && !myZKeyDown)
            {
                if (mySharePara.myExeDev.Jog(AxisType.Z, mmDelta, speed))
                {
                    myCurCp.z += mmDelta;
                    myZKeyDown = true;
                }
            }

            mySharePara.myExeDev.ReadInput(InputType.BTN_Z_REV, ref zMinus);
            if (zMinus && !myZKeyDown)
            {
                if (mySharePara.myExeDev.Jog(AxisType.Z, -mmDelta, speed))
                {
                    myCurCp.z -= mmDelta;
                    myZKeyDown = true;
                }
            }

            if (myZKeyDown)
            {
                mySharePara.myExeDev.ReadInput(InputType.BTN_Z_FWD, ref zAdd);
                mySharePara.myExeDev.ReadInput(InputType.BTN_Z_REV, ref zMinus);
                if (!zAdd && !zMinus)
                {
                    myZKeyDown = false;
                }
            }
        }

        private void OnPause(ref SYS_STA sysSta)
        {
        }

        /// <summary>
        /// When the RSTCMP input is on, myCurCp replaces the CpStart fields of CP record 0, which
        /// is saved and logged, and sysSta is set back to WELDING so Run resumes; otherwise nothing
        /// changes.
        /// </summary>
        private void OnContinue(ref SYS_STA sysSta)
        {
            bool selCp = false;
            mySharePara.myExeDev.ReadInput(InputType.RSTCMP, ref selCp);
            if(selCp)
            {
                Dictionary<string, object> pParam_dic;
                pParam_dic = mySharePara.myStorage.LoadCP(mySharePara.groupId, mySharePara.wpId, 0);
                pParam_dic["CpStartX"] = myCurCp.x;
                pParam_dic["CpStartY"] = myCurCp.y;
                pParam_dic["CpStartZ"] = myCurCp.z;

                mySharePara.myStorage.SaveCP(mySharePara.groupId, mySharePara.wpId, 0, pParam_dic);
                mySharePara.myLog.DBP("x:{0}, y:{1}, z:{2}!\r\n", myCurCp.x, myCurCp.y, myCurCp.z);

                mySharePara.myLog.DBP("cp edit finished...\r\n");
                sysSta = SYS_STA.WELDING;
            }
        }


        #endregion

        /// <summary>
        /// Runs one step per call, only while sysSta is WELDING; CpRunWait can change sysSta
        /// through the ref parameter.
        /// </summary>
        public void Run(ref SYS_STA sysSta)
        {
            if (sysSta != SYS_STA.WELDING)
                return;

            switch (mySta)
            {
                case STA.GOTO_WELD_START_POS:
                    GotoWeldStartPos();
                    break;
                case STA.GOTO_WELD_START_POS_WAIT:
                    GotoWeldStartPosWait();
                    break;
                case STA.GUN_DOWN:
                    GunDown();
                    break;
                case STA.GUN_DOWN_WAIT:
                    GunDownWait();
                    break;
                case STA.CP_RUN:
                    CpRun();
                    break;
                case STA.CP_RUN_WAIT:
                    CpRunWait(ref sysSta);
                    break;
                case STA.WELD_BY_NODE:
                    Weld();
                    break;
                case STA.WELD_BY_NODE_WAIT:
                    WeldWait();
                    break;
                default:
                    break;
            }
            OnPause(ref sysSta);
        }
    }









}

/*
 * Drives a welding run over a list of paths as a state machine, advancing at most one state per
 * Run call while the system state is WELDING. Start loads the speeds, distances and flags from
 * storage. Then, for each enabled path, it lifts the gun, moves to the start, lowers the gun and
 * welds to the end. It then redefines the device position and moves on to the next path. After the
 * last path it lifts the gun, turns CM mode off and stops. In gun-adjust mode it pauses the system
 * at each start and end point so CpEdit can jog the offset and UpdateCp can save it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galrovo.Platform;
using Galrovo.MotionMidware;
using Galrovo.ParaStorage;
using Galrovo.Path;

namespace Galrovo.DevProcess
{
    public class WeldMotionPath
    {
        public delegate void WeldMessageEventHandler(object sender, MessageEventArgs e);

        public event WeldMessageEventHandler MessageSend;

        /// <summary>
        /// Forwards popup and route-display messages to subscribers, and does nothing when none are
        /// attached.
        /// </summary>
        public void OnMessageSend(object sender, MessageEventArgs e)
        {
            if (MessageSend != null)
            {
                MessageSend(sender, e);
            }
        }

        /// <summary>
        /// Most states come in pairs: the plain state issues one device command and moves on, and
        /// its _WAIT partner polls the device each cycle until that command reports done.
        /// </summary>
        private enum STA
        {
            IDLE = 0,
            GUN_UP,
            GUN_UP_WAIT,

            GOTO_START_POS,
            GOTO_START_POS_WAIT,

            CP_RUN,
            CP_RUN_WAIT,

            GUN_DOWN,
            GUN_DOWN_WAIT,

            WELD,
            WELD_WAIT,

            END_CP_EDIT,
            GUN_AWAY,
            GUN_AWAY_WAIT,

            CM_RUN,
            CM_RUN_WAIT,
        };

        private SharePara mySharePara = new SharePara();

        public WeldMotionPath(ref SharePara sharePara)
        {
            mySharePara = sharePara;
        }

        private STA mySta = STA.IDLE;
        
        /// <summary>
        /// The list is assigned from Start, and every Get* helper indexes it with myWeldPathIndex,
        /// so that index must stay below Count while a path is being processed.
        /// </summary>
        private List<Path.WeldPath.Path> myPathList = new List<Path.WeldPath.Path>();
        private int myWeldPathIndex = 0;

        /// <summary>
        /// True from Start until the first weld finishes. It selects the scan-pose start move, the
        /// absolute first gun-down distance and the SetPos of the start coordinate after gun down.
        /// </summary>
        private bool myFirstRun = false;

        /// <summary>
        /// GunDown only jogs when this is true, so a path that needed no lift is welded without any
        /// Z motion before it.
        /// </summary>
        private bool myGunIsUp = true;
        private int myGunUpDis = 500;

        /// <summary>
        /// Records the last requested fire state, even when auto fire is off and no device call was
        /// made.
        /// </summary>
        private bool myFireIsOn = false;
        private bool myAutoFireOn = false;
        private int myFireOnTime = 0;
        private int myFireOffTime = 0;

        /// <summary>
        /// When set, the run pauses at each path's start and end so the offset can be adjusted, and
        /// CM mode is not used.
        /// </summary>
        private bool myGunAdjust = false;

        /// <summary>
        /// Together with myCpPathId and myCurCp, this records which stored offset UpdateCp will
        /// overwrite: the start or end offset of that path.
        /// </summary>
        private bool myCpIsStart = false;//if the cp need to be update is start cp
        private int myCpPathId = 0;
        Point myCurCp = new Point();

        private int myGotoStartPosSpeed = 0;
        private int myGunDownSpeed = 0;

        Coord GetStartPos(out Path.WeldPath.Path path)
        {
            Coord startPos = new Coord();

            startPos = myPathList[myWeldPathIndex].startCoord;
            path = myPathList[myWeldPathIndex];

            return startPos;
        }

        Coord GetEndPos(out Path.WeldPath.Path path)
        {
            Coord endPos = new Coord();

            endPos = myPathList[myWeldPathIndex].endCoord;
            path = myPathList[myWeldPathIndex];

            return endPos;
        }

        Point GetCurStartCp()
        {
            return myPathList[myWeldPathIndex].startCP;
        }

        Point GetCurEndCp()
        {
            return myPathList[myWeldPathIndex].endCP;
        }

        /// <summary>
        /// Compares only the rotations rx, ry and rz of the current position with the start
        /// coordinate, and returns true when any differs. A change of x, y or z alone never asks
        /// for a lift.
        /// </summary>
        bool GunUpCheck(Coord startPos)
        {
            Coord curPos = new Coord();

            mySharePara.myExeDev.GetPos(ref curPos);

            if (!((curPos.rx == startPos.rx) &&
                (curPos.ry == startPos.ry) &&
                (curPos.rz == startPos.rz)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only sends a device command on a change of state. Turning on also requires myAutoFireOn,
        /// and it marks weldActual. For example, with auto fire off, FireOn(true) makes no call but
        /// sets myFireIsOn, and a later FireOn(false) does send the off command.
        /// </summary>
        void FireOn(bool flag)
        {
            if (false == myFireIsOn)
            {//fire is off
                if (flag)
                {
                    if (myAutoFireOn)
                    {//need set autofire on
                        mySharePara.myExeDev.FireOn(true, myFireOnTime, myFireOffTime);
                        mySharePara.weldActual = true;
                    }
                }
            }
            else
            {//fire is on
                if (!flag)
                {//fire off
                    mySharePara.myExeDev.FireOn(false, myFireOnTime, myFireOffTime);
                }
            }

            myFireIsOn = flag;
        }

        /// <summary>
        /// A disabled first path stops the whole run. A disabled later path only advances the index
        /// and leaves the state at GUN_UP, so the next Run call checks the following path; running
        /// past the end goes to GUN_AWAY.
        /// </summary>
        void GunUp()
        {
            bool needGunUp = false;
            Coord startPos = new Coord();

            if (0 == myWeldPathIndex)
            {
                if (false == myPathList[myWeldPathIndex].enable)
                {
                    mySharePara.myLog.DBP("Do not disable first weld path please...\r\n");

                    Stop();

                    return;
                }
            }
                
            if (false == myPathList[myWeldPathIndex].enable)
            {//path not enable
                ++myWeldPathIndex;

                if (myWeldPathIndex >= myPathList.Count)
                {//no more block
                    FireOn(false);

                    mySta = STA.GUN_AWAY;
                }
            }
            else
            {//path is enable
                // The first path is reached by the start move and the absolute gun down, so no
                // lift is checked there.
                if (myFirstRun)
                {//first run never check if up gun or not
                    needGunUp = false;
                }
                else
                {//not first run
                    //check if gun up or not
                    Path.WeldPath.Path path;
                    
                    startPos = GetStartPos(out path);

                    needGunUp = GunUpCheck(startPos);
                }

                //fire must be off before gun up
                if( typeof(Path.WeldPath.StraightWeldParam) == myPathList[myWeldPathIndex].weldParam.GetType())
                {
                    Path.WeldPath.StraightWeldParam straightWeldParam = new Path.WeldPath.StraightWeldParam();

                    straightWeldParam = (Path.WeldPath.StraightWeldParam)myPathList[myWeldPathIndex].weldParam;

                    if (!((PathType.EDGE == myPathList[myWeldPathIndex].pathType) ))
                    {//CP or ARC, close fire, switch from weld to cp
                        mySharePara.myLog.DBP("not wled path, fire off first\r\n");
                        
                        FireOn(false);
                    }
                }

                if (needGunUp)
                {//need to gun up
                    // Fire goes off before the lift; GunDown later jogs by -myGunUpDis to return
                    // to height.
                    FireOn(false);

                    mySharePara.myExeDev.Jog(AxisType.Z, myGunUpDis, myGunDownSpeed);

                    myGunIsUp = true;
                    
                    mySharePara.myLog.DBP("gun up:{0}, speed:{1}\r\n", myGunUpDis, myGunDownSpeed);
                }
                // Fire timings are taken from the current path here, and every later FireOn call
                // for this path uses them.
                myFireOnTime = myPathList[myWeldPathIndex].weldParam.fireOnTime;
                myFireOffTime = myPathList[myWeldPathIndex].weldParam.fireOffTime;

                mySta = STA.GUN_UP_WAIT;
            }
        }

        void GunUpWait()
        {
            if (false == mySharePara.myExeDev.JogIsDone(AxisType.Z))
            {//go on waitting
                return;
            }

            mySharePara.myLog.DBP("{0} gun up done...\r\n", DateTime.Now.ToString("yyMMdd HH:mm:ss fff"));

            mySta = STA.GOTO_START_POS;
        }

        /// <summary>
        /// The target is the start coordinate plus the path's start offset. For example, with start
        /// x 1000 and offset x 20 on the first run, a scan dx of 5 gives 1015, or 1025 when WPXRev
        /// is set. Later runs add the full x, y, z offset and move with RELAT_WITH_CP instead.
        /// </summary>
        void GotoStartPos(Algorithm.ScanPose firstScanPose, Coord firstPosScanRetryDis)
        {
            Coord startPos = new Coord();

            Point cp = new Point();

            Path.WeldPath.Path path;

            startPos = GetStartPos(out path);

            /////////////////////////////////////////////////////
            //add shift for x & y
            Dictionary<string, object> wpData;
            // The workpiece record must contain WPXRev and WPYRev, or the lookups below throw.
            wpData = mySharePara.myStorage.LoadWP(mySharePara.groupId, mySharePara.wpId);

            //current movemment machanism is: posActual = posRelat - cpRef +scanPose, scanShift is for posActual
            //so when posRef plus it, should always minus it
            bool isReverseX = Convert.ToBoolean(wpData["WPXRev"]);
            bool isReverseY = Convert.ToBoolean(wpData["WPYRev"]);

            // Maps each reverse flag to a sign of -1 or 1, so the scan shift is subtracted along
            // the workpiece's own axis direction.
            int reverseX = (isReverseX) ? (-1) : (1);
            int reverseY = (isReverseY) ? (-1) : (1);
            /////////////////////////////////////////////////////

            if (myFirstRun)
            {//first run, start pos is only changed by first pos scan

                // On the first run only x and y get the offset; z is reached later through the
                // first gun-down distance.
                cp = GetCurStartCp();

                startPos.x += (int)cp.x;
                startPos.y += (int)cp.y;

                startPos.x -= reverseX * firstScanPose.dx;
                startPos.y -= reverseY * firstScanPose.dy;

                mySharePara.myLog.DBP("{0} goto start pos:{1}...\r\n",  DateTime.Now.ToString("yyMMdd HH:mm:ss fff"), startPos.ToString());
                mySharePara.myExeDev.Mov(CoordType.RELAT, startPos, myGotoStartPosSpeed);
                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.SHOW_POPUP_MESSAGE, "路径"+path.pathId + "-" + path.refID + "起点:" + startPos.ToString()));
                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_ROUTE_LINE, path));
            }
            else
            {//not first run, cp is not changed by first pos scan

                cp = GetCurStartCp();

                startPos.x += (int)cp.x;
                startPos.y += (int)cp.y;
                startPos.z += (int)cp.z;

                mySharePara.myLog.DBP("start cp:{0}...\r\n", cp.ToString());
                mySharePara.myLog.DBP("goto start pos with cp:{0}...\r\n", startPos.ToString());
                mySharePara.myExeDev.Mov(CoordType.RELAT_WITH_CP, startPos, myGotoStartPosSpeed);
                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.SHOW_POPUP_MESSAGE, "路径"+path.pathId + "-" + path.refID + "起点:" + startPos.ToString()));
                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_ROUTE_LINE, path));
            }

            mySta = STA.GOTO_START_POS_WAIT;
        }

        /// <summary>
        /// Once the move is done, logs the absolute position and passes through the CP_RUN states
        /// before gun down.
        /// </summary>
        void GotoStartPosWait()
        {
            if (false == mySharePara.myExeDev.MovIsDone(CoordType.RELAT))
            {//wait for end
                return;
            }

            Coord absPos = new Coord();

            mySharePara.myExeDev.GetAbsPos(ref absPos);

            mySharePara.myLog.DBP("goto start pos done, abs pos:" + absPos.ToString() + "...\r\n");

            mySta = STA.CP_RUN;
        }

        /// <summary>
        /// CpRun and CpRunWait only change state, so each costs one Run cycle and no motion.
        /// </summary>
        void CpRun()
        {
            mySta = STA.CP_RUN_WAIT;
        }

        void CpRunWait()
        {
            mySta = STA.GUN_DOWN;
        }

        /// <summary>
        /// Computes a downward Z distance to a fixed height of 2500 and rejects positive results.
        /// For example, start z 1000 gives -1500, which is accepted, while start z 3000 gives 500,
        /// which is rejected.
        /// </summary>
        bool CalcFirstGunDownDis(ref int gunDownDis)
        {
            const int SCIAL_POS_Z = 2500;
            Coord startPos = new Coord();
            
            Path.WeldPath.Path path;
            startPos = this.GetStartPos(out path);
            
            gunDownDis = startPos.z - SCIAL_POS_Z;

            if (0 < gunDownDis)
            {//abnormal value
                return false;
            }

            return true;
        }

        /// <summary>
        /// On the first run the distance is absolute from the start z plus the start offset z; on
        /// later runs it is the reverse of the lift. No jog is issued when the gun was not lifted.
        /// </summary>
        void GunDown(Algorithm.ScanPose firstScanPose)
        {
            int gunDownDis = 0;
            Point cp = new Point();

            if (myFirstRun)
            {//first run should gun down at relative z pos
                if (!CalcFirstGunDownDis(ref gunDownDis))
                {//fatal error
                    mySharePara.myLog.DBP("[fatal error]:1st gun down dis error!!!\r\n");

                    Stop();

                    return;
                }

                cp = GetCurStartCp();
                // Example: -1500 plus an offset z of 30 gives a jog of -1470.
                gunDownDis += (int)cp.z;
            }
            else
            {//not first run should gun down at up pos
                gunDownDis = (0 - myGunUpDis);
            }

            if (myGunIsUp)
            {//gun is up to top
                mySharePara.myExeDev.Jog(AxisType.Z, gunDownDis, myGunDownSpeed);

                myGunIsUp = false;

                mySharePara.myLog.DBP("gun down:{0}, speed:{1}...\r\n", gunDownDis, myGunDownSpeed);

                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.SHOW_POPUP_MESSAGE, "下枪: d:" + gunDownDis + ",v:" + myGunDownSpeed));
            }

            mySta = STA.GUN_DOWN_WAIT;
        }

        /// <summary>
        /// Waits for the Z jog, then on the first run redefines the device position as the start
        /// coordinate, so the weld's relative move is measured from it.
        /// </summary>
        void GunDownWait(ref SYS_STA sysSta)
        {
            if (false == mySharePara.myExeDev.JogIsDone(AxisType.Z))
            {//go on waitting
                return;
            }

            //the 1st start pos check is after the coord set
            if(myFirstRun)
            {
                Path.WeldPath.Path path;
                Coord startPos = new Coord();

                startPos = GetStartPos(out path);

                mySharePara.myExeDev.SetPos(startPos);
            }

            mySharePara.myLog.DBP("gun down done...\r\n");

            // The state is set before any pause, so when the system returns to WELDING the run
            // continues straight into Weld.
            mySta = STA.WELD;

            if (myGunAdjust)
            {//need gun adjust
                // In gun-adjust mode, fire goes off and the start offset of this path is captured
                // for CpEdit and UpdateCp. The system is then paused with no virtual button
                // pressed.
                FireOn(false);

                myCurCp = GetCurStartCp();
                myCpIsStart = true;
                myCpPathId = myPathList[myWeldPathIndex].pathId;

                Process.SetVirtualBtn(mySharePara.myDevId, VIRTUAL_BTN.NONE);

                sysSta = SYS_STA.WELDING_PAUSE;
            }
        }

        /// <summary>
        /// Sets the position to the start coordinate, then moves to the end coordinate plus the end
        /// offset, with the move chosen by the exact runtime type of the path's weld parameter.
        /// Straight fires only on EDGE paths, swing and back-forth always fire, and build-up keeps
        /// fire off while MovStack receives the auto-fire flag as 0 or 1.
        /// </summary>
        void Weld()
        {
            Coord startPos = new Coord();
            Path.WeldPath.Path startPath;

            Coord endPos = new Coord();
            Path.WeldPath.Path endPath;

            Point endCp = new Point();

            Path.WeldPath.StraightWeldParam straightParam = new Path.WeldPath.StraightWeldParam();
            Path.WeldPath.SwingWeldParam swingParam = new Path.WeldPath.SwingWeldParam();
            Path.WeldPath.BackForthWeldParam backForthParam = new Path.WeldPath.BackForthWeldParam();
            Path.WeldPath.BuildUpWeldParam buildUpParam = new Path.WeldPath.BuildUpWeldParam();

            startPos = GetStartPos(out startPath);

            endPos = GetEndPos(out endPath);
            endCp = GetCurEndCp();

            endPos.x += (int)endCp.x;
            endPos.y += (int)endCp.y;
            endPos.z += (int)endCp.z;

            // Setting the start coordinate here makes the end target's relative distance equal to
            // the path's own length plus the end offset.
            mySharePara.myExeDev.SetPos(startPos);

            if( typeof(Path.WeldPath.StraightWeldParam) == myPathList[myWeldPathIndex].weldParam.GetType())
            {
                straightParam = (Path.WeldPath.StraightWeldParam)myPathList[myWeldPathIndex].weldParam;

                if (PathType.EDGE == myPathList[myWeldPathIndex].pathType )
                {//turn on fire, should be ensure linear interpolation 
                    FireOn(true);
                }
                
                mySharePara.myExeDev.Mov(CoordType.RELAT_WITH_CP, endPos, straightParam.weldSpeed);
                mySharePara.myLog.DBP("weld to:{0}, type:{1}, speed:{2}...\r\n", endPos.ToString(), straightParam.moveType, straightParam.weldSpeed);
            }

            if( typeof(Path.WeldPath.SwingWeldParam) == myPathList[myWeldPathIndex].weldParam.GetType())
            {
                swingParam = (Path.WeldPath.SwingWeldParam)myPathList[myWeldPathIndex].weldParam;

                FireOn(true);

                mySharePara.myExeDev.MovWeave(endPos, swingParam.swRange, swingParam.swInterval, swingParam.swAngle, swingParam.swSpeed);
                mySharePara.myLog.DBP("weld to:{0}, type:{1}, range:{2}, interval:{3}, angle{4}, speed:{5}...\r\n", endPos.ToString(), swingParam.moveType, swingParam.swRange, swingParam.swInterval, swingParam.swAngle, swingParam.swSpeed);
            }

            if (typeof(Path.WeldPath.BackForthWeldParam) == myPathList[myWeldPathIndex].weldParam.GetType())
            {
                backForthParam = (Path.WeldPath.BackForthWeldParam)myPathList[myWeldPathIndex].weldParam;

                FireOn(true);

                mySharePara.myExeDev.MovRec(endPos, backForthParam.bfFwDis, backForthParam.bfFwdSpeed, backForthParam.bfRevDis, backForthParam.bfRevSpeed);
                mySharePara.myLog.DBP("weld to:{0}, type:{1}, fwDis:{2}, fwSpeed:{3}, revDis{4}, revSpeed:{5}...\r\n", endPos.ToString(), backForthParam.moveType, backForthParam.bfFwDis, backForthParam.bfFwdSpeed, backForthParam.bfRevDis, backForthParam.bfRevSpeed);
            }

            if (typeof(Path.WeldPath.BuildUpWeldParam) == myPathList[myWeldPathIndex].weldParam.GetType())
            {
                buildUpParam = (Path.WeldPath.BuildUpWeldParam)myPathList[myWeldPathIndex].weldParam;
                // Build-up marks weldActual directly, because FireOn(false) below never sets it.
                mySharePara.weldActual = true;

                FireOn(false);

                mySharePara.myExeDev.MovStack(endPos, buildUpParam.stwFwDis, 
                                                    buildUpParam.stwFwSpeed, 
                                                    buildUpParam.stwRevDis, 
                                                    buildUpParam.stwRevSpeed, 
                                                    buildUpParam.stwHoldTime, 
                                                    buildUpParam.stwStopTime, 
                                                    (int)buildUpParam.stwWaveAxis, 
                                                    buildUpParam.stwWaveRange, 
                                                    buildUpParam.stwWaveSpeed,
                                                    Convert.ToInt32(myAutoFireOn)
                                                    );
                mySharePara.myLog.DBP("weld to:{0}, type:{1}, fwDis:{2}, fwSpeed:{3}, revDis{4}, revSpeed:{5}, holdTime:{6}, stopTime{7}, wAxis:{8}, wRange{9}, wSpeed{10}...\r\n", endPos.ToString(), buildUpParam.moveType, buildUpParam.stwFwDis, buildUpParam.stwFwSpeed, buildUpParam.stwRevDis, buildUpParam.stwRevSpeed, buildUpParam.stwHoldTime, buildUpParam.stwStopTime, buildUpParam.stwWaveAxis, buildUpParam.stwWaveRange, buildUpParam.stwWaveSpeed);
            }

            OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.SHOW_POPUP_MESSAGE, "路径"+startPath.pathId + "-" + startPath.refID + "终点:" + endPos.ToString()));

            mySta = STA.WELD_WAIT;
        }

        /// <summary>
        /// After the weld move is done, redefines the device position at the end. The first path
        /// uses the end coordinate plus the end offset; later paths also add the start offset. For
        /// example, with end x 2000, start offset 10 and end offset 15, the first path gives 2015
        /// and later paths give 2025.
        /// </summary>
        void WeldWait()
        {
            Coord endPos = new Coord();
            Path.WeldPath.Path endPath;
            Point endCp = new Point();

            Point startCp = new Point();

            endPos = GetEndPos(out endPath);
            startCp = GetCurStartCp();
            endCp = GetCurEndCp();

            if (false == mySharePara.myExeDev.MovIsDone(CoordType.RELAT_WITH_CP))
            {//wait for end
                return;
            }

            if(myFirstRun)
            {
                // Clearing the flag here makes every later path use the non-first branches of
                // GotoStartPos, GunDown and GunDownWait.
                myFirstRun = false;

                endPos.x += (int)endCp.x;
                endPos.y += (int)endCp.y;
                endPos.z += (int)endCp.z;
            }
            else
            {//not first run
                endPos.x += (int)(startCp.x + endCp.x);
                endPos.y += (int)(startCp.y + endCp.y);
                endPos.z += (int)(startCp.z + endCp.z);
            }

            mySharePara.myExeDev.SetPos(endPos);

            // The state is set before logging; END_CP_EDIT runs on the next cycle.
            mySta = STA.END_CP_EDIT;

            Coord absPos = new Coord();

            mySharePara.myExeDev.GetAbsPos(ref absPos);

            mySharePara.myLog.DBP("weld done..., abs pos: " + absPos.ToString() + "\r\n");
            OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.SHOW_POPUP_MESSAGE, "路径" + endPath.pathId + "-" + endPath.refID + "焊接完成"));
        }

        /// <summary>
        /// In gun-adjust mode, fire goes off, the end offset is captured and the system pauses. The
        /// index then advances in either case, so after resuming the run goes to the next path or
        /// to GUN_AWAY.
        /// </summary>
        void EndCpEditWait( ref SYS_STA sysSta)
        {//wait modified data comes and save it

            if (myGunAdjust)
            {//need gun adjust
                FireOn(false);

                myCurCp = GetCurEndCp();
                myCpIsStart = false;
                // Captured before the increment below, which would otherwise point at the next
                // path.
                myCpPathId = myPathList[myWeldPathIndex].pathId;

                Process.SetVirtualBtn(mySharePara.myDevId, VIRTUAL_BTN.NONE);

                sysSta = SYS_STA.WELDING_PAUSE;
            }
            

            //now seek another weld path
            ++myWeldPathIndex;

            if (myWeldPathIndex < myPathList.Count)
            {//need goto next weld path, so no more y-shift cal
                mySta = STA.GUN_UP;
            }
            else
            {//weld path finish
                FireOn(false);

                mySharePara.myLog.DBP("all weld done...\r\n");

                mySta = STA.GUN_AWAY;
            }
        }

        /// <summary>
        /// Lifts Z by myGunUpDis after the last path and then waits for the jog to finish.
        /// </summary>
        void OnGunAway()
        {
            mySharePara.myExeDev.Jog(AxisType.Z, myGunUpDis, myGunDownSpeed);

            mySta = STA.GUN_AWAY_WAIT;
        }

        void OnGunAwayWait()
        {
            if (false == mySharePara.myExeDev.JogIsDone(AxisType.Z))
            {//go on waitting
                return;
            }

            // CM mode is only started in Start when gun adjust is off, so only that case goes
            // through the CM states; gun adjust stops right away.
            if (!myGunAdjust)
            {
                mySta = STA.CM_RUN;
            }
            else
            {//need gun adjust, weld end, all reset
                Stop();
            }
        }

        /// <summary>
        /// Turns off the CM mode that Start turned on, then waits for the device to report it done
        /// before stopping.
        /// </summary>
        void OnCMRun()
        {
            mySharePara.myExeDev.CM_ModeOn(false);

            mySta = STA.CM_RUN_WAIT;
        }

        void OnCMRunWait()
        {
            if (false == mySharePara.myExeDev.CM_IsDone())
            {//go on waitting
                return;
            }
            Stop();
            mySharePara.myLog.DBP("all weld done...\r\n");
        }
        //////////////////////////////////////////////////////////////////////////////////////////////

        //API///////////////////////////////////////////////////////////////////////////////
        public void Start(ref List<Path.WeldPath.Path> pathList)
        {
            if (STA.IDLE == mySta)
            {
                // The caller's list is kept by reference, so changes to it during a run are seen
                // by the state machine.
                myPathList = pathList;
                myWeldPathIndex = 0;

                myFirstRun = true;//set predit value
                myGunIsUp = true;

                mySta = STA.GUN_UP;

                myFireIsOn = false;

                //read fire flag and cur flag
                int index = 0, TOTAL = 0;
                Dictionary<string, object> sysData = mySharePara.myStorage.LoadBasicParam();

                myAutoFireOn = Boolean.Parse(sysData["AutoFire"].ToString());
                mySharePara.myLog.DBP("auto fire flag:{0}.\r\n", myAutoFireOn);

                myGunAdjust = Boolean.Parse(sysData["GunAdjust"].ToString());
                mySharePara.myLog.DBP("gun adjust flag:{0}.\r\n", myGunAdjust);

                myGotoStartPosSpeed = Int32.Parse(sysData["SpdToWeldStartPos"].ToString());
                myGunDownSpeed = Int32.Parse(sysData["SpdGunDwn"].ToString());

                myGunUpDis = Int32.Parse(sysData["GunUPDis"].ToString());

                //print all date
                TOTAL = myPathList.Count;
                
                mySharePara.myLog.DBP("weld path count:{0}.\r\n", TOTAL );

                for ( index = 0; index < TOTAL; ++index)
                {
                    mySharePara.myLog.DBP("path id:{0}, start pos:{1}, end pos:{2}...\r\n", myPathList[index].pathId, myPathList[index].startCoord, myPathList[index].endCoord);
                }
                if (!myGunAdjust)
                {
                    // Without gun adjust, CM mode is switched on and run for the whole job;
                    // OnCMRun or Stop turns it off.
                    mySharePara.myExeDev.CM_ModeOn(true);
                    mySharePara.myExeDev.CM_Run();
                }
            }
        }

        /// <summary>
        /// Turns CM mode and fire off and returns to idle. It is used for errors, for the end of
        /// the run and from outside. Calling it while idle does nothing.
        /// </summary>
        public void Stop()
        {
            if (STA.IDLE != mySta)
            {
                mySharePara.myExeDev.CM_ModeOn(false);
                FireOn(false);
                mySta = STA.IDLE;
            }
        }

        /// <summary>
        /// Also true before any Start, since idle is the initial state.
        /// </summary>
        public bool IsDone()
        {
            if (STA.IDLE == mySta)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the stored offset record of the path captured at the last pause, overwrites its
        /// start or end x, y, z with myCurCp and saves it back. It is meant to follow CpEdit
        /// adjustments during a gun-adjust pause.
        /// </summary>
        public void UpdateCp()
        {
            Dictionary<string, Object> cp = mySharePara.myStorage.LoadCP(mySharePara.groupId, mySharePara.wpId, myCpPathId);
            if (myCpIsStart)
            {
                cp["CpStartX"] = myCurCp.x;
                cp["CpStartY"] = myCurCp.y;
                cp["CpStartZ"] = myCurCp.z;
                mySharePara.myLog.DBP("start cp update...\r\n");
            }
            else
            {
                cp["CpEndX"] = myCurCp.x;
                cp["CpEndY"] = myCurCp.y;
                cp["CpEndZ"] = myCurCp.z;
                mySharePara.myLog.DBP("end cp update...\r\n");
            }
            mySharePara.myStorage.SaveCP(mySharePara.groupId, mySharePara.wpId, myCpPathId, cp);

            mySharePara.myLog.DBP("new cp val: x:{0}, y:{1}, z:{2}!\r\n", myCurCp.x, myCurCp.y, myCurCp.z);
        }

        /// <summary>
        /// Jogs one axis by 10 at speed 4, or by -10 when isForward is false. ALL, a jog still
        /// running or a failed jog leaves everything unchanged. For example, a backward Z step
        /// takes myCurCp.z from 30 to 20.
        /// </summary>
        public void CpEdit(AxisType type, bool isForward)
        {
            int RANGE = 10;
            int SPD = 4;
            bool cpAdjust = false;

            Coord pos = new Coord();

            if (AxisType.ALL == type)
            {//all axis is not allowd to ope
                return;
            }

            if(!mySharePara.myExeDev.JogIsDone(type))
            {//jog not done
                return;
            }

            if (!isForward)
            {
                RANGE = 0 - RANGE;
            }

            if (!mySharePara.myExeDev.Jog(type, RANGE, SPD))
            {
                return;
            }

            switch (type)
            {
                case AxisType.X:
                    myCurCp.x += RANGE;
                    break;
                case AxisType.Y:
                    myCurCp.y += RANGE;
                    break;
                case AxisType.Z:
                    myCurCp.z += RANGE;
                    break;
            }

            // Except at the first path's start, the same step is added to the device's current
            // position through SetPos, keeping coordinates aligned with the edited offset.
            if( 0 == myWeldPathIndex && myCpIsStart)
            {//first path start cp is not allowed to sync downwards
                cpAdjust = false;
            }
            else
            {
                cpAdjust = true;
            }

            if (cpAdjust)
            { 
                mySharePara.myExeDev.GetPos(ref pos);

                switch (type)
                {
                    case AxisType.X:
                        pos.x += RANGE;
                        break;
                    case AxisType.Y:
                        pos.y += RANGE;
                        break;
                    case AxisType.Z:
                        pos.z += RANGE;
                        break;
                }

                mySharePara.myExeDev.SetPos(pos);
            }
        }

        /// <summary>
        /// Does nothing unless the system state is WELDING, so a pause set by this class freezes
        /// the run until the state returns. Each call runs the handler for the current state once;
        /// the first scan pose only affects the first path's start move.
        /// </summary>
        public void Run(ref SYS_STA sysSta, Algorithm.ScanPose firstScanPose, Coord firstPosScanRetryDis)
        {
            if (SYS_STA.WELDING != sysSta)
            {
                return;
            }

            switch (mySta)
            {
                case STA.GUN_UP:
                    GunUp();
                    break;
                case STA.GUN_UP_WAIT:
                    GunUpWait();
                    break;
                case STA.GOTO_START_POS:
                    GotoStartPos(firstScanPose, firstPosScanRetryDis);
                    break;
                case STA.GOTO_START_POS_WAIT:
                    GotoStartPosWait();
                    break;
                case STA.CP_RUN:
                    CpRun();
                    break;
                case STA.CP_RUN_WAIT:
                    CpRunWait();
                    break;
                case STA.GUN_DOWN:
                    GunDown(firstScanPose);
                    break;
                case STA.GUN_DOWN_WAIT:
                    GunDownWait(ref sysSta);
                    break;
                case STA.WELD:
                    Weld();
                    break;
                case STA.WELD_WAIT:
                    WeldWait();
                    break;
                case STA.END_CP_EDIT:
                    EndCpEditWait(ref sysSta);
                    break;
                case STA.GUN_AWAY:
                    OnGunAway();
                    break;
                case STA.GUN_AWAY_WAIT:
                    OnGunAwayWait();
                    break;
                case STA.CM_RUN:
                    OnCMRun();
                    break;
                case STA.CM_RUN_WAIT:
                    OnCMRunWait();
                    break;
                default:
                    break;
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////
    }
}

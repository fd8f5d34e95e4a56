/*
 * Runs one device's automatic welding cycle as a state machine. The constructor loads storage and
 * the sensor, picks the motion device from the stored DeviceType, and builds the stage objects on
 * the shared mySharePara. Init connects the sensor and the motion device, and Start launches a
 * worker thread that loops forever. Each pass hands the shared mySta by ref through every stage in
 * a fixed order. The methods in this file act only when mySta equals their own state, then move it
 * on. Virtual buttons sit in a static array indexed by device id and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Galrovo.Algorithm;
using Galrovo.ParaStorage;
using Galrovo.MotionMidware;
using Galrovo.Path;
using Galrovo.Sensor;

namespace Galrovo.DevProcess
{
    /// <summary>
    /// One instance per device id. The static virtual-button array is the only state shared between
    /// instances.
    /// </summary>
    public class Process
    {
        /// <summary>
        /// MessageSend is raised synchronously from the worker thread, so handlers run on that
        /// thread, not on a UI thread.
        /// </summary>
        public delegate void WeldMessageEventHandler(object sender, Platform.MessageEventArgs e);
        public event WeldMessageEventHandler MessageSend;
        public void OnMessageSend(object sender, Platform.MessageEventArgs e)
        {
            // With no subscriber the message is dropped silently.
            if (MessageSend != null)
            {
                MessageSend(sender, e);
            }
        }

        /// <summary>
        /// If LoadBasicParam returns null the constructor returns early. The stage objects stay
        /// null, so Start does nothing, and myExeDev and myDeviceType stay unassigned here.
        /// </summary>
        public Process(int devID)
        {
            myID = devID;

            mySharePara.myDevId = myID;
            mySharePara.myLog = new Platform.Log(myID);
            mySharePara.myLog.TurnLogOn(true);
            mySharePara.myLaser = SensorFactory.GetSensor(devID);
            mySharePara.myStorage = StorageFactory.getStorage(devID);
            int groupId = 0;
            // A failed lookup is only logged, and construction goes on with whatever value the
            // call wrote to groupId.
            if (!mySharePara.myStorage.GetEnableWorkGroup(out groupId))
            {
                mySharePara.myLog.DBP_Line("Cannot get Enable work group");
            }
            mySharePara.groupId = groupId;
            Dictionary<string, object> reInfo = mySharePara.myStorage.LoadBasicParam();
            if (reInfo == null)
            {
                mySharePara.myLog.DBP_Line("Cannot load basic param!");
                return;
            }
            // Throws if DeviceType is missing or is not an integer. The value is cast straight to
            // the enum without a range check.
            Platform.DeviceType devType = (Platform.DeviceType)(int.Parse(reInfo["DeviceType"].ToString()));
            //处理硬件选择
            if (devType == Platform.DeviceType.ABBRobot)
            {
                AbbRobotCreator robotCreator = new AbbRobotCreator();
                mySharePara.myExeDev = robotCreator.FactoryMethod();
            }
            else if (devType == Platform.DeviceType.SM_3Axis)
            {
                SM_3Axis_Creator smCreator = new SM_3Axis_Creator();
                mySharePara.myExeDev = smCreator.FactoryMethod();
            }
            myDeviceType = devType;

            myPrepare = new Prepare(ref mySharePara);
            myRecog = new Recognition(ref mySharePara);
            myWeldMotion = new WeldMotion(ref mySharePara);
            myInputTrigger = new InputTrigger(ref mySharePara);
            myFinish = new Finish(ref mySharePara);
            // Unlike the other stages, ScanNode is built from the device id and not from
            // mySharePara.
            myScanNode = new ScanNode(devID);
        }

        /// <summary>
        /// 一定要调用才能开始执行自动流程，不调用则只有初始化
        /// </summary>
        public void Start()
        {
            // The null checks stop a second thread from starting and skip starting when the
            // constructor returned early.
            if (myThread == null && myRecog != null)
            {
                // Clears this device's button before the loop begins, so any press stored earlier
                // is discarded.
                myVirtualBtnArray[myID] = VIRTUAL_BTN.NONE;
                myThread = new Thread(ProcessThread);
                myThread.Start();
            }
        }
        public bool IsReady()
        {
            // Depends on myExeDev having been created in the constructor.
            return mySharePara.myExeDev.IsOnline();
        }
        /// <summary>
        /// Ids 6 and above are ignored even though the array has 10 slots. A negative id throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void SetVirtualBtn(int devID, VIRTUAL_BTN btn)
        {
            if (devID >= 6)
            {
                return;
            }
            // The slot is written only when the value changes. The worker passes this slot by ref
            // to InputTrigger, which can read it and reset it.
            if (btn == myVirtualBtnArray[devID])
            {
                return;
            }
            myVirtualBtnArray[devID] = btn;
        }
        /// <summary>
        /// The new group is used by the next LoadWP and Generate calls. It does not restart a
        /// workpiece already in progress.
        /// </summary>
        public void SetGroupId(int id)
        {
            mySharePara.groupId = id;
        }
        /// <summary>
        /// Chooses which output GenerateWeldInfo fills: myWeldNodeList when true, myWeldPathList
        /// when false. WeldMotion receives both lists.
        /// </summary>
        public void SetWeldUnderNodeMode(bool flag)
        {
            myWeldUnderNodeMode = flag;
        }

        private Thread myThread = null;
        public SharePara mySharePara = new SharePara();
        /// <summary>
        /// Static, so SetVirtualBtn can reach it without an instance.
        /// </summary>
        private static VIRTUAL_BTN[] myVirtualBtnArray = new VIRTUAL_BTN[10];
        /// <summary>
        /// Written only through the ref arguments in ProcessThread. It starts at the enum's zero
        /// value.
        /// </summary>
        private Platform.SYS_STA mySta;
        public Recognition myRecog;
        public WeldMotion myWeldMotion;
        private InputTrigger myInputTrigger;
        private Prepare myPrepare;
        private Finish myFinish;
        private ScanNode myScanNode;
        /// <summary>
        /// Replaced by FindNextEnabledWp for each enabled workpiece's WPType, and null until the
        /// first one is found.
        /// </summary>
        private WeldPath myWeldPath;
        private int myID;
        private Platform.DeviceType myDeviceType;
        private bool myWeldUnderNodeMode = false;
        private List<Node> myScanNodeList = new List<Node>();
        private List<ScanResult> myScanResultList = new List<ScanResult>();
        private List<WeldPath.Node> myWeldNodeList = new List<WeldPath.Node>();
        private List<WeldPath.Path> myWeldPathList = new List<WeldPath.Path>();
        /// <summary>
        /// Must run after the constructor and before Start. A missing SensorIP, PlcIp or PlcPort
        /// key, or any missing axis key, stops it. PlcIp is checked and returns false, while the
        /// others throw KeyNotFoundException.
        /// </summary>
        public bool Init()
        {
            Dictionary<string, object> reInfo = new Dictionary<string, object>();
            Dictionary<string, object> allPara = mySharePara.myStorage.LoadBasicParam();
            {
                string sensorIp = allPara["SensorIP"].ToString();
                int sensorPort;
                // SensorPort is optional; 0 is passed to the sensor when it is absent.
                if (allPara.ContainsKey("SensorPort"))
                {
                    sensorPort = int.Parse(allPara["SensorPort"].ToString());
                }
                else
                {
                    sensorPort = 0;
                }
                mySharePara.myLog.DBP("传感器初始化ip: {0}:{1}\r\n", sensorIp, sensorPort);
                if (!mySharePara.myLaser.Init(sensorIp, sensorPort))
                {
                    mySharePara.myLog.DBP("传感器初始化失败！\r\n");
                    return false;
                }
                mySharePara.myLog.DBP("传感器初始化成功！\r\n");
            }

            {
                if (!allPara.ContainsKey("PlcIp"))
                {
                    mySharePara.myLog.DBP("没有设置机器人/PLC IP地址！\r\n");
                    return false;
                }
                string devIp = allPara["PlcIp"].ToString();
                reInfo.Add("ip", devIp);
                string devPort = allPara["PlcPort"].ToString();
                reInfo.Add("port", devPort);
                mySharePara.myExeDev.Start(reInfo);
                // Busy-polls IsOnline with no sleep. Seconds is the seconds component of the span,
                // so at 5.2 s it reads 5 and the wait ends with false.
                DateTime srtT = DateTime.Now;
                while (!mySharePara.myExeDev.IsOnline())
                {
                    DateTime curT = DateTime.Now;
                    TimeSpan elapsedT = curT - srtT;
                    if (elapsedT.Seconds >= 5)
                    {
                        mySharePara.myLog.DBP("机器人连接超时！\r\n");
                        return false;
                    }
                }
                mySharePara.myLog.DBP("机器人连接成功！\r\n");

                // The three-axis device needs per-axis parameters: index 0 is X, 1 is Y and 2 is
                // Z. All values are passed as strings.
                if (myDeviceType == Platform.DeviceType.SM_3Axis)
                {
                    Dictionary<string, object> axisX = new Dictionary<string, object>();
                    Dictionary<string, object> axisY = new Dictionary<string, object>();
                    Dictionary<string, object> axisZ = new Dictionary<string, object>();
                    axisX.Add("singleCirclePulseNum", allPara["SglCirPusX"].ToString());
                    axisX.Add("singleCirceDis", allPara["SglCirDisX"].ToString());
                    axisX.Add("resetDir", allPara["ResetDirX"].ToString());
                    axisX.Add("resetDirIsForward", allPara["ResetDirFwdX"].ToString());
                    axisX.Add("totalDis", allPara["TotalDisX"].ToString());
                    axisX.Add("resetPosCoord", allPara["ResetPosX"].ToString());
                    axisX.Add("jogSpeed", allPara["JogSpdX"].ToString());
                    axisX.Add("leaveLmtStepDis", allPara["AwyLmtStpX"].ToString());
                    axisX.Add("resetSpeed", allPara["ResetSpdX"].ToString());


                    axisY.Add("singleCirclePulseNum", allPara["SglCirPusY"].ToString());
                    axisY.Add("singleCirceDis", allPara["SglCirDisY"].ToString());
                    axisY.Add("resetDir", allPara["ResetDirY"].ToString());
                    axisY.Add("resetDirIsForward", allPara["ResetDirFwdY"].ToString());
                    axisY.Add("totalDis", allPara["TotalDisY"].ToString());
                    axisY.Add("resetPosCoord", allPara["ResetPosY"].ToString());
                    axisY.Add("jogSpeed", allPara["JogSpdY"].ToString());
                    axisY.Add("leaveLmtStepDis", allPara["AwyLmtStpY"].ToString());
                    axisY.Add("resetSpeed", allPara["ResetSpdY"].ToString());


                    axisZ.Add("singleCirclePulseNum", allPara["SglCirPusZ"].ToString());
                    axisZ.Add("singleCirceDis", allPara["SglCirDisZ"].ToString());
                    axisZ.Add("resetDir", allPara["ResetDirZ"].ToString());
                    axisZ.Add("resetDirIsForward", allPara["ResetDirFwdZ"].ToString());
                    axisZ.Add("totalDis", allPara["TotalDisZ"].ToString());
                    axisZ.Add("resetPosCoord", allPara["ResetPosZ"].ToString());
                    axisZ.Add("jogSpeed", allPara["JogSpdZ"].ToString());
                    axisZ.Add("leaveLmtStepDis", allPara["AwyLmtStpZ"].ToString());
                    axisZ.Add("resetSpeed", allPara["ResetSpdZ"].ToString());
                    // The || short-circuits, so if X fails, Y and Z are not sent.
                    if (!mySharePara.myExeDev.SetPara(0, axisX) || !mySharePara.myExeDev.SetPara(1, axisY) || !mySharePara.myExeDev.SetPara(2, axisZ))
                    {
                        mySharePara.myLog.DBP("设置电机参数失败！\r\n");
                        return false;
                    }
                }

            }

            // Log cleanup runs only after every connection step has succeeded.
            mySharePara.myLog.FileClear(100);
            return true;
        }
        /// <summary>
        /// On failure it increments wpId and sets FIND_NEXT_ENABLED_WP, so the failed workpiece is
        /// skipped rather than retried. A popup carries the error code.
        /// </summary>
        private void GenerateScanNodes(ref Platform.SYS_STA sta)
        {
            if (Platform.SYS_STA.GENERATE_SCAN_NODE == sta)
            {
                int retCode = myScanNode.Generate(mySharePara.groupId, mySharePara.wpId, ref myScanNodeList);
                if (Platform.ErrorCode.SUCCESS != retCode)
                {
                    mySharePara.myLog.DBP("Generate scan node failed!!!!!!!!\r\n");
                    mySharePara.wpId++;
                    sta = Platform.SYS_STA.FIND_NEXT_ENABLED_WP;
                    OnMessageSend(this, new Platform.MessageEventArgs(Platform.GalroVoMessageType.SHOW_POPUP_MESSAGE, "生成扫描节点失败！错误码:" + retCode.ToString()));
                }
                else
                {
                    sta = Platform.SYS_STA.RECOGNIZING;
                }
            }
        }
        /// <summary>
        /// Uses myWeldPath chosen by FindNextEnabledWp and the scan results collected by
        /// Recognition. Failure skips to the next workpiece, the same way GenerateScanNodes does.
        /// </summary>
        private void GenerateWeldInfo(ref Platform.SYS_STA sta)
        {
            if (Platform.SYS_STA.GENERATE_WELD_PATH == sta)
            {
                int retCode=Platform.ErrorCode.SUCCESS;
                if (myWeldUnderNodeMode)
                {
                    retCode=myWeldPath.Generate(myID, mySharePara.groupId, mySharePara.wpId, myScanResultList, ref myWeldNodeList);
                }
                else
                {
                    retCode=myWeldPath.Generate(myID, mySharePara.groupId, mySharePara.wpId, myScanResultList, ref myWeldPathList);
                }
                if (Platform.ErrorCode.SUCCESS != retCode)
                {
                    mySharePara.myLog.DBP("Generate weld path failed!!!!!!!!\r\n");
                    mySharePara.wpId++;
                    sta = Platform.SYS_STA.FIND_NEXT_ENABLED_WP;
                    OnMessageSend(this, new Platform.MessageEventArgs(Platform.GalroVoMessageType.SHOW_POPUP_MESSAGE, "生成路径失败！错误码:" + retCode.ToString()));
                }
                else
                {
                    sta = Platform.SYS_STA.WELDING;
                }
            }
        }
        private Platform.SYS_STA GetSta()
        {
            return mySta;
        }
        /// <summary>
        /// Searches upward from the current wpId and does not reset it. For example, if wpId 3 is
        /// missing, 4 is disabled and 5 is enabled, it stops with wpId 5 and GENERATE_SCAN_NODE.
        /// Once wpId passes 100 the state becomes FINISH.
        /// </summary>
        private void FindNextEnabledWp(ref Platform.SYS_STA sta)
        {
            if (Platform.SYS_STA.FIND_NEXT_ENABLED_WP == sta)
            {
                // Storage is refreshed first, so edits made since the last search are seen.
                mySharePara.myStorage.refreshData();
                while (true)
                {
                    if (mySharePara.wpId > 100)
                    {
                        sta = Platform.SYS_STA.FINISH;
                        break;
                    }
                    Dictionary<string, object> reInfo = mySharePara.myStorage.LoadWP(mySharePara.groupId, mySharePara.wpId);
                    if (reInfo == null)
                    {
                        mySharePara.myLog.DBP("wp{0} is null or not enabled...\r\n", mySharePara.wpId);
                        mySharePara.wpId++;
                        continue;
                    }
                    // A missing WPEnable counts as disabled. Any value other than a bool string
                    // makes bool.Parse throw on the worker thread.
                    if (reInfo.ContainsKey("WPEnable") && bool.Parse(reInfo["WPEnable"].ToString()))
                    {
                        mySharePara.myLog.DBP("wp{0} is enabled...\r\n", mySharePara.wpId);
                        Platform.WPType wpType = (Platform.WPType)int.Parse(reInfo["WPType"].ToString());
                        myWeldPath = PathFactory.getWeldPathByType(wpType, myID);
                        sta = Platform.SYS_STA.GENERATE_SCAN_NODE;
                        break;
                    }
                    mySharePara.myLog.DBP("wp{0} is null or not enabled...\r\n", mySharePara.wpId);
                    mySharePara.wpId++;
                }
            }
        }

        /// <summary>
        /// The loop never exits. Each stage sees the state that the stages before it set in the
        /// same pass, so a run of transitions can finish in one iteration. Reordering the calls
        /// changes which transitions happen together.
        /// </summary>
        private void ProcessThread()
        {
            ScanPose scanPose = new ScanPose();
            // Recognition fills resetCoord by ref, and WeldMotion reads it later in the same pass.
            MotionMidware.Coord resetCoord = new Coord();
            #region 跑流程
            while (true)
            {
                myInputTrigger.LoopCall(ref mySta, ref myVirtualBtnArray[myID], ref myWeldMotion);
                myPrepare.LoopCall(ref mySta);
                FindNextEnabledWp(ref mySta);
                GenerateScanNodes(ref mySta);
                myRecog.LoopCall(ref mySta, ref myScanNodeList, ref myScanResultList, ref resetCoord);
                GenerateWeldInfo(ref mySta);

                // When the scan list is empty, the pose from an earlier pass or the default
                // ScanPose is sent to WeldMotion.
                if (myScanNodeList.Count >= 1)
                {
                    scanPose = myScanNodeList[0].scanPose;
                }
                myWeldMotion.LoopCall(ref mySta, ref myWeldNodeList, ref myWeldPathList, scanPose, resetCoord);
                myFinish.LoopCall(ref mySta);
                // The 1 ms sleep keeps the loop from spinning a core at full speed.
                Thread.Sleep(1);
            }
            #endregion 跑流程
        }

    }
}

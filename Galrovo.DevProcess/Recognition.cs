/*
 * Runs a polled state machine that moves the robot through a list of scan nodes, reads a laser
 * height profile at each node, finds a lap or corner seam point in it and collects ScanResults in
 * the caller's list before setting the system state to weld path generation. LoopCall is meant to
 * be called repeatedly while the system state is RECOGNIZING, and each call runs exactly one step.
 * The run goes IDLE (load nodes, speeds, axis directions), then OFFSET (move to the workpiece
 * offset plus the first scan pose), then, for each node, GOTO_SCAN_START_POS, its wait, SCAN and
 * SCAN_WAIT, until the index passes the last node. A failed scan retries the same node up to its
 * retryTimes, shifted by moveDis per attempt, and the last failure stops the run. Positions found
 * by position-type scans feed myRelativeOrigin and m_PosScanRetryDis, which persist from node to
 * node and shift later scan start positions.
 */
using Galrovo.Algorithm;
using Galrovo.Path;
using Galrovo.Platform;
using Galrovo.Sensor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Galrovo.DevProcess
{
    /// <summary>
    /// All progress between LoopCall invocations lives in the fields below, so one instance serves
    /// one recognition run at a time. Storage, motion device, laser, log, device id and workpiece
    /// ids are all reached through the shared SharePara.
    /// </summary>
    public class Recognition
    {
        public delegate void RecogMessageEventHandler(object sender, MessageEventArgs e);
        /// <summary>
        /// Carries UI-facing output: status and warning texts, and laser frames with the found
        /// point for display. Raised directly in OnOffset and through OnMessageSend in OnScan.
        /// </summary>
        public event RecogMessageEventHandler MessageSend;
        /// <summary>
        /// Steps of a run. OFFSET_WAIT and GOTO_SCAN_START_POS_WAIT poll the device until the
        /// commanded move finishes, while SCAN_WAIT only advances to the next node on the following
        /// call.
        /// </summary>
        enum STA
        {
            IDLE = 0,
            OFFSET,
            OFFSET_WAIT,
            GOTO_SCAN_START_POS,
            GOTO_SCAN_START_POS_WAIT,
            SCAN,
            SCAN_WAIT
        };
        /// <summary>
        /// Reset to IDLE when LoopCall sees a system state other than RECOGNIZING, after the last
        /// node, and by Stop, so the next RECOGNIZING run starts by reloading everything in OnIdle.
        /// </summary>
        STA mySta = STA.IDLE;
        /// <summary>
        /// Index into myScanNodeList of the node being worked on. It advances only in
        /// ScanNodeEnableCheck (disabled node) and OnScanWait (after SCAN).
        /// </summary>
        int myScanNodeIndex = 0;
        /// <summary>
        /// Failed attempts at the current node. NeedRetry increments it, OnGotoScanStartPos and
        /// ModifyScanStartPos multiply moveDis by it, and OnOffsetWait and OnScanWait reset it to
        /// zero.
        /// </summary>
        int myScanRetryCtr = 0;
        List<Node> myScanNodeList = new List<Node>();
        /// <summary>
        /// Sum of seam offsets found by POS_REC or POSITION scans, truncated to int. Its x and y
        /// are added to every later scan start position. It is zeroed in OnIdle.
        /// </summary>
        MotionMidware.Coord myRelativeOrigin = new MotionMidware.Coord();
        /// <summary>
        /// Prefix for saved bitmap names. It is appended after "./Log/&lt;device id&gt;/", so the
        /// leading "./" resolves inside that device folder.
        /// </summary>
        const string imageNameHead = "./RecImg_";
        /// <summary>
        /// Raises MessageSend only when a handler is attached.
        /// </summary>
        public void OnMessageSend(object sender, MessageEventArgs e)
        {
            MessageSend?.Invoke(sender, e);
        }
        /// <summary>
        /// Speed for the OFFSET move, read from SpdPos in OnIdle.
        /// </summary>
        int myOffsetSpeed = 0;
        /// <summary>
        /// Speed for every scan start move, read from SpdScanPos in OnIdle.
        /// </summary>
        int myScanPosSpeed = 0;
        /// <summary>
        /// Half-width of the laser height window around centerHeight, read from LaserRange in
        /// OnIdle. It is used for noise filtering, clamping and the sample encoding in ResampleEx,
        /// and for AlgLap.CfgDataRange.
        /// </summary>
        int mySensorRange = 0;
        /// <summary>
        /// After OnIdle this is the same list object the caller passed as resultList, so each Add
        /// here is visible to the caller immediately.
        /// </summary>
        List<ScanResult> myScanResultList = new List<ScanResult>();
        SharePara mySharePara = new SharePara();
        /// <summary>
        /// Scan pose of node 0. The OFFSET move already includes it, so OnGotoScanStartPos
        /// subtracts it from every node's target.
        /// </summary>
        ScanPose myFirstScanPos = new ScanPose();
        /// <summary>
        /// The object passed in replaces the placeholder SharePara, and every step afterwards reads
        /// and writes through it.
        /// </summary>
        public Recognition(ref SharePara sharePara)
        {
            mySharePara = sharePara;
        }

        /// <summary>
        /// OFFSET step: moves from the current point to the workpiece start plus the first scan
        /// pose in one SPACE move. On success it enters OFFSET_WAIT. On any failure it returns with
        /// the state unchanged, so the whole step repeats on the next LoopCall.
        /// </summary>
        void OnOffset()
        {
            MotionMidware.Coord coord = new MotionMidware.Coord();

            // Workpiece record selected by the shared groupId and wpId. Stop increments wpId, so a
            // stopped run reads the next record the next time.
            var basicDataItem = mySharePara.myStorage.LoadWP((mySharePara.groupId), mySharePara.wpId);
            WPType wpType = (WPType)int.Parse(basicDataItem["WPType"].ToString());
            MessageSend?.Invoke(this, new MessageEventArgs(GalroVoMessageType.STATUS_NORMAL, "开始工作，工件编号: " + mySharePara.groupId.ToString() + "-" + mySharePara.wpId.ToString()));
            mySharePara.myLog.DBP_Line("------------------------------------------------------------------------------------------------------------------------------");
            mySharePara.myLog.DBP_Line("开始工件初始偏移... ,编号:" + mySharePara.groupId.ToString() + "-" + mySharePara.wpId.ToString() + " " + wpType.ToDescription());
            // Zeroing the device position before the move makes the offset move relative to where
            // the robot stands now; if SetPos reports failure, nothing moves this call.
            coord.x = 0;
            coord.y = 0;
            coord.z = 0;
            coord.rx = 0;
            coord.ry = 0;
            coord.rz = 0;
            if (mySharePara.myExeDev.SetPos(coord) == false)
            {
                return;
            }

            // The store is refreshed before the global offsets are read, so values saved since the
            // last run take effect.
            mySharePara.myStorage.refreshData();
            var basicParam = mySharePara.myStorage.LoadBasicParam();
            int wkOffsetX = int.Parse(basicParam["WkInitOfsX"].ToString());
            int wkOffsetY = int.Parse(basicParam["WkInitOfsY"].ToString());
            int wkOffsetZ = int.Parse(basicParam["WkInitOfsZ"].ToString());
            // Each axis sums the workpiece offset, the global offset and, for x and y, the first
            // scan pose signed by the reversal flag. For example, WPOffsetX 200, WkInitOfsX 10, dx
            // 30 and X reversed give 200 + 10 - 30 = 180.
            coord.x += int.Parse(basicDataItem["WPOffsetX"].ToString()) + wkOffsetX;
            coord.y += int.Parse(basicDataItem["WPOffsetY"].ToString()) + wkOffsetY;
            coord.z += int.Parse(basicDataItem["WPOffsetZ"].ToString()) + wkOffsetZ;
            bool isXRev = Convert.ToBoolean(basicDataItem["WPXRev"]);
            bool isYRev = Convert.ToBoolean(basicDataItem["WPYRev"]);
            int xMovDir = (isXRev) ? -1 : 1;
            int yMovDir = (isYRev) ? -1 : 1;
            // Index 0 requires a non-empty node list at this point. The OnGotoScanStartPos
            // empty-list check comes only after this step.
            myFirstScanPos = myScanNodeList[0].scanPose;
            coord.x += xMovDir * myFirstScanPos.dx;
            coord.y += yMovDir * myFirstScanPos.dy;
            coord.z += myFirstScanPos.dz;

            mySharePara.myLog.DBP("整体初始偏移...\r\n");
            mySharePara.myLog.DBP("X - dis:" + wkOffsetX.ToString() + ", ");
            mySharePara.myLog.DBP("Y - dis:" + wkOffsetY.ToString() + ", ");
            mySharePara.myLog.DBP("Z - dis:" + wkOffsetZ.ToString() + "\r\n");
            mySharePara.myLog.DBP("工件初始偏移...\r\n");
            mySharePara.myLog.DBP("X - dis:" + coord.x.ToString() + ", ");
            mySharePara.myLog.DBP("Y - dis:" + coord.y.ToString() + ", ");
            mySharePara.myLog.DBP("Z - dis:" + coord.z.ToString() + "\r\n");
            mySharePara.myLog.DBP("初始扫描姿态...\r\n");
            mySharePara.myLog.DBP("X - dis:" + myFirstScanPos.dx.ToString() + ", ");
            mySharePara.myLog.DBP("Y - dis:" + myFirstScanPos.dy.ToString() + ", ");
            mySharePara.myLog.DBP("Z - dis:" + myFirstScanPos.dz.ToString() + "\r\n");
            mySharePara.myLog.DBP("speed:" + myOffsetSpeed.ToString() + "\r\n");

            // A rejected move is only logged, and the state stays OFFSET, so SetPos and the offset
            // computation are redone on the next call.
            if (mySharePara.myExeDev.Mov(MotionMidware.CoordType.SPACE, coord, myOffsetSpeed) == false)
            {
                mySharePara.myLog.DBP("[attention]:init offset error!!!!");
                return;
            }
            mySta = STA.OFFSET_WAIT;
        }

        /// <summary>
        /// OFFSET_WAIT step: waits for the offset move, then zeroes the position again so the scan
        /// node coordinates used afterwards are measured from this end point.
        /// </summary>
        void OnOffsetWait()
        {
            MotionMidware.Coord coord = new MotionMidware.Coord();
            // Not done yet: return and poll again on the next LoopCall.
            if (mySharePara.myExeDev.MovIsDone(MotionMidware.CoordType.TCP) == false)
            {
                return;
            }
            coord.x = 0;
            coord.y = 0;
            coord.z = 0;
            // If SetPos fails, the state stays OFFSET_WAIT; MovIsDone is polled again and SetPos
            // retried on the next call.
            if (mySharePara.myExeDev.SetPos(coord) == false)
            {
                return;
            }
            mySharePara.myExeDev.GetAbsPos(ref coord);
            mySharePara.myLog.DBP("初始偏移完成.... abs pos: " + coord.ToString() + "\r\n");
            // The first node starts with no retry shift.
            myScanRetryCtr = 0;
            mySta = STA.GOTO_SCAN_START_POS;
        }

        /// <summary>
        /// Returns true when the current node is enabled. For a disabled node it records a
        /// placeholder result, advances the index and returns false so the caller skips the move;
        /// the state stays GOTO_SCAN_START_POS, so each following call handles one more node.
        /// </summary>
        bool ScanNodeEnableCheck(ref SYS_STA sysSta)
        {
            if (myScanNodeList[myScanNodeIndex].enable == false)
            {
                mySharePara.myLog.DBP("[attention]:scan node {0} is not enabled...\r\n", myScanNodeIndex);

                // The placeholder has recPt zero and the node's own coordinate as scanPos. Because
                // of it, results keep consecutive ids and one entry per node in node order.
                ScanResult result = new ScanResult();
                result.id = (myScanResultList.Count + 1);
                result.pathType = myScanNodeList[myScanNodeIndex].type;
                result.refID = myScanNodeList[myScanNodeIndex].refID;
                result.node = myScanNodeList[myScanNodeIndex];
                result.recPt.x = 0;
                result.recPt.y = 0;
                result.recPt.z = 0;
                result.scanPos = result.node.coord;
                myScanResultList.Add(result);

                myScanNodeIndex = myScanNodeIndex + 1;
                // A disabled last node finishes the run the same way OnScanWait does. This path
                // has no access to the caller's firstPosScanRetryDis, so that value is left as it
                // was.
                if (myScanNodeIndex >= myScanNodeList.Count)
                {
                    mySharePara.myLog.DBP("Recongnition Done!\r\n");
                    for (int i = 0; i < myScanResultList.Count; i++)
                    {
                        mySharePara.myLog.DBP("{0} = {1}\r\n", i, myScanResultList[i].ToString());
                    }
                    mySta = STA.IDLE;
                    mySharePara.myExeDev.SensorShieldOn(false);
                    mySharePara.myLaser.CheckConnect(true);
                    sysSta = SYS_STA.GENERATE_WELD_PATH;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Offset along a node's moveDir computed by ModifyScanStartPos for position-type scans.
        /// Its x and y are added to every later scan start, it keeps its value across nodes, and
        /// OnScanWait hands it to the caller at the end. Only OnIdle zeroes it.
        /// </summary>
        MotionMidware.Coord m_PosScanRetryDis = new MotionMidware.Coord();
        /// <summary>
        /// Last commanded scan start with the scan pose translation removed. ModifyScanStartPos
        /// stores it as the result's node coordinate.
        /// </summary>
        MotionMidware.Coord m_currentScanPos = new MotionMidware.Coord();
        /// <summary>
        /// GOTO_SCAN_START_POS step: builds the TCP target for the current node and commands the
        /// move; on success it enters GOTO_SCAN_START_POS_WAIT.
        /// </summary>
        void OnGotoScanStartPos(ref SYS_STA sysSta)
        {
            MotionMidware.Coord coord = new MotionMidware.Coord();
            // With an empty list this logs and returns on every call without changing state, so
            // the run stays here for as long as the system state remains RECOGNIZING.
            if (myScanNodeList.Count == 0)
            {
                mySharePara.myLog.DBP("[attention]:goto scan start pos error, no scan node list !!!!\r\n");
                return;
            }
            if (ScanNodeEnableCheck(ref sysSta) == false)
            {
                return;
            }

            mySharePara.myLog.DBP_Line("---------------------------------------------------------------------");
            mySharePara.myLog.DBP("goto scan start pos, pos:{0}, speed:{1}\r\n", myScanNodeList.ElementAt<Node>(myScanNodeIndex).ToString(), myScanPosSpeed);
            mySharePara.myLog.DBP("scan pos before:{0}\r\n", myScanNodeList[myScanNodeIndex].coord.ToString());

            // The laser connection check is switched off before moving and switched back on only
            // where the run completes, in ScanNodeEnableCheck and OnScanWait.
            mySharePara.myLaser.CheckConnect(false);

            var basicDataItem = mySharePara.myStorage.LoadWP(mySharePara.groupId, mySharePara.wpId);
            bool isXRev = Convert.ToBoolean(basicDataItem["WPXRev"]);
            bool isYRev = Convert.ToBoolean(basicDataItem["WPYRev"]);
            int xMovDir = (isXRev) ? -1 : 1;
            int yMovDir = (isYRev) ? -1 : 1;

            // Target = node coordinate + signed scan pose - signed first scan pose + relative
            // origin + retry offset + moveDis × retry count. Example along x with no reversal:
            // coord 100, dx 20, first dx 10, origin 3, retry offset 0, moveDis 5 on X and 2
            // retries give 100 + 20 - 10 + 3 + 0 + 10 = 123.
            coord = myScanNodeList[myScanNodeIndex].coord;
            coord.x += xMovDir * myScanNodeList[myScanNodeIndex].scanPose.dx;
            coord.y += yMovDir * myScanNodeList[myScanNodeIndex].scanPose.dy;
            coord.z += myScanNodeList[myScanNodeIndex].scanPose.dz;

            mySharePara.myLog.DBP("scanPose:{0}\r\n", myScanNodeList[myScanNodeIndex].scanPose.ToString());

            // The first scan pose is already part of the zeroed reference set after the offset
            // move, so it is taken back out here.
            coord.x -= xMovDir * myFirstScanPos.dx;
            coord.y -= yMovDir * myFirstScanPos.dy;
            coord.z -= myFirstScanPos.dz;

            mySharePara.myLog.DBP("myFirstScanPos:{0}\r\n", myFirstScanPos.ToString());

            // Only x and y take the relative origin and retry offset; z ignores
            // m_PosScanRetryDis.z and myRelativeOrigin.z.
            coord.x += myRelativeOrigin.x + m_PosScanRetryDis.x;
            coord.y += myRelativeOrigin.y + m_PosScanRetryDis.y;
            mySharePara.myLog.DBP("m_PosScanRetryDis:{0}\r\n", m_PosScanRetryDis.ToString());
            mySharePara.myLog.DBP("myRelativeOrigin:{0}\r\n", myRelativeOrigin.ToString());

            // Orientation comes straight from the node's scan pose and replaces whatever rx, ry
            // and rz the node coordinate held.
            coord.rx = myScanNodeList[myScanNodeIndex].scanPose.rx;
            coord.ry = myScanNodeList[myScanNodeIndex].scanPose.ry;
            coord.rz = myScanNodeList[myScanNodeIndex].scanPose.rz;
            // On the first attempt myScanRetryCtr is 0, so there is no shift. Each retry moves the
            // start a further moveDis along the node's axis. Any other moveDir value adds nothing.
            switch (myScanNodeList[myScanNodeIndex].moveDir)
            {
                case MotionMidware.AxisType.X:
                    coord.x += myScanNodeList[myScanNodeIndex].moveDis * myScanRetryCtr;
                    break;
                case MotionMidware.AxisType.Y:
                    coord.y += myScanNodeList[myScanNodeIndex].moveDis * myScanRetryCtr;
                    break;
                case MotionMidware.AxisType.Z:
                    coord.z += myScanNodeList[myScanNodeIndex].moveDis * myScanRetryCtr;
                    break;
            }
            mySharePara.myLog.DBP("scan pos after:{0}\r\n", coord.ToString());


            // A rejected move keeps this state, so the next call recomputes the same target and
            // tries again.
            if (mySharePara.myExeDev.Mov(MotionMidware.CoordType.TCP, coord, myScanPosSpeed) == false)
            {
                mySharePara.myLog.DBP("[attention]:goto scan start pos error!!!!");
                return;
            }
            // The stored scan start keeps the rotations and the retry and origin shifts but
            // removes the dx, dy, dz pose translation that was just added.
            m_currentScanPos = coord.copy();
            m_currentScanPos.x -= xMovDir * myScanNodeList[myScanNodeIndex].scanPose.dx;
            m_currentScanPos.y -= yMovDir * myScanNodeList[myScanNodeIndex].scanPose.dy;
            m_currentScanPos.z -= myScanNodeList[myScanNodeIndex].scanPose.dz;
            mySharePara.myLog.DBP("my current ScanPos:{0}\r\n", m_currentScanPos.ToString());

            mySta = STA.GOTO_SCAN_START_POS_WAIT;
        }

        /// <summary>
        /// GOTO_SCAN_START_POS_WAIT step: polls until the TCP move is done, logs the absolute
        /// position and enters SCAN.
        /// </summary>
        void OnGotoScanStartPosWait()
        {
            if (mySharePara.myExeDev.MovIsDone(MotionMidware.CoordType.TCP) == false)
            {
                return;
            }
            MotionMidware.Coord coord = new MotionMidware.Coord();
            mySharePara.myExeDev.GetAbsPos(ref coord);
            mySharePara.myLog.DBP("goto scan start pos done! abs pos={0}\r\n", coord.ToString());
            mySta = STA.SCAN;
        }

        /// <summary>
        /// Turns one laser frame into at most 250 evenly spaced height samples centred on the
        /// frame's x = 0 crossing, for AlgLap. It returns false when there are fewer than 6 rows or
        /// no usable origin. On success, dataResampleNum and startPosX give the sample count and
        /// the x of the first sample.
        /// </summary>
        public bool ResampleEx(float[,] frameData0, ref ushort[] dataResample, ref ushort dataResampleNum, ushort step, ref short startPosX, int sensorRange, float centerHeight, bool revertHeight, Log myLog)
        {
            // frameData0 is read as rows of x in column 0 and height in column 1.
            int dataIndexMax = frameData0.GetLength(0);
            int xOriginId = 0;
            int i = 0;
            // The origin must lie more than 3 rows from either end of the frame.
            const int VALID_START_ID = 3;
            int dataIndexMin = VALID_START_ID;
            int dataIndexMax2 = dataIndexMax - VALID_START_ID;
            float stepEx, xOrigin, yVal;
            ushort maxDis, yDis;
            bool ret;
            int j = 0;
            int revert = (revertHeight) ? -1 : 1;

            // Fewer than 6 raw rows cannot hold an origin with 3 rows on each side.
            if (dataIndexMax < 2 * VALID_START_ID)
            {
                myLog.DBP("采集到数据太少，dataNum " + dataIndexMax.ToString() + "< " + (2 * VALID_START_ID).ToString());
                return false;
            }

            ushort[] data1 = new ushort[dataIndexMax];
            ushort[] data2 = new ushort[dataIndexMax];
            ushort data1Cnt = 0;
            ushort data2Cnt = 0;
            // At most 125 samples are kept on each side of the origin.
            ushort halfOut = 125;
            ushort offsetStart = 0;

            ushort[] tmpData1 = new ushort[dataIndexMax];
            float[,] frameData1 = new float[0, 0];

            myLog.DBP_Line("去噪点");
            // Points outside centerHeight ± (sensorRange + 10) are dropped first; all later
            // indexing uses the filtered array frameData1 and its row count.
            AlgCommon.RemoveNoisePoints(frameData0, out frameData1, centerHeight - sensorRange - 10, centerHeight + sensorRange + 10, myLog);
            int dataIndexMax1 = frameData1.GetLength(0);
            myLog.DBP_Line(" data num : " + dataIndexMax.ToString() + " -> " + dataIndexMax1.ToString());

            // The origin is the first row whose x is ≤ 0 while the next row's x is ≥ 0. If there
            // is no such row, xOriginId stays 0.
            for (i = 0; i < dataIndexMax1 - 1; i++)
            {
                if (frameData1[i, 0] <= 0 && frameData1[i + 1, 0] >= 0)
                {
                    xOriginId = i;
                    break;
                }
            }
            // An origin at row 0, at or below row 3, or at or above raw count minus 3 is rejected,
            // and the filtered frame is dumped to CSV. The upper bound comes from the raw row
            // count, not the filtered one.
            if ((xOriginId == 0) || (xOriginId >= dataIndexMax2) || (xOriginId <= dataIndexMin))
            {
                myLog.DBP("[WARNING!!!]:数据没有原点,xOriginID={0},dataIndexMin={1} - dataIndexMax={2}!!!\r\n", xOriginId, dataIndexMin, dataIndexMax2);
                myLog.DBP_Data_CSV(frameData1);
                return false;
            }
            myLog.DBP("原点位置{0}\r\n", xOriginId);

            myLog.DBP("重采样");
            dataResampleNum = 0;
            dataIndexMax2 = xOriginId;
            xOrigin = frameData1[xOriginId, 0];
            // step is in tenths of the frame's x unit: step 5 gives one sample every 0.5 x units.
            stepEx = step / 10.0f;
            // Left side: the sample targets start at the origin's x and step down by stepEx. Each
            // target searches again from the origin toward row 0 for the pair of rows whose x
            // values enclose it.
            for (i = 0; i < dataIndexMax2; i++)
            {
                ret = false;
                for (j = xOriginId; j > 0; j--)
                {
                    if ((xOrigin <= frameData1[j, 0]) && (xOrigin >= frameData1[j - 1, 0]))
                    {
                        // The sample is the lower of the two neighbouring heights, not an
                        // interpolation.
                        yVal = Math.Min(frameData1[j, 1], frameData1[j - 1, 1]);
                        // A height outside centerHeight ± sensorRange is set to the top of the
                        // window, centerHeight + sensorRange.
                        if ((yVal > centerHeight + sensorRange) || (yVal < centerHeight - sensorRange))
                        {
                            yVal = centerHeight + sensorRange;
                        }
                        // Encoding: (revert × (y - centerHeight) + mySensorRange) × 10. With
                        // centre 100, range 50 and y 120 this gives 700, or 300 when revertHeight
                        // is set, and a clamped value gives 1000. The offset uses the field
                        // mySensorRange; OnScan passes that same field as sensorRange, so the two
                        // agree there.
                        data1[i] = (ushort)((revert * (yVal - centerHeight) + mySensorRange) * 10);
                        xOrigin -= stepEx;
                        ret = true;
                        data1Cnt++;
                        break;
                    }
                }
                // The side ends at the first target that no pair of rows encloses.
                if (ret == false)
                {
                    break;
                }
            }

            // Right side: the targets start one step past the origin and go up in x; the origin
            // sample itself is already in data1.
            dataIndexMax2 = dataIndexMax1 - xOriginId - 1;
            xOrigin = frameData1[xOriginId, 0] + stepEx;
            for (i = 0; i < dataIndexMax2; i++)
            {
                ret = false;
                for (j = xOriginId; j < dataIndexMax1 - 1; j++)
                {
                    if ((xOrigin >= frameData1[j, 0]) && (xOrigin <= frameData1[j + 1, 0]))
                    {
                        yVal = Math.Min(frameData1[j, 1], frameData1[j + 1, 1]);
                        if ((yVal > centerHeight + sensorRange) || (yVal < centerHeight - sensorRange))
                        {
                            yVal = centerHeight + sensorRange;
                        }
                        data2[i] = (ushort)((revert * (yVal - centerHeight) + mySensorRange) * 10);
                        xOrigin += stepEx;
                        ret = true;
                        data2Cnt++;
                        break;
                    }
                }
                if (ret == false)
                {
                    break;
                }
            }
            dataIndexMax2 = data1Cnt;
            // data1 was filled from the origin outward, so it is copied reversed, and data2 is
            // appended after it. This leaves tmpData1 in increasing x with the origin sample at
            // index data1Cnt - 1.
            for (i = 0; i < dataIndexMax2; i++)
            {
                tmpData1[i] = data1[dataIndexMax2 - 1 - i];
            }
            dataIndexMax2 = data2Cnt;
            for (i = 0; i < dataIndexMax2; i++)
            {
                tmpData1[data1Cnt + i] = data2[i];
            }

            // Trimming keeps the 125 left samples nearest the origin by skipping the farthest
            // ones. For example, 140 left samples give offsetStart 15 and data1Cnt 125; the right
            // side is cut to its first 125.
            offsetStart = 0;
            if (data1Cnt >= halfOut)
            {
                offsetStart = (ushort)(data1Cnt - halfOut);
                data1Cnt = halfOut;
            }
            if (data2Cnt >= halfOut)
            {
                data2Cnt = halfOut;
            }
            // startPosX is minus the left sample count times step, in the same tenths units. With
            // 125 left samples and step 5 it is -625, so sample k lies at -625 + 5k.
            startPosX = (short)(data1Cnt * step);
            startPosX = (short)(0 - startPosX);
            dataResampleNum = (ushort)(data1Cnt + data2Cnt);
            // dataResample must already hold dataResampleNum entries, which is at most 250.
            for (i = 0; i < dataResampleNum; i++)
            {
                dataResample[i] = tmpData1[offsetStart + i];
            }
            return true;
        }

        /// <summary>
        /// Counts one more failed attempt at the current node and returns true while the count
        /// stays below retryTimes. With retryTimes 3 the node gets three attempts in all. With
        /// retryTimes 1 or less, the first failure stops the run.
        /// </summary>
        bool NeedRetry()
        {
            myScanRetryCtr += 1;
            if (myScanRetryCtr >= myScanNodeList[myScanNodeIndex].retryTimes)
            {
                mySharePara.myLog.DBP("scan has retried {0} times......\r\n", myScanNodeList[myScanNodeIndex].retryTimes);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called after a successful find: for position-type scans it updates m_PosScanRetryDis on
        /// the node's moveDir axis, and in every case it replaces startPos with the last commanded
        /// scan start.
        /// </summary>
        void ModifyScanStartPos(ref MotionMidware.Coord startPos)
        {
            // m_isPosScan is recomputed here from the node's scan type, whatever the caller set
            // before.
            m_isPosScan = myScanNodeList[myScanNodeIndex].scanType == ScanType.POS_REC || ScanType.POSITION == myScanNodeList[myScanNodeIndex].scanType;
            if (m_isPosScan == true)
            {
                ScanNode scanNode = new ScanNode(mySharePara.myDevId);
                switch (myScanNodeList[myScanNodeIndex].moveDir)
                {
                    case MotionMidware.AxisType.X:
                        // Retry offset = moveDis × retries + node coordinate - start point of the
                        // node's referenced edge, cast to int. For example, moveDis 5, 2 retries,
                        // node x 120 and edge start x 110 give 10 + 120 - 110 = 20. Only the
                        // moveDir axis is written; the others keep earlier values.
                        m_PosScanRetryDis.x = myScanNodeList[myScanNodeIndex].moveDis * myScanRetryCtr + myScanNodeList[myScanNodeIndex].coord.x - (int)scanNode.GetEdge(mySharePara.groupId, mySharePara.wpId, myScanNodeList[myScanNodeIndex].refID).startPt.x;
                        break;
                    case MotionMidware.AxisType.Y:
                        m_PosScanRetryDis.y = myScanNodeList[myScanNodeIndex].moveDis * myScanRetryCtr + myScanNodeList[myScanNodeIndex].coord.y - (int)scanNode.GetEdge(mySharePara.groupId, mySharePara.wpId, myScanNodeList[myScanNodeIndex].refID).startPt.y;
                        break;
                    case MotionMidware.AxisType.Z:
                        m_PosScanRetryDis.z = myScanNodeList[myScanNodeIndex].moveDis * myScanRetryCtr + myScanNodeList[myScanNodeIndex].coord.z - (int)scanNode.GetEdge(mySharePara.groupId, mySharePara.wpId, myScanNodeList[myScanNodeIndex].refID).startPt.z;
                        break;

                    default:
                        break;
                }
            }
            // The result's node coordinate becomes the position the robot was actually sent to,
            // without the scan pose translation.
            startPos = m_currentScanPos;
            mySharePara.myLog.DBP("save current scan Pos to scan result:" + m_currentScanPos.ToString());
        }

        /// <summary>
        /// SCAN step: reads one laser frame, runs the lap or corner finder configured on the node,
        /// stores found points as ScanResults and enters SCAN_WAIT. When nothing is found, or the
        /// frame or resampling fails, it either goes back to GOTO_SCAN_START_POS for a retry or
        /// calls Stop.
        /// </summary>
        void OnScan(ref SYS_STA sysSta)
        {
            AlgLapCfg algCfg_wnd = new AlgLapCfg();
            AlgLapData algInput = new AlgLapData();
            AlgLap alg = new AlgLap();
            RecogPosition scanPosParam;
            short startPosX = 0;
            float xValidPos = 0;
            ScanPose scanPose = new ScanPose();
            scanPose = myScanNodeList[myScanNodeIndex].scanPose;
            // Waits 100 ms after the move is reported done before the frame is read.
            Thread.Sleep(100);
            float[,] newFrameData = new float[0, 0];
            if (mySharePara.myLaser.GetAfterDataFast(ref newFrameData) == true)
            {
                // Lap nodes recognise one point (recogNum 1) or two points from the same frame
                // (recogNum 2).
                if (myScanNodeList[myScanNodeIndex].algCfg.grooveType == GrooveType.Lap)
                {
                    if (myScanNodeList[myScanNodeIndex].recogNum == 1)
                    {
                        algCfg_wnd = (AlgLapCfg)myScanNodeList[myScanNodeIndex].algCfg;
                        mySharePara.myLog.DBP("height dif={0}, step width={1}, recogPos={2}, func id:{3}, enable:{4},dir = {5}\r\n", algCfg_wnd.heightDif, algCfg_wnd.stepWidth, algCfg_wnd.recogPosition, algCfg_wnd.funcType, myScanNodeList[myScanNodeIndex].enable, algCfg_wnd.searchDir);
                        if (ResampleEx(newFrameData, ref algInput.dataResample, ref algInput.dataResampleNum, algCfg_wnd.stepWidth, ref startPosX, mySensorRange, mySharePara.myLaser.centerHeight, mySharePara.myLaser.revertHeight, mySharePara.myLog) == true)
                        {
                            mySharePara.myLog.DBP("data resample ok, startPosx={0}\r\n", startPosX);
                            mySharePara.myLog.DBP_TransferData(algInput.dataResample, algInput.dataResampleNum);
                            ScanResult result = new ScanResult();
                            scanPosParam = algCfg_wnd.recogPosition;
                            // Gives the finder the same height window and centre that ResampleEx
                            // used to encode the samples.
                            alg.CfgDataRange(mySensorRange, (int)mySharePara.myLaser.centerHeight);
                            // A disabled node is treated as found even when Find fails, so it
                            // still produces a result here.
                            if (alg.Find(algInput, algCfg_wnd, ref result, scanPosParam, ref mySharePara.myLog) || (myScanNodeList[myScanNodeIndex].enable == false))
                            {
                                // The finder's position along the profile, recPt.y, is shifted by
                                // startPosX so it is measured from the origin sample, then negated
                                // for a negative scan direction. For example, startPosX -625 and
                                // recPt.y 700 give 75, or -75 when isPositive is false.
                                xValidPos = startPosX + result.recPt.y;
                                if (!scanPose.isPositive) xValidPos = -xValidPos;

                                LaserData vData = new LaserData();
                                vData.dir = scanPose.scanDir;
                                vData.isPositive = scanPose.isPositive;
                                // The value goes into the recPt axis that matches the scan
                                // direction. Any other direction only logs, leaving recPt as the
                                // finder set it.
                                switch (scanPose.scanDir)
                                {
                                    case MotionMidware.AxisType.X:
                                        result.recPt.x = xValidPos;
                                        break;
                                    case MotionMidware.AxisType.Y:
                                        result.recPt.y = xValidPos;
                                        break;
                                    default:
                                        mySharePara.myLog.DBP("[Error]: scan dir is not right!\r\n");
                                        break;
                                }
                                // Ids are 1-based and follow the result list length, including
                                // placeholders for disabled nodes.
                                result.id = (myScanResultList.Count + 1);
                                result.pathType = myScanNodeList[myScanNodeIndex].type;
                                result.refID = myScanNodeList[myScanNodeIndex].refID;
                                vData.grooveType = GrooveType.Lap;
                                vData.algLapFuncType = algCfg_wnd.funcType;
                                result.node = myScanNodeList[myScanNodeIndex];

                                mySharePara.myLog.DBP_Line("before result.scanPos:" + result.node.coord.ToString());

                                if (myScanNodeList[myScanNodeIndex].scanType == ScanType.POS_REC || ScanType.POSITION == myScanNodeList[myScanNodeIndex].scanType)
                                {
                                    m_isPosScan = true;
                                }
                                else
                                    m_isPosScan = false;
                                ModifyScanStartPos(ref result.node.coord);
                                result.scanPos = result.node.coord;

                                mySharePara.myLog.DBP_Line("after result.scanPos:" + result.scanPos.ToString());

                                result.node.offSet.x = 0;
                                result.node.offSet.y = 0;
                                result.node.offSet.z = 0;

                                mySharePara.myLog.DBP("scan type:{0}\r\n", myScanNodeList[myScanNodeIndex].scanType);
                                // For position-type scans the found offset is stored in the node's
                                // offSet and added, truncated to int, to myRelativeOrigin. This
                                // shifts the start of every later node: 75.6 adds 75.
                                if (myScanNodeList[myScanNodeIndex].scanType == ScanType.POS_REC || ScanType.POSITION == myScanNodeList[myScanNodeIndex].scanType)
                                {
                                    switch (scanPose.scanDir)
                                    {
                                        case MotionMidware.AxisType.X:
                                            result.node.offSet.x = xValidPos;
                                            myRelativeOrigin.x += (int)xValidPos;
                                            break;
                                        case MotionMidware.AxisType.Y:
                                            result.node.offSet.y = xValidPos;
                                            myRelativeOrigin.y += (int)xValidPos;
                                            break;
                                    }
                                }
                                myScanResultList.Add(result);
                                vData.frame = newFrameData;
                                vData.point = result.recPt;
                                vData.point.id = result.id;

                                vData.grooveType = GrooveType.Lap;
                                vData.algLapFuncType = algCfg_wnd.funcType;
                                vData.centerHeight = mySharePara.myLaser.centerHeight;
                                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_LASER_FRAME, vData));
                                // The frame with its found point is drawn into a 300×300 bitmap
                                // and saved under the device's log folder; the name is a
                                // millisecond timestamp and the result id.
                                DirectBitmap bitImage = new DirectBitmap(300, 300);
                                bitImage.ConvertRawDataToBitmap(vData);

                                int num = (vData.point == null) ? 0 
                                                                : vData.point.id;
                                DateTime dt = DateTime.Now;
                                string fileToSave = "./Log/" +  mySharePara.myDevId + "/" + imageNameHead + dt.ToString("yyMMdd_HHmmss_fff_") + num + ".bmp";
                                bitImage.Bitmap.Save(fileToSave);
                                bitImage.Bitmap.Dispose();
                                mySharePara.myLog.DBP_Line("Save image:" + fileToSave);
                            }
                            else
                            {
                                LaserData vData = new LaserData();
                                vData.ptNum = 1;
                                vData.frame = newFrameData;
                                vData.point = result.recPt;
                                vData.point.id = result.id;

                                vData.grooveType = GrooveType.Lap;
                                vData.algLapFuncType = algCfg_wnd.funcType;
                                vData.centerHeight = mySharePara.myLaser.centerHeight;
                                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_LASER_FRAME, vData));

                                DirectBitmap bitImage = new DirectBitmap(300, 300);
                                bitImage.ConvertRawDataToBitmap(vData);

                                int num = (vData.point == null) ? 0
                                                                : vData.point.id;
                                DateTime dt = DateTime.Now;
                                string fileToSave = "./Log/" + mySharePara.myDevId + "/" + imageNameHead + dt.ToString("yyMMdd_HHmmss_fff_") + num + ".bmp";
                                bitImage.Bitmap.Save(fileToSave);
                                bitImage.Bitmap.Dispose();
                                mySharePara.myLog.DBP_Line("Save image:" + fileToSave);

                                mySharePara.myLog.DBP("can not find lap....\r\n");

                                // Nodes are numbered from 1 in the warning text.
                                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.STATUS_WARNING, "扫描" + (myScanNodeIndex + 1).ToString() + "，无法找到焊缝!"));

                                // Retries go back through GOTO_SCAN_START_POS, which moves the
                                // start one more moveDis along the node's axis; when retries are
                                // used up, Stop ends the run.
                                if (NeedRetry())
                                {
                                    mySta = STA.GOTO_SCAN_START_POS;
                                }
                                else
                                {
                                    Stop(ref sysSta);
                                }
                                return;
                            }
                        }
                        else
                        {
                            // A failed resample retries without any message or saved image.
                            if (NeedRetry())
                            {
                                mySta = STA.GOTO_SCAN_START_POS;
                            }
                            else
                            {
                                Stop(ref sysSta);
                            }
                            return;
                        }
                    }
                    else if (myScanNodeList[myScanNodeIndex].recogNum == 2)
                    {
                        algCfg_wnd = (AlgLapCfg)myScanNodeList[myScanNodeIndex].algCfg;
                        mySharePara.myLog.DBP("Pt1: height dif={0}, step width={1}, recogPos={2}, func id:{3}, enable={4},dir={5}\r\n", algCfg_wnd.heightDif, algCfg_wnd.stepWidth, algCfg_wnd.recogPosition, algCfg_wnd.funcType, myScanNodeList[myScanNodeIndex].enable, algCfg_wnd.searchDir);
                        if (ResampleEx(newFrameData, ref algInput.dataResample, ref algInput.dataResampleNum, algCfg_wnd.stepWidth, ref startPosX, mySensorRange, mySharePara.myLaser.centerHeight, mySharePara.myLaser.revertHeight, mySharePara.myLog) == true)
                        {
                            mySharePara.myLog.DBP("data resample ok, startPosx={0}\r\n", startPosX);
                            mySharePara.myLog.DBP_TransferData(algInput.dataResample, algInput.dataResampleNum);
                            ScanResult result = new ScanResult();
                            alg.CfgDataRange(mySensorRange, (int)mySharePara.myLaser.centerHeight);
                            // The first point always uses LowPlainPoint, whatever recogPosition is
                            // configured.
                            if (alg.Find(algInput, algCfg_wnd, ref result, RecogPosition.LowPlainPoint, ref mySharePara.myLog) || (myScanNodeList[myScanNodeIndex].enable == false))
                            {
                                xValidPos = startPosX + result.recPt.y;
                                if (!scanPose.isPositive) xValidPos = -xValidPos;

                                LaserData vData = new LaserData();
                                vData.dir = scanPose.scanDir;
                                vData.isPositive = scanPose.isPositive;
                                switch (scanPose.scanDir)
                                {
                                    case MotionMidware.AxisType.X:
                                        result.recPt.x = xValidPos;
                                        break;
                                    case MotionMidware.AxisType.Y:
                                        result.recPt.y = xValidPos;
                                        break;
                                    default:
                                        mySharePara.myLog.DBP("[Error]: scan dir is not right!\r\n");
                                        break;
                                }
                                result.id = (myScanResultList.Count + 1);
                                result.pathType = myScanNodeList[myScanNodeIndex].type;
                                result.refID = myScanNodeList[myScanNodeIndex].refID;
                                vData.grooveType = GrooveType.Lap;
                                vData.algLapFuncType = algCfg_wnd.funcType;
                                result.node = myScanNodeList[myScanNodeIndex];
                                vData.point = result.recPt;
                                vData.point.id = result.id;

                                // The first point is stored without an image or display message
                                // and without changing myRelativeOrigin.
                                ModifyScanStartPos(ref result.node.coord);
                                result.scanPos = result.node.coord;
                                myScanResultList.Add(result);
                            }
                            else
                            {
                                LaserData vData = new LaserData();
                                vData.ptNum = 1;
                                vData.frame = newFrameData;
                                vData.point = result.recPt;
                                vData.point.id = result.id;

                                vData.grooveType = GrooveType.Lap;
                                vData.algLapFuncType = algCfg_wnd.funcType;
                                vData.centerHeight = mySharePara.myLaser.centerHeight;
                                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_LASER_FRAME, vData));

                                DirectBitmap bitImage = new DirectBitmap(300, 300);
                                bitImage.ConvertRawDataToBitmap(vData);

                                int num = (vData.point == null) ? 0
                                                                : vData.point.id;
                                DateTime dt = DateTime.Now;
                                string fileToSave = "./Log/" + mySharePara.myDevId + "/" + imageNameHead + dt.ToString("yyMMdd_HHmmss_fff_") + num + ".bmp";
                                bitImage.Bitmap.Save(fileToSave);
                                bitImage.Bitmap.Dispose();
                                mySharePara.myLog.DBP_Line("Save image:" + fileToSave);

                                mySharePara.myLog.DBP("can not find lap....\r\n");
                                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.STATUS_WARNING, "扫描" + (myScanNodeIndex + 1).ToString() + "-1，无法找到焊缝!"));

                                if (NeedRetry())
                                {
                                    mySta = STA.GOTO_SCAN_START_POS;
                                }
                                else
                                {
                                    Stop(ref sysSta);
                                }
                                return;
                            }
                        }
                        else
                        {
                            if (NeedRetry())
                            {
                                mySta = STA.GOTO_SCAN_START_POS;
                            }
                            else
                            {
                                Stop(ref sysSta);
                            }
                            return;
                        }
                        // The second point resamples the same frame with the same settings and
                        // then looks for the high plain point.
                        algCfg_wnd = (AlgLapCfg)myScanNodeList[myScanNodeIndex].algCfg;
                        mySharePara.myLog.DBP("Pt2: height dif={0}, step width={1}, recogPos={2}, func id:{3},enable:{4},dir={5}\r\n", algCfg_wnd.heightDif, algCfg_wnd.stepWidth, algCfg_wnd.recogPosition, algCfg_wnd.funcType, myScanNodeList[myScanNodeIndex].enable, algCfg_wnd.searchDir);
                        if (ResampleEx(newFrameData, ref algInput.dataResample, ref algInput.dataResampleNum, algCfg_wnd.stepWidth, ref startPosX, mySensorRange, mySharePara.myLaser.centerHeight, mySharePara.myLaser.revertHeight, mySharePara.myLog) == true)
                        {
                            mySharePara.myLog.DBP("data resample ok, startPosx={0}\r\n", startPosX);
                            mySharePara.myLog.DBP_TransferData(algInput.dataResample, algInput.dataResampleNum);
                            ScanResult result = new ScanResult();
                            alg.CfgDataRange(mySensorRange, (int)mySharePara.myLaser.centerHeight);
                            if (alg.Find(algInput, algCfg_wnd, ref result, RecogPosition.HighPlainPoint, ref mySharePara.myLog) || (myScanNodeList[myScanNodeIndex].enable == false))
                            {
                                xValidPos = startPosX + result.recPt.y;
                                if (!scanPose.isPositive) xValidPos = -xValidPos;

                                LaserData vData = new LaserData();
                                vData.dir = scanPose.scanDir;
                                vData.isPositive = scanPose.isPositive;
                                switch (scanPose.scanDir)
                                {
                                    case MotionMidware.AxisType.X:
                                        result.recPt.x = xValidPos;
                                        break;
                                    case MotionMidware.AxisType.Y:
                                        result.recPt.y = xValidPos;
                                        break;
                                    default:
                                        mySharePara.myLog.DBP("[Error]: scan dir is not right!\r\n");
                                        break;
                                }
                                result.id = (myScanResultList.Count + 1);
                                result.pathType = myScanNodeList[myScanNodeIndex].type;
                                result.refID = myScanNodeList[myScanNodeIndex].refID;
                                result.node = myScanNodeList[myScanNodeIndex];
                                // This overwrites the coordinate of the same node object that the
                                // first point's result also refers to.
                                ModifyScanStartPos(ref result.node.coord);
                                result.scanPos = result.node.coord;
                                myScanResultList.Add(result);

                                vData.ptNum = 1;
                                vData.frame = newFrameData;
                                vData.point = result.recPt;
                                vData.point.id = result.id;

                                vData.grooveType = GrooveType.Lap;
                                vData.algLapFuncType = algCfg_wnd.funcType;
                                vData.centerHeight = mySharePara.myLaser.centerHeight;

                                mySharePara.myLog.DBP_Line("send message GalroVoMessageType.DISPLAY_LASER_FRAME");

                                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_LASER_FRAME, vData));
                            }
                            else
                            {
                                LaserData vData = new LaserData();
                                vData.ptNum = 1;
                                vData.frame = newFrameData;
                                vData.point = result.recPt;
                                vData.point.id = result.id;

                                vData.grooveType = GrooveType.Lap;
                                vData.algLapFuncType = algCfg_wnd.funcType;
                                vData.centerHeight = mySharePara.myLaser.centerHeight;
                                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_LASER_FRAME, vData));

                                DirectBitmap bitImage = new DirectBitmap(300, 300);
                                bitImage.ConvertRawDataToBitmap(vData);

                                int num = (vData.point == null) ? 0
                                                                : vData.point.id;
                                DateTime dt = DateTime.Now;
                                string fileToSave = "./Log/" + mySharePara.myDevId + "/" + imageNameHead + dt.ToString("yyMMdd_HHmmss_fff_") + num + ".bmp";
                                bitImage.Bitmap.Save(fileToSave);
                                bitImage.Bitmap.Dispose();
                                mySharePara.myLog.DBP_Line("Save image:" + fileToSave);

                                mySharePara.myLog.DBP("can not find lap....\r\n");

                                OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.STATUS_WARNING, "扫描" + (myScanNodeIndex + 1).ToString() + "-2，无法找到焊缝!"));
                                if (NeedRetry())
                                {
                                    mySta = STA.GOTO_SCAN_START_POS;
                                }
                                else
                                {
                                    Stop(ref sysSta);
                                }
                                return;
                            }
                        }
                        else
                        {
                            // Only here does a resample failure also send a warning message.
                            OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.STATUS_WARNING, "数据采样失败!"));
                            if (NeedRetry())
                            {
                                mySta = STA.GOTO_SCAN_START_POS;
                            }
                            else
                            {
                                Stop(ref sysSta);
                            }
                            return;
                        }
                    }
                    else
                    {
                        // Any other recogNum only logs and falls through to SCAN_WAIT, so the node
                        // adds no result and the run continues.
                        mySharePara.myLog.DBP("recogNum={0}\r\n", myScanNodeList[myScanNodeIndex].recogNum);
                    }
                }
                else if (myScanNodeList[myScanNodeIndex].algCfg.grooveType == GrooveType.Corner)
                {
                    ScanResult result = new ScanResult();
                    mySharePara.myExeDev.GetAbsPos(ref result.tcpAbsPos);
                    mySharePara.myLog.DBP("到达扫描点 {0}, robot abs pos:{1}, enable:{2}\r\n", (myScanNodeIndex + 1), result.tcpAbsPos.ToString(), myScanNodeList[myScanNodeIndex].enable);
                    AlgCornerCfg cornerCfg = (AlgCornerCfg)myScanNodeList[myScanNodeIndex].algCfg;
                    AlgCorner cornerAlg = new AlgCorner();
                    ConvertData convertData;
                    convertData.data = newFrameData;
                    // Keeps every second row; dataNum is the row count halved with integer
                    // division, so 641 rows give 320.
                    int reSample = 2;
                    convertData.dataNum = newFrameData.GetLength(0) / reSample;
                    if (AlgCommon.ResampleData(newFrameData, reSample, mySharePara.myLaser.revertHeight, out convertData.data))
                    {
                        mySharePara.myLog.DBP("data resample ok, num ={0}\r\n", convertData.dataNum);
                        mySharePara.myLog.DBP_Data_CSV(convertData.data);

                        // The corner search always asks for HighPlainPoint; a disabled node again
                        // counts as found.
                        if (cornerAlg.Find(convertData, cornerCfg, ref result, RecogPosition.HighPlainPoint, ref mySharePara.myLog) || (myScanNodeList[myScanNodeIndex].enable == false))
                        {
                            result.id = (myScanResultList.Count + 1);
                            result.node = myScanNodeList[myScanNodeIndex];
                            ModifyScanStartPos(ref result.node.coord);
                            result.scanPos = result.node.coord;
                            myScanResultList.Add(result);
                            LaserData vData = new LaserData();
                            vData.frame = newFrameData;
                            vData.point = result.recPt;
                            vData.point.id = result.id;
                            vData.grooveType = GrooveType.Corner;
                            vData.centerHeight = mySharePara.myLaser.centerHeight;
                            mySharePara.myLog.DBP("Find corner:" + vData.point.ToString());
                            mySharePara.myLog.DBP_Data_CSV(vData.point.ToString());
                            mySharePara.myLog.DBP_Line("send message GalroVoMessageType.DISPLAY_LASER_FRAME");
                            OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_LASER_FRAME, vData));
                        }
                        else
                        {
                            LaserData vData = new LaserData();
                            vData.ptNum = 1;
                            vData.frame = newFrameData;
                            vData.point = result.recPt;
                            vData.point.id = result.id;

                            vData.grooveType = GrooveType.Corner;
                            vData.centerHeight = mySharePara.myLaser.centerHeight;
                            OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.DISPLAY_LASER_FRAME, vData));

                            OnMessageSend(this, new MessageEventArgs(GalroVoMessageType.STATUS_WARNING, "扫描" + (myScanNodeIndex + 1).ToString() + "，无法找到焊缝!"));

                            mySharePara.myLog.DBP("can not find Corner....\r\n");

                            if (NeedRetry())
                            {
                                mySta = STA.GOTO_SCAN_START_POS;
                            }
                            else
                            {
                                Stop(ref sysSta);
                            }
                            return;
                        }
                    }
                    else
                    {
                        if (NeedRetry())
                        {
                            mySta = STA.GOTO_SCAN_START_POS;
                        }
                        else
                        {
                            Stop(ref sysSta);
                        }
                        return;
                    }
                }
                else
                {
                    // Any other groove type only logs and falls through to SCAN_WAIT without a
                    // result.
                    mySharePara.myLog.DBP("grooveType:" + myScanNodeList[myScanNodeIndex].algCfg.grooveType);
                }
            }
            else
            {
                // When no frame arrives, the sensor is reconnected. Whether or not that succeeds,
                // the attempt still counts as a retry.
                mySharePara.myLog.DBP_Line("get data failed, reconnect sensor ...");
                if (mySharePara.myLaser.Reconnect() == true)
                {
                    mySharePara.myLog.DBP_Line("reconnect success");
                }
                else
                {
                    mySharePara.myLog.DBP_Line("reconnect failed");
                }
                if (NeedRetry())
                {
                    mySharePara.myLog.DBP_Line("retry");
                    mySta = STA.GOTO_SCAN_START_POS;
                }
                else
                {
                    Stop(ref sysSta);
                }
                return;
            }

            // Reached only after a result was stored or the node type was skipped.
            mySta = STA.SCAN_WAIT;
        }

        /// <summary>
        /// SCAN_WAIT step: moves to the next node with a fresh retry count, or, after the last
        /// node, logs all results, ends the run and sets the system state to GENERATE_WELD_PATH.
        /// </summary>
        void OnScanWait(ref SYS_STA sysSta, ref MotionMidware.Coord firstPosScanRetryDis)
        {
            myScanNodeIndex = myScanNodeIndex + 1;
            myScanRetryCtr = 0;
            if (myScanNodeIndex < myScanNodeList.Count)
            {
                mySta = STA.GOTO_SCAN_START_POS;
            }
            else
            {
                mySharePara.myLog.DBP("Recongnition Done!\r\n");
                for (int i = 0; i < myScanResultList.Count; i++)
                {
                    mySharePara.myLog.DBP("{0} = {1}\r\n", i, myScanResultList[i].ToString());
                }
                mySta = STA.IDLE;
                mySharePara.myExeDev.SensorShieldOn(false);
                mySharePara.myLaser.CheckConnect(true);
                // Hands the final position-scan retry offset to the caller before weld path
                // generation.
                firstPosScanRetryDis = m_PosScanRetryDis;
                sysSta = SYS_STA.GENERATE_WELD_PATH;
            }
        }

        /// <summary>
        /// Set from the node's scan type in OnScan and ModifyScanStartPos.
        /// </summary>
        bool m_isPosScan = false;
        /// <summary>
        /// IDLE step: takes over the caller's node list and result list, reloads speeds and laser
        /// range, sets axis directions from the workpiece reversal flags, clears the per-run
        /// offsets and enters OFFSET.
        /// </summary>
        void OnIdle(ref List<Node> nodeList, ref List<ScanResult> resultList)
        {
            myScanNodeList = nodeList;
            myScanNodeIndex = 0;
            // The caller's list is emptied and then used directly, so earlier results in it are
            // lost at the start of each run.
            resultList.Clear();
            myScanResultList = resultList;

            // The sensor shield is switched off again in every place the run ends: Stop,
            // ScanNodeEnableCheck and OnScanWait.
            mySharePara.myExeDev.SensorShieldOn(true);
            mySta = STA.OFFSET;
            myRelativeOrigin.x = 0;
            myRelativeOrigin.y = 0;
            myRelativeOrigin.z = 0;
            var basicParam = mySharePara.myStorage.LoadBasicParam();
            myOffsetSpeed = int.Parse(basicParam["SpdPos"].ToString());
            myScanPosSpeed = int.Parse(basicParam["SpdScanPos"].ToString());
            mySensorRange = int.Parse(basicParam["LaserRange"].ToString());
            mySharePara.myExeDev.CM_ModeOn(false);
            var basicDataItem = mySharePara.myStorage.LoadWP(mySharePara.groupId, mySharePara.wpId);
            bool isXRev = Convert.ToBoolean(basicDataItem["WPXRev"]);
            bool isYRev = Convert.ToBoolean(basicDataItem["WPYRev"]);
            // A reversed X or Y flag configures that axis as negative on the device; Z is always
            // positive.
            MotionMidware.AxisCfgPara xPar = (isXRev) ? MotionMidware.AxisCfgPara.X_NEG : MotionMidware.AxisCfgPara.X_POS;
            MotionMidware.AxisCfgPara yPar = (isYRev) ? MotionMidware.AxisCfgPara.Y_NEG : MotionMidware.AxisCfgPara.Y_POS;
            mySharePara.myExeDev.AxisCfg(xPar, yPar, MotionMidware.AxisCfgPara.Z_POS);
            // The retry offset starts each run at zero; myScanRetryCtr is reset later, in
            // OnOffsetWait.
            m_PosScanRetryDis.x = 0;
            m_PosScanRetryDis.y = 0;
            m_PosScanRetryDis.z = 0;
        }

        /// <summary>
        /// Ends a run after a node's retries are used up. The system state returns to IDLE and the
        /// shared wpId advances by one, so the next run loads the next workpiece record.
        /// </summary>
        void Stop(ref SYS_STA sysSta)
        {
            mySharePara.myExeDev.SensorShieldOn(false);
            mySharePara.wpId += 1;
            mySta = STA.IDLE;
            sysSta = SYS_STA.IDLE;
        }
        
        /// <summary>
        /// Entry point, called repeatedly. Each call runs the handler for the current step once.
        /// The ref parameters pass the caller's node list, result list and retry offset through,
        /// and let handlers change the system state.
        /// </summary>
        public void LoopCall(ref SYS_STA sysSta, ref List<Node> nodeList, ref List<ScanResult> resultList, ref MotionMidware.Coord firstPosScanRetryDis)
        {
            // Leaving RECOGNIZING from outside resets the machine, so the next RECOGNIZING run
            // begins again at OnIdle.
            if (SYS_STA.RECOGNIZING != sysSta)
            {
                mySta = STA.IDLE;
                return;
            }
            switch (mySta)
            {
                case STA.IDLE:
                    OnIdle(ref nodeList, ref resultList);
                    break;
                case STA.OFFSET:
                    OnOffset();
                    break;
                case STA.OFFSET_WAIT:
                    OnOffsetWait();
                    break;
                case STA.GOTO_SCAN_START_POS:
                    OnGotoScanStartPos(ref sysSta);
                    break;
                case STA.GOTO_SCAN_START_POS_WAIT:
                    OnGotoScanStartPosWait();
                    break;
                case STA.SCAN:
                    OnScan(ref sysSta);
                    break;
                case STA.SCAN_WAIT:
                    OnScanWait(ref sysSta, ref firstPosScanRetryDis);
                    break;
            }
        }
    }
}

/*
 * Finishes a job as a tick-driven state machine: each LoopCall made while the system state is
 * FINISH runs one non-blocking step and returns. From IDLE it loads the reset speed. If
 * mySharePara.weldActual is set, it runs the cleaning routine and waits for the QCLEAN move;
 * otherwise it goes straight to reset. After the reset completes, it sets the system state to IDLE
 * and clears the device's virtual button. A call made while the state is not FINISH rewinds the
 * machine to IDLE, so the next FINISH phase starts from the beginning.
 */
using System.Collections.Generic;
using Galrovo.MotionMidware;
using Galrovo.Platform;

namespace Galrovo.DevProcess
{
    public class Finish
    {
        /// <summary>
        /// Steps of the finishing sequence; a step whose device call is refused or not yet done
        /// stays put and is retried on the next LoopCall.
        /// </summary>
        private enum STA
        {
            IDLE,
            CLEAN,
            CLEAN_WAIT,
            RESET,
            RESET_WAIT
        }

        /// <summary>
        /// Current step; starts as IDLE, the enum's default value, so OnIdle runs first and loads
        /// myResetSpeed before Reset uses it.
        /// </summary>
        STA mySta;
        SharePara mySharePara = new SharePara();

        int myResetSpeed = 0;

        /// <summary>
        /// Keeps the caller's SharePara, through which every step reaches the device (myExeDev),
        /// parameter storage, log and the weldActual flag.
        /// </summary>
        public Finish(ref SharePara sharePara)
        {
            mySharePara = sharePara;
        }

        /// <summary>
        /// Calls WorkingStaOn(false) and reads the basic parameters; with EnableClnGun false it
        /// skips straight to CLEAN_WAIT, otherwise it parses the tool-point, clean, cut and spray
        /// values, speeds and times, logs them and passes them to myExeDev.Clean in one call.
        /// </summary>
        private void Clean()
        {
            Dictionary<string, object> pParam_dic;
            int tp_x;
            int tp_y;
            int tp_z;
            int clean_x_offset;
            int clean_y_offset;
            int clean_down_dis;
            int cut_x_offset;
            int cut_y_offset;
            int cut_down_dis;
            int spray_x_offset;
            int spray_y_offset;
            int spray_down_dis;
            int clean_mov_speed;
            int clean_gun_down_speed;
            int feed_time;
            int oil_time;
            int clean_time;
            bool enable;

            mySharePara.myExeDev.WorkingStaOn(false);

            pParam_dic = mySharePara.myStorage.LoadBasicParam();
            // bool.Parse and int.Parse throw on text they cannot read, and the dictionary indexer
            // throws if a key is absent, so a bad or incomplete parameter set ends this step with
            // an exception.
            enable = bool.Parse(pParam_dic["EnableClnGun"].ToString());
            if (!enable)
            {
                mySta = STA.CLEAN_WAIT;
                mySharePara.myLog.DBP("auto clean not enable...\r\n");
                return;
            }
            else
            {
                mySharePara.myLog.DBP("auto clean is enabled...\r\n");

                tp_x = int.Parse(pParam_dic["TrmTpX"].ToString());
                tp_y = int.Parse(pParam_dic["TrmTpY"].ToString());
                tp_z = int.Parse(pParam_dic["TrmTpZ"].ToString());

                clean_x_offset = int.Parse(pParam_dic["TrmClnXOfs"].ToString());
                clean_y_offset = int.Parse(pParam_dic["TrmClnYOfs"].ToString());
                clean_down_dis = int.Parse(pParam_dic["TrmClnDownDis"].ToString());

                cut_x_offset = int.Parse(pParam_dic["TrmCutXOfs"].ToString());
                cut_y_offset = int.Parse(pParam_dic["TrmCutYOfs"].ToString());
                cut_down_dis = int.Parse(pParam_dic["TrmCutDownDis"].ToString());

                spray_x_offset = int.Parse(pParam_dic["TrmSprXOfs"].ToString());
                spray_y_offset = int.Parse(pParam_dic["TrmSprYOfs"].ToString());
                spray_down_dis = int.Parse(pParam_dic["TrmSprDownDis"].ToString());

                clean_mov_speed = int.Parse(pParam_dic["TrmMovSpd"].ToString());
                clean_gun_down_speed = int.Parse(pParam_dic["TrmGunDownSpd"].ToString());
                feed_time = int.Parse(pParam_dic["TrmFeedTime"].ToString());
                oil_time = int.Parse(pParam_dic["TrmOilTime"].ToString());
                clean_time = int.Parse(pParam_dic["TrmClnTime"].ToString());

                mySharePara.myLog.DBP("auto clean...\r\n");
                mySharePara.myLog.DBP("tp_x:{0}, tp_y:{1}, tp_z:{2}", tp_x, tp_y, tp_z);
                mySharePara.myLog.DBP("clean_x_offset:{0}, clean_y_offset:{1}, clean_down_dis:{2}",
                                      clean_x_offset, clean_y_offset, clean_down_dis);
                mySharePara.myLog.DBP("cut_x_offset:{0}, cut_y_offset:{1}, cut_down_dis:{2}",
                                      cut_x_offset, cut_y_offset, cut_down_dis);
                mySharePara.myLog.DBP("spray_x_offset:{0}, spray_y_offset:{1}, spray_down_dis:{2}",
                                      spray_x_offset, spray_y_offset, spray_down_dis);
                mySharePara.myLog.DBP("clean_mov_speed:{0}, clean_gun_down_speed:{1}",
                                      clean_mov_speed, clean_gun_down_speed);
                mySharePara.myLog.DBP("feed_time:{0}, oil_time:{1}, clean_time:{2}",
                                      feed_time, oil_time, clean_time);

                mySharePara.myLog.DBP("\r\n");

                // A failed Clean is only logged; the machine still moves to CLEAN_WAIT and then to
                // reset, so a cleaning error does not block the finish.
                if (!mySharePara.myExeDev.Clean(
                    tp_x, tp_y, tp_z,
                    clean_x_offset,
                    clean_y_offset,
                    clean_down_dis,
                    cut_x_offset,
                    cut_y_offset,
                    cut_down_dis,
                    spray_x_offset,
                    spray_y_offset,
                    spray_down_dis,
                    clean_mov_speed,
                    clean_gun_down_speed,
                    feed_time,
                    oil_time,
                    clean_time))
                {
                    mySharePara.myLog.DBP("clean error....\r\n");
                }
                mySta = STA.CLEAN_WAIT;
            }
        }

        /// <summary>
        /// Polls the QCLEAN move; the disabled-clean path also passes through here and waits on
        /// whatever MovIsDone(QCLEAN) reports.
        /// </summary>
        private void CleanWait()
        {
            if (!mySharePara.myExeDev.MovIsDone(CoordType.QCLEAN))
                return;

            mySta = STA.RESET;
        }

        /// <summary>
        /// If the device refuses the reset, the state stays RESET and both WorkingStaOn(false) and
        /// Reset are called again on the next tick.
        /// </summary>
        private void Reset()
        {
            mySharePara.myExeDev.WorkingStaOn(false);

            if (!mySharePara.myExeDev.Reset(myResetSpeed))
                return;

            mySharePara.myLog.DBP("reset...\r\n");
            mySta = STA.RESET_WAIT;
        }

        /// <summary>
        /// Hands control back by setting sysSta to IDLE; mySta stays at RESET_WAIT and is rewound
        /// to IDLE by the next LoopCall, which no longer sees FINISH.
        /// </summary>
        private void ResetWait(ref SYS_STA sysSta)
        {
            if (!mySharePara.myExeDev.ResetIsDone())
                return;

            mySharePara.myLog.DBP("reset done...\r\n");
            sysSta = SYS_STA.IDLE;
            Process.SetVirtualBtn(mySharePara.myDevId, VIRTUAL_BTN.NONE);
        }

        /// <summary>
        /// Reads SpdReset for the coming Reset and picks the path: cleaning only when weldActual is
        /// set.
        /// </summary>
        private void OnIdle()
        {
            Dictionary<string, object> pParam_dic;

            pParam_dic = mySharePara.myStorage.LoadBasicParam();
            myResetSpeed = int.Parse(pParam_dic["SpdReset"].ToString());

            if (mySharePara.weldActual)
            {
                mySharePara.myLog.DBP("need auto clean...\r\n");
                mySta = STA.CLEAN;
            }
            else
            {
                mySharePara.myLog.DBP("do not need auto clean...\r\n");
                mySta = STA.RESET;
            }
        }


        public void LoopCall(ref SYS_STA sysSta)
        {
            // Leaving FINISH at any point abandons the sequence; re-entering FINISH later starts
            // again from OnIdle rather than resuming.
            if (sysSta != SYS_STA.FINISH)
            {
                mySta = STA.IDLE;
                return;
            }

            switch (mySta)
            {
                case STA.IDLE:
                    OnIdle();
                    break;
                case STA.CLEAN:
                    Clean();
                    break;
                case STA.CLEAN_WAIT:
                    CleanWait();
                    break;
                case STA.RESET:
                    Reset();
                    break;
                case STA.RESET_WAIT:
                    ResetWait(ref sysSta);
                    break;
                default:
                    break;
            }
        }



    }
}

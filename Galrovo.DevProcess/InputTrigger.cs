/*
 * Polls the machine's physical panel inputs and a virtual button value once per LoopCall pass and
 * turns them into device actions and system-state changes. LoopCall dispatches on the current
 * state. In IDLE it handles start, reset, output toggles, hold-to-jog axis motion, gun cleaning
 * and working-state clearing. In WELDING_PAUSE it nudges the current point through WeldMotion and
 * handles continue. Stop is checked in every state, and last. The virtual button is passed by ref,
 * and most handlers that act on it set it to NONE so no later handler reacts to it again. Per-axis
 * running flags persist between passes so that a held button issues a single Jog and its release
 * issues a single Stop.
 */
using System;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using Galrovo.Sensor;
using Galrovo.ParaStorage;
using System.Collections.Generic;
using Galrovo.Algorithm;
using System.Configuration;



namespace Galrovo.DevProcess
{
    public class InputTrigger
    {
        /// <summary>
        /// Shared device, log and storage access used by every handler. The constructor replaces
        /// the initializer's instance with the caller's.
        /// </summary>
        SharePara mySharePara = new SharePara();
        /// <summary>
        /// Each flag is true from a successful hold-to-jog Jog until a successful Stop on release.
        /// The flags live in fields because each LoopCall pass sees only the current button levels,
        /// not press or release events.
        /// </summary>
        private bool myXAxisRunning = false;
        private bool myYAxisRunning = false;
        private bool myZAxisRunning = false;

        /// <summary>
        /// Keeps the caller's SharePara so this class drives the same myExeDev and myLog as the
        /// rest of the process.
        /// </summary>
        public InputTrigger(ref SharePara sharePara)
        {
            mySharePara = sharePara;
        }



        /// <summary>
        /// Starts a run from IDLE by moving sysSta to PREPARE. Both the panel input and the virtual
        /// START button are checked in one pass, so both can fire together, and then a new log file
        /// is created twice.
        /// </summary>
        private void OnStart(ref SYS_STA sysSta, ref VIRTUAL_BTN virtual_btn)
        {
            bool sensState = false;

            // The input is read as a level, not an edge. That is harmless here because OnStart is
            // only called while sysSta is IDLE, and a detected start leaves IDLE.
            mySharePara.myExeDev.ReadInput(InputType.START, ref sensState);
            if (sensState)      //开始
            {

                mySharePara.myLog.CreateNewLogFile();
                string dateTimeNum = "---------------------------" + System.DateTime.Now.ToString() + "----------------------------------------------";
                /******版本信息*****/
                System.Configuration.Configuration cfa = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Only the physical start logs the InterVersion app setting. If the key is absent
                // the value is null, and string concatenation logs it as empty text.
                string version = System.Configuration.ConfigurationManager.AppSettings["InterVersion"];
                mySharePara.myLog.DBP_Line("------------------- Version:" + version + "--------------------------");
                mySharePara.wpId = 0;
                sysSta = SYS_STA.PREPARE;
                mySharePara.myLog.DBP("检测到开始按键！\r\n");
                mySharePara.weldActual = false;
                // Sets the working status that OnReset and OnClearWorkingSta later turn off with
                // WorkingStaOn(false).
                mySharePara.myExeDev.WorkingStaOn(true);
            }

            // The virtual path repeats the physical one without the version line. It then sets
            // virtual_btn to NONE so the request is acted on once.
            if (VIRTUAL_BTN.START == virtual_btn)
            {
                mySharePara.myLog.CreateNewLogFile();
                mySharePara.wpId = 0;
                sysSta = SYS_STA.PREPARE;
                mySharePara.myLog.DBP("检测到虚拟开始按键！\r\n");

                mySharePara.weldActual = false;
                virtual_btn = VIRTUAL_BTN.NONE;

                mySharePara.myExeDev.WorkingStaOn(true);


            }
        }

        /// <summary>
        /// Runs in every state. It stops all axes, drops the sensor shield, turns fire off, leaves
        /// CM mode and forces sysSta back to IDLE.
        /// </summary>
        private void OnStop(ref SYS_STA sysSta, ref VIRTUAL_BTN virtual_btn)
        {
            bool sensState = false;


            mySharePara.myExeDev.ReadInput(InputType.STOP, ref sensState);
            if (sensState)      // 停止
            {
                // Motion and outputs are shut off before sysSta is set to IDLE, so the state never
                // reports IDLE while the axes are still commanded.
                mySharePara.myExeDev.Stop(AxisType.ALL);
                mySharePara.myExeDev.SensorShieldOn(false);
                mySharePara.myExeDev.FireOn(false, 0, 0);
                sysSta = SYS_STA.IDLE;
                // The physical stop clears the device's virtual button through
                // Process.SetVirtualBtn, not through the local ref. The ref copy passed into this
                // call keeps its value.
                Process.SetVirtualBtn(mySharePara.myDevId, VIRTUAL_BTN.NONE);
                {
                    mySharePara.myLog.DBP("检测到停止按键！\r\n");                   

                }
                mySharePara.myExeDev.CM_ModeOn(false);

            }

            // A virtual STOP that arrives in the same pass as a physical stop repeats the same
            // shutdown harmlessly and is then set to NONE.
            if (VIRTUAL_BTN.STOP == virtual_btn)
            {
                mySharePara.myExeDev.Stop(AxisType.ALL);
                mySharePara.myExeDev.SensorShieldOn(false);
                mySharePara.myExeDev.FireOn(false, 0, 0);
                sysSta = SYS_STA.IDLE;
                mySharePara.myLog.DBP("检测到虚拟停止按键！\r\n");
                virtual_btn = VIRTUAL_BTN.NONE;

                mySharePara.myExeDev.CM_ModeOn(false);
            }
        }

        /// <summary>
        /// Resets the device and clears its working status, but only when ResetIsDone reports true.
        /// </summary>
        private void OnReset(ref VIRTUAL_BTN virtual_btn)
        {


            bool sensState = false;


            mySharePara.myExeDev.ReadInput(InputType.RESET, ref sensState);
            if (sensState)      //复位
            {

                // While ResetIsDone is false, a held physical reset does nothing. It is picked up
                // on a later pass if the button is still held.
                if (mySharePara.myExeDev.ResetIsDone())
                {

                    mySharePara.myExeDev.WorkingStaOn(false);
                    mySharePara.myExeDev.Reset();
                    mySharePara.myLog.DBP("检测到复位按键！\r\n");
                }
            }

            if (VIRTUAL_BTN.RESET == virtual_btn)
            {
                if (mySharePara.myExeDev.ResetIsDone())
                {

                    mySharePara.myExeDev.WorkingStaOn(false);
                    mySharePara.myExeDev.Reset();
                    mySharePara.myLog.DBP("检测到虚拟复位按键！\r\n");
                }
                // The virtual RESET is set to NONE even when ResetIsDone was false, so a request
                // made during that time is dropped, not retried.
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }

        /// <summary>
        /// Hold-to-jog for X: pressing starts a Jog and releasing both buttons stops it. Virtual
        /// buttons send one-shot Jog and Stop commands.
        /// </summary>
        private void OnX(ref VIRTUAL_BTN virtual_btn)
        {
            bool isFwdBtnPressed = false;
            bool isRevBtnPressed = false;
            // The third Jog argument is the speed. The second argument's sign picks the direction:
            // 1000 forward, -1000 reverse.
            int x_jog_spd = 1000;       //jog速度为1000pps
            mySharePara.myExeDev.ReadInput(InputType.BTN_X_FWD, ref isFwdBtnPressed);

            // The running check stops Jog from being reissued on every pass while the button stays
            // held. The flag is set only when Jog returns true, so a failed Jog is tried again
            // next pass.
            if (isFwdBtnPressed && false == myXAxisRunning)
            {
                {
                    if (mySharePara.myExeDev.Jog(AxisType.X, 1000, x_jog_spd))
                    {
                        myXAxisRunning = true;
                    }
                }
            }
            mySharePara.myExeDev.ReadInput(InputType.BTN_X_REV, ref isRevBtnPressed);
            // If both buttons are held, the forward Jog sets the flag first and this reverse
            // branch is skipped in the same pass.
            if (isRevBtnPressed && false == myXAxisRunning)
            {
                {
                    if (mySharePara.myExeDev.Jog(AxisType.X, -1000, x_jog_spd))
                    {
                        myXAxisRunning = true;
                    }
                }
            }

            //  松开按钮，则终止X轴运动
            if (myXAxisRunning)
            {
                // Both inputs are read again, so a release in this pass stops the axis at once.
                // The axis keeps running while either button is still held.
                mySharePara.myExeDev.ReadInput(InputType.BTN_X_FWD, ref isFwdBtnPressed);
                mySharePara.myExeDev.ReadInput(InputType.BTN_X_REV, ref isRevBtnPressed);
                if (!isFwdBtnPressed && !isRevBtnPressed)
                {
                    // The flag is cleared only when Stop returns true. A failed Stop is retried on
                    // every pass until it succeeds.
                    if (mySharePara.myExeDev.Stop(AxisType.X))
                    {
                        myXAxisRunning = false;
                    }
                }
            }

            // Virtual jogs leave myXAxisRunning unchanged, so the release check above never stops
            // them. Only X_RELEASE or a stop does.
            if (VIRTUAL_BTN.X_FWD == virtual_btn)
            {
                mySharePara.myExeDev.Jog(AxisType.X, 1000, x_jog_spd);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

            if (VIRTUAL_BTN.X_REV == virtual_btn)
            {
                mySharePara.myExeDev.Jog(AxisType.X, -1000, x_jog_spd);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

            if (VIRTUAL_BTN.X_RELEASE == virtual_btn)
            {
                mySharePara.myExeDev.Stop(AxisType.X);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }


        /// <summary>
        /// Same hold-to-jog and virtual-button pattern as OnX, applied to the Y axis.
        /// </summary>
        private void OnY(ref VIRTUAL_BTN virtual_btn)
        {
            bool isFwdBtnPressed = false;
            bool isRevBtnPressed = false;
            // The Y jog speed comes from the SysSpeed enum, not from a literal like the X and Z
            // speeds.
            int y_jog_spd = (int)SysSpeed.SysSpeed001;
            mySharePara.myExeDev.ReadInput(InputType.BTN_Y_FWD, ref isFwdBtnPressed);

            if (isFwdBtnPressed && false == myYAxisRunning)
            {
                {
                    if (mySharePara.myExeDev.Jog(AxisType.Y, 1000, y_jog_spd))
                    {
                        myYAxisRunning = true;
                    }
                }
            }

            mySharePara.myExeDev.ReadInput(InputType.BTN_Y_REV, ref isRevBtnPressed);
            if (isRevBtnPressed && false == myYAxisRunning)
            {
                {
                    if (mySharePara.myExeDev.Jog(AxisType.Y, -1000, y_jog_spd))
                    {
                        myYAxisRunning = true;
                    }
                }
            }

            if (myYAxisRunning)
            {
                mySharePara.myExeDev.ReadInput(InputType.BTN_Y_FWD, ref isFwdBtnPressed);
                mySharePara.myExeDev.ReadInput(InputType.BTN_Y_REV, ref isRevBtnPressed);
                if (!isFwdBtnPressed && !isRevBtnPressed)
                {
                    if (mySharePara.myExeDev.Stop(AxisType.Y))
                    {
                        myYAxisRunning = false;
                    }
                }
            }

            if (VIRTUAL_BTN.Y_FWD == virtual_btn)
            {
                mySharePara.myExeDev.Jog(AxisType.Y, 1000, y_jog_spd);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

            if (VIRTUAL_BTN.Y_REV == virtual_btn)
            {
                mySharePara.myExeDev.Jog(AxisType.Y, -1000, y_jog_spd);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
            if (VIRTUAL_BTN.Y_RELEASE == virtual_btn)
            {
                mySharePara.myExeDev.Stop(AxisType.Y);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

        }






        /// <summary>
        /// Same pattern as OnX for Z, but the speed is 100, and the reverse Jog passes -100 where
        /// the forward Jog passes 1000.
        /// </summary>
        private void OnZ(ref VIRTUAL_BTN virtual_btn)
        {
            bool isFwdBtnPressed = false;
            bool isRevBtnPressed = false;
            int z_jog_spd = 100;
            mySharePara.myExeDev.ReadInput(InputType.BTN_Z_FWD, ref isFwdBtnPressed);


            if (isFwdBtnPressed && false == myZAxisRunning)
            {
                {
                    if (mySharePara.myExeDev.Jog(AxisType.Z, 1000, z_jog_spd))
                    {
                        myZAxisRunning = true;
                    }
                }
            }

            mySharePara.myExeDev.ReadInput(InputType.BTN_Z_REV, ref isRevBtnPressed);
            if (isRevBtnPressed && false == myZAxisRunning)
            {
                {
                    // Reverse uses -100 here while forward uses 1000. The virtual Z_REV below uses
                    // the same value, so both reverse paths match.
                    if (mySharePara.myExeDev.Jog(AxisType.Z, -100, z_jog_spd))
                    {
                        myZAxisRunning = true;
                    }
                }
            }

            if (myZAxisRunning)
            {
                mySharePara.myExeDev.ReadInput(InputType.BTN_Z_FWD, ref isFwdBtnPressed);
                mySharePara.myExeDev.ReadInput(InputType.BTN_Z_REV, ref isRevBtnPressed);
                if (!isFwdBtnPressed && !isRevBtnPressed)
                {
                    if (mySharePara.myExeDev.Stop(AxisType.Z))
                    {
                        myZAxisRunning = false;
                    }
                }
            }


            if (VIRTUAL_BTN.Z_FWD == virtual_btn)
            {
                mySharePara.myExeDev.Jog(AxisType.Z, 1000, z_jog_spd);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

            if (VIRTUAL_BTN.Z_REV == virtual_btn)
            {
                mySharePara.myExeDev.Jog(AxisType.Z, -100, z_jog_spd);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

            if (VIRTUAL_BTN.Z_RELEASE == virtual_btn)
            {
                mySharePara.myExeDev.Stop(AxisType.Z);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }

        //清枪
        private void OnClean(ref VIRTUAL_BTN virtual_btn)
        {
            // Cleaning is triggered only by the virtual button. The button is set to NONE before
            // the motion check, so a request made while the work area is still moving is
            // discarded, not deferred.
            if (VIRTUAL_BTN.CLEAN == virtual_btn)
            {
                virtual_btn = VIRTUAL_BTN.NONE;
                mySharePara.myLog.DBP("检测到虚拟清枪按键！\r\n");

                if (false == mySharePara.myExeDev.MovIsDone(CoordType.WORK_AREA))
                {
                    return;
                }

                // 加载停止点参数
                Dictionary<string, object> paraDictionary = mySharePara.myStorage.LoadBasicParam();
                int tp_x = 0;
                int tp_y = 0;
                int tp_z = 0;
                int clean_x_offset = 0;
                int clean_y_offset = 0;
                int clean_down_dis = 0;
                int cut_x_offset = 0;
                int cut_y_offset = 0;
                int cut_down_dis = 0;
                int spray_x_offset = 0;
                int spray_y_offset = 0;
                int spray_down_dis = 0;
                int clean_mov_speed = 0;
                int clean_gun_down_speed = 0;
                int feed_time = 0;
                int oil_time = 0;
                int clean_time = 0;


                // Each value must exist in the basic parameters and parse as an int. A missing key
                // throws KeyNotFoundException, and non-integer text throws FormatException. Either
                // exception propagates out of LoopCall before any logging or motion.
                tp_x = int.Parse(paraDictionary["TrmTpX"].ToString());
                tp_y = int.Parse(paraDictionary["TrmTpY"].ToString());
                tp_z = int.Parse(paraDictionary["TrmTpZ"].ToString());
                clean_x_offset = int.Parse(paraDictionary["TrmClnXOfs"].ToString());
                clean_y_offset = int.Parse(paraDictionary["TrmClnYOfs"].ToString());
                clean_down_dis = int.Parse(paraDictionary["TrmClnDownDis"].ToString());
                cut_x_offset = int.Parse(paraDictionary["TrmCutXOfs"].ToString());
                cut_y_offset = int.Parse(paraDictionary["TrmCutYOfs"].ToString());

                cut_down_dis = int.Parse(paraDictionary["TrmCutDownDis"].ToString());
                spray_x_offset = int.Parse(paraDictionary["TrmSprXOfs"].ToString());
                spray_y_offset = int.Parse(paraDictionary["TrmSprYOfs"].ToString());
                spray_down_dis = int.Parse(paraDictionary["TrmSprDownDis"].ToString());
                clean_mov_speed = int.Parse(paraDictionary["TrmMovSpd"].ToString());
                clean_gun_down_speed = int.Parse(paraDictionary["TrmGunDownSpd"].ToString());
                feed_time = int.Parse(paraDictionary["TrmFeedTime"].ToString());
                oil_time = int.Parse(paraDictionary["TrmOilTime"].ToString());
                clean_time = int.Parse(paraDictionary["TrmClnTime"].ToString());

                // Every loaded value is logged before the clean sequence runs, so the log shows
                // the exact inputs of each manual clean.
                mySharePara.myLog.DBP("manual clean...\r\n");
                mySharePara.myLog.DBP("tp_x:{0}, tp_y:{1}, tp_z:{2}", tp_x, tp_y, tp_z);
                mySharePara.myLog.DBP("clean_x_offset:{0}, clean_y_offset:{1}, clean_down_dis:{2}", clean_x_offset, clean_y_offset, clean_down_dis);
                mySharePara.myLog.DBP("cut_x_offset:{0}, cut_y_offset:{1}, cut_down_dis:{2}", cut_x_offset, cut_y_offset, cut_down_dis);
                mySharePara.myLog.DBP("spray_x_offset:{0}, spray_y_offset:{1}, spray_down_dis:{2}", spray_x_offset, spray_y_offset, spray_down_dis);
                mySharePara.myLog.DBP("clean_mov_speed:{0}, clean_gun_down_speed:{1}", clean_mov_speed, clean_gun_down_speed);
                mySharePara.myLog.DBP("feed_time:{0}, oil_time:{1}, clean_time:{2}"
                , feed_time, oil_time, clean_time);
                mySharePara.myLog.DBP("\r\n");


                // The whole clean sequence runs inside a single Clean call with all 17 values. A
                // false result is only logged: sysSta and the other outputs are left as they are.
                if (false == mySharePara.myExeDev.Clean(tp_x, tp_y, tp_z, clean_x_offset, clean_y_offset, clean_down_dis, cut_x_offset, cut_y_offset, cut_down_dis,
                    spray_x_offset, spray_y_offset, spray_down_dis, clean_mov_speed, clean_gun_down_speed, feed_time, oil_time, clean_time))
                {
                    mySharePara.myLog.DBP("clean error....\r\n");
                }

            }
        }


        /// <summary>
        /// FIRE_OFF turns fire off and is set to NONE. FIRE_ON is left set, so FireOn(true, 0, 0)
        /// is issued again on every IDLE pass until the virtual button changes.
        /// </summary>
        private void FireCtrl(ref VIRTUAL_BTN virtual_btn)
        {
            if (VIRTUAL_BTN.FIRE_ON == virtual_btn)
            {
                mySharePara.myExeDev.FireOn(true, 0, 0);

            }

            if (VIRTUAL_BTN.FIRE_OFF == virtual_btn)
            {
                mySharePara.myExeDev.FireOn(false, 0, 0);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }


        /// <summary>
        /// Same on/off handling as FireCtrl for the pressing output: PRESSOR_ON stays set and is
        /// reapplied each IDLE pass, while PRESSOR_OFF is applied once and cleared.
        /// </summary>
        private void PressorCtrl(ref VIRTUAL_BTN virtual_btn)
        {
            if (VIRTUAL_BTN.PRESSOR_ON == virtual_btn)
            {
                mySharePara.myExeDev.PressingOn(true);

            }

            if (VIRTUAL_BTN.PRESSOR_OFF == virtual_btn)
            {
                mySharePara.myExeDev.PressingOn(false);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }

        /// <summary>
        /// Same handling for the sensor shield: SHIELD_ON persists and is reapplied each IDLE pass,
        /// while SHIELD_OFF is applied once and cleared. OnStop also turns the shield off.
        /// </summary>
        private void ShieldCtrl(ref VIRTUAL_BTN virtual_btn)
        {
            if (VIRTUAL_BTN.SHIELD_ON == virtual_btn)
            {
                mySharePara.myExeDev.SensorShieldOn(true);
            }

            if (VIRTUAL_BTN.SHIELD_OFF == virtual_btn)
            {
                mySharePara.myExeDev.SensorShieldOn(false);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }

        /// <summary>
        /// During a weld pause, the X buttons edit the current point through weldMotion.CpEdit
        /// instead of jogging the axis. true means forward, false means reverse.
        /// </summary>
        private void OnCpX(ref VIRTUAL_BTN virtual_btn, ref WeldMotion weldMotion)
        {
            bool isFwdBtnPressed = false;
            bool isRevBtnPressed = false;

            mySharePara.myExeDev.ReadInput(InputType.BTN_X_FWD, ref isFwdBtnPressed);
            mySharePara.myExeDev.ReadInput(InputType.BTN_X_REV, ref isRevBtnPressed);
            // There is no running flag here, so a held button calls CpEdit on every pass. If both
            // buttons are held, one forward and one reverse edit are made in the same pass.
            if (isFwdBtnPressed)
            {
                weldMotion.CpEdit(AxisType.X, true);
            }

            if (isRevBtnPressed)
            {
                weldMotion.CpEdit(AxisType.X, false);
            }


            // A virtual X_FWD or X_REV makes one edit and is then cleared. In IDLE, OnX handles
            // these same buttons as jogs instead.
            if (VIRTUAL_BTN.X_FWD == virtual_btn)
            {
                weldMotion.CpEdit(AxisType.X, true);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

            if (VIRTUAL_BTN.X_REV == virtual_btn)
            {
                weldMotion.CpEdit(AxisType.X, false);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

        }


        /// <summary>
        /// Y counterpart of OnCpX. Held buttons repeat the edit on every pass, and virtual buttons
        /// edit once and are cleared.
        /// </summary>
        private void OnCpY(ref VIRTUAL_BTN virtual_btn, ref WeldMotion weldMotion)
        {
            bool isFwdBtnPressed = false;
            bool isRevBtnPressed = false;
            mySharePara.myExeDev.ReadInput(InputType.BTN_Y_FWD, ref isFwdBtnPressed);

            mySharePara.myExeDev.ReadInput(InputType.BTN_Y_REV, ref isRevBtnPressed);
            if (isFwdBtnPressed)
            {
                weldMotion.CpEdit(AxisType.Y, true);
            }

            if (isRevBtnPressed)
            {
                weldMotion.CpEdit(AxisType.Y, false);
            }

            if (VIRTUAL_BTN.Y_FWD == virtual_btn)
            {
                weldMotion.CpEdit(AxisType.Y, true);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

            if (VIRTUAL_BTN.Y_REV == virtual_btn)
            {
                weldMotion.CpEdit(AxisType.Y, false);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }


        /// <summary>
        /// Z counterpart of OnCpX, with the same repeat-while-held behavior for physical buttons.
        /// </summary>
        private void OnCpZ(ref VIRTUAL_BTN virtual_btn, ref WeldMotion weldMotion)
        {
            bool isFwdBtnPressed = false;
            bool isRevBtnPressed = false;

            mySharePara.myExeDev.ReadInput(InputType.BTN_Z_FWD, ref isFwdBtnPressed);

            mySharePara.myExeDev.ReadInput(InputType.BTN_Z_REV, ref isRevBtnPressed);



            if (isFwdBtnPressed)
            {
                weldMotion.CpEdit(AxisType.Z, true);
            }

            if (isRevBtnPressed)
            {
                weldMotion.CpEdit(AxisType.Z, false);
            }

            if (VIRTUAL_BTN.Z_FWD == virtual_btn)
            {
                weldMotion.CpEdit(AxisType.Z, true);
                virtual_btn = VIRTUAL_BTN.NONE;
            }

            if (VIRTUAL_BTN.Z_REV == virtual_btn)
            {
                weldMotion.CpEdit(AxisType.Z, false);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }



        /// <summary>
        /// Leaves WELDING_PAUSE for WELDING on a physical start input or a virtual START, the same
        /// signals that OnStart treats as a new run in IDLE.
        /// </summary>
        private void OnContinue(ref SYS_STA sysSta, ref VIRTUAL_BTN virtual_btn, ref WeldMotion weldMotion)
        {
            bool sensState = false;


            mySharePara.myExeDev.ReadInput(InputType.START, ref sensState);

            if (sensState)      //继续
            {
                // UpdateCp runs before sysSta changes, so any point edits made during the pause
                // are applied before welding resumes.
                weldMotion.UpdateCp();
                sysSta = SYS_STA.WELDING;
                mySharePara.myLog.DBP("检测到继续按键！\r\n");
            }
            if (VIRTUAL_BTN.START == virtual_btn)
            {
                weldMotion.UpdateCp();
                sysSta = SYS_STA.WELDING;
                mySharePara.myLog.DBP("检测到虚拟继续按键！\r\n");
                virtual_btn = VIRTUAL_BTN.NONE;
            }

        }

        /// <summary>
        /// Clears only the working status set by OnStart. Motion and the other outputs are left as
        /// they are.
        /// </summary>
        private void OnClearWorkingSta(ref VIRTUAL_BTN virtual_btn)
        {
            if (VIRTUAL_BTN.CLEAR_WORKING_STA == virtual_btn)
            {
                mySharePara.myExeDev.WorkingStaOn(false);
                virtual_btn = VIRTUAL_BTN.NONE;
            }
        }



        /// <summary>
        /// 循环响应函数
        /// </summary>
        /// <param name="sysSta"></param>
        /// <param name="virtual_btn"></param>
        /// <param name="weldMotion"></param>
        public void LoopCall(ref SYS_STA sysSta, ref VIRTUAL_BTN virtual_btn, ref WeldMotion weldMotion)
        {


            // Each IDLE handler checks for its own button, and most set it to NONE when they act.
            // For example, a virtual START consumed by OnStart becomes NONE before OnReset and the
            // later handlers look at it.
            if (SYS_STA.IDLE == sysSta)
            {
                // If OnStart moves sysSta to PREPARE, the rest of this block still runs in the
                // same pass, because the state was checked only once on entry.
                OnStart(ref sysSta, ref virtual_btn);
                OnReset(ref virtual_btn);
                PressorCtrl(ref virtual_btn);
                ShieldCtrl(ref virtual_btn);
                FireCtrl(ref virtual_btn);
                OnX(ref virtual_btn);
                OnY(ref virtual_btn);
                OnZ(ref virtual_btn);
                OnClean(ref virtual_btn);
                OnClearWorkingSta(ref virtual_btn);
            }

            // This is tested after the IDLE block, but OnStart only sets PREPARE, so both blocks
            // never run in the same pass.
            if (SYS_STA.WELDING_PAUSE == sysSta)
            {
                OnCpX(ref virtual_btn, ref weldMotion);
                OnCpY(ref virtual_btn, ref weldMotion);
                OnCpZ(ref virtual_btn, ref weldMotion);
                OnContinue(ref sysSta, ref virtual_btn, ref weldMotion);
            }

            // Runs last and in every state, so a stop overrides any state an earlier handler set
            // in the same pass. For example, start and stop both held in IDLE gives PREPARE and
            // then IDLE.
            OnStop(ref sysSta, ref virtual_btn);
        }

    }
}

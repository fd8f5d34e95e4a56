/*
 * Locates a lap-weld seam in one laser height profile, an array of UInt16 readings taken every
 * w_Scan_Step position units. Find casts its data and config, copies the step width into a fresh
 * T_ALG_CMD_DETAILS, and dispatches on the function type to one GetWeldLine* finder. Most finders
 * slide fixed-length windows over the profile and call a window a plain when its max-min spread is
 * small. They then pick a lowest and/or highest plain, refine the positions, and report the seam
 * as sample index × step with plain heights. MAX_LASER_VAL and MIN_LASER_VAL, set by CfgDataRange,
 * bound accepted heights across calls, and Find must assign myLog before any finder logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrovo.MotionMidware;
using Galrovo.Platform;

namespace Galrovo.Algorithm
{
    /// <summary>
    /// Keeps state per instance: the log assigned by each Find call and the laser height window
    /// from CfgDataRange. Every finder reads that state, so its values carry over from one call to
    /// the next.
    /// </summary>
    public class AlgLap : Alg
    {
        /// <summary>
        /// Assigned at the start of each Find call and used by DBP and the CMN finders. It stays
        /// null until the first Find, so calling a finder directly on a fresh instance throws
        /// NullReferenceException at its first log call.
        /// </summary>
        private Log myLog;
        /// <summary>
        /// Upper bound of the height window, compared strictly in most checks. CfgDataRange
        /// overwrites it, and the new value persists for all later finds on this instance.
        /// </summary>
        private int MAX_LASER_VAL = 2500;
        /// <summary>
        /// Lower bound of the height window. The small-difference finders and GetWeldLineHLBigDif
        /// accept a lowest plain only when its average lies strictly between MIN_LASER_VAL and
        /// MAX_LASER_VAL.
        /// </summary>
        private int MIN_LASER_VAL = 1000;

    #region   structure def
        /// <summary>
        /// _E_ST_SIZE follows the real members, so its value (2) is their count.
        /// </summary>
        public enum E_SCAN_TYPE
        {
            _E_ST_X = 0,
            _E_ST_Y,
            _E_ST_SIZE
        }

        public struct T_Coordinate
        {
            long l_x;			//X位置，单位：1/100mm,即 1=10um
            long l_y;			//Y位置，单位：1/100mm,即 1=10um
            long l_z;			//Z位置，单位：1/100mm,即 1=10um
            long l_a;			//A位置，单位：1/100 mm,即 1=10um
        }

        /// <summary>
        /// Filled by GetPlainProperty. When bPlainExist is true, wPlainHeightIn100UM holds the
        /// truncated mean of the window and wPlainShakeIn100UM its max minus min. When it is false,
        /// both stay 0.
        /// </summary>
        public struct T_PLAIN_PROPERTY
        {
            public bool bPlainExist;
            public UInt16 wPlainHeightIn100UM;
            public UInt16 wPlainShakeIn100UM;
        }

        /// <summary>
        /// Returned by every finder. wLinePosIn100UM is the chosen sample index times w_Scan_Step,
        /// and wLinePosInP, where set, is that index. Fields a finder does not set keep the default
        /// 0: the NL finders leave wHighPlainHeightIn100UM at 0 and the HN finders leave
        /// wLowPlainHeightIn100UM at 0.
        /// </summary>
        public struct T_SCAN_RESULT
        {
            public bool bGotResult;
            public UInt16 wLinePosIn100UM;
            public UInt16 wLinePosInP;
            public UInt16 wLowPlainHeightIn100UM;
            public UInt16 wHighPlainHeightIn100UM;
        }

        /// <summary>
        /// Each instance allocates two 2500-element buffers, including the one that every
        /// T_ALG_CMD_DETAILS creates in its field initialiser.
        /// </summary>
        public class T_Scan_Data
        {
            byte by_ad_id;					/* AD Id									*/
            byte by_motor_id;					/* Motor Id									*/
            UInt32 dw_num;                                          /* Num for Acquiring						*/
            UInt16[] aw_Laser_Data = new UInt16[2500];                            /* LaserData								*/
            UInt16[] aw_Motor_Pos = new UInt16[2500];                              /* MotorPosition					*/

        }
         

        public enum E_ALG_NEXT_CMD_TYPE
        {
            _E_ANCT_FIRST_SCAN = 0,
            _E_ANCT_MOVE_AND_SCAN,//第二次以后的扫描
            _E_ANCT_LAST_SCAN,
            _E_ANCT_WELD,
            _E_ANCT_ALL_DONE,
            _E_ANCT_ERR,
            _E_ANCT_SIZE
        }

        public enum E_SCAN_ERR_TYPE
        {
            _E_ERR_NONE = 0, //无差错
            _E_ERR_PRESS_PLATE_POS, //压条位置
            _E_ERR_BOX_SIDE,//箱边位置
            _E_ERR_FIRST_LINE_POS,//第一条线位置
            _E_ERR_FIRST_POINT_CONFIRM,//起始点位置
            _E_ERR_MID_LINE_POS,//中间线位置
            _E_ERR_LAST_LINE_POS,//最后线位置
            _E_ERR_FIRSTX_BIGGER,//起始位置大于中间线
            _E_ERR_LASTX_SMALLER,//终止位置小于中间线
        }
         

        public enum E_SCAN_OBJECT
        {
            _E_SCANOB_START = 0, //起始化状态，需要寻找压板高度
            _E_SCANOB_PRESS_PLATE_POS,//扫描压板位置
            _E_SCANOB_BOX_SIDE_POS,//扫描箱边位置
            _E_SCANOB_FIRST_LINE_POS,//扫描第一条线位置
            _E_SCANOB_FIRST_POINT_CONFIRM,//确定起始点位置
            _E_SCANOB_MID_LINE_POS,//扫描中间线位置
            _E_SCANOB_LAST_LINE_POS,//扫描最后线位置
            _E_SCANOB_DONE,//完成
        }
        /// <summary>
        /// The finders in this class read w_Scan_Step, which every window length and position
        /// conversion divides or multiplies by, so it must be nonzero. They also use
        /// tTempScanResForNewHL with wTempScanResCountForNewHL as the candidate buffer passed from
        /// GetWeldLineNewHLSmallDif to SelectResFromTwoAlg.
        /// </summary>
        public class T_Scan_Para
        {
            public E_SCAN_TYPE e_scan_type;//扫描类型
            public T_Coordinate t_start;//开始位置
            public T_Coordinate t_end;//结束位置
            public UInt16 wWeldLineLength;	//焊缝长度
            public UInt16 wHeightDif; //焊缝高度差
            public UInt16 wScanWidth; //扫描宽度
            public UInt16 w_Scan_Step;//扫描间隔
            public UInt16 w_Dis_LR_LIMIT;//左右极限
            public Boolean bIsLeftTorch;//是否是左焊枪工作
            public Boolean bIsWorkInTwoTorchModel;//是否2枪并联模式
            public UInt16 wDisLaserToBoxSideForLReset;//润色传感器和箱边的距离，左
            public UInt16 wDisLaserToBoxSideForRReset;//润色传感器和箱边的距离，右
            public UInt16 wScanIntervalForMidPoints;//搜索中间扫描点，点之间的间隔，润色距离的0.75倍
            public E_SCAN_OBJECT eCurScanObject;//当前扫描的物体
            public UInt16 wPointScannedNum;//已经扫描了的点数目，标记单步时，用到的临时变量，
            public UInt16 wMidPointScannedCount;//中间扫描点的数目
            public UInt16 wDisBoxsideToWeldStartP;//箱边到起始点的距离
            public UInt16 wTriedTimes;//已经尝试找中间线的次数


            public T_Coordinate[] tPointPosScanned = new T_Coordinate[30];//现在扫描到的点的位置
            public T_Coordinate tBoxSidePos;//箱边的位置
            /// <summary>
            /// Number of valid entries in tTempScanResForNewHL. GetWeldLineNewHLSmallDif resets it
            /// to 0 and stops adding at 10, the array length.
            /// </summary>
            public UInt16 wTempScanResCountForNewHL = 0;//临时记录找线结果的个数
            public T_SCAN_RESULT[] tTempScanResForNewHL = new T_SCAN_RESULT[10];//临时记录找线的结果的个数
            public UInt16 wYAngleCoe=0;
            public UInt16 wZAngleCoe = 0;
            public UInt16 wRefWeldLinePosInY;
            public Int64 lPressPlatePosIn100UM;
        }
        public class T_Weld_Para
        {
            UInt16 wWeldPointNum;//焊缝上总的点数
            T_Coordinate[] tWeldPoints = new T_Coordinate[30];//焊缝点的位置，马步坐标
        }

        /// <summary>
        /// Find creates a new instance per call, so nothing stored here survives from one Find to
        /// the next, including the NewHL candidate list.
        /// </summary>
        public class T_ALG_CMD_DETAILS
        {
            public E_ALG_NEXT_CMD_TYPE eCurCmdType;//当前的命令类型
            public E_SCAN_ERR_TYPE eScanErrorType;  //扫描过程中产生的差错
            public T_Scan_Para t_scan_para = new T_Scan_Para();//扫描参数
            public T_Weld_Para t_weld_para = new T_Weld_Para();//焊接参数，根据焊缝点的位置信息和现在的位置，可以确定需要进行何种移动
            public T_Scan_Data pScanData = new T_Scan_Data();//扫描数据
        }

    #endregion

    #region function declare
        /// <summary>
        /// Centres the height window on 2000 with a half-width of ten times sensorRange. For
        /// sensorRange 50, MAX_LASER_VAL = 4000 - (2000 - 500) = 2500 and MIN_LASER_VAL = 4000 -
        /// (2000 + 500) = 1500. With sensorRange 0 both become 2000, and the checks that use both
        /// bounds strictly then accept nothing.
        /// </summary>
        public void CfgDataRange(int sensorRange)
        {
            MAX_LASER_VAL = 4000 - (2000 - sensorRange * 10);
            MIN_LASER_VAL = 4000 - (2000 + sensorRange * 10);
        }

        /// <summary>
        /// Places the window between 10 and 30 times sensorRange. bias is 2·sensorRange, so for
        /// sensorRange 50, MAX_LASER_VAL = (50 + 100)·10 = 1500 and MIN_LASER_VAL = (−50 + 100)·10
        /// = 500. Each value passes through a UInt16 cast before it is stored, so a product above
        /// 65535 wraps.
        /// </summary>
        public void CfgDataRange(int sensorRange,int centerHeight)
        {
            UInt16 bias = (UInt16)(sensorRange * 2);
            MAX_LASER_VAL = (UInt16)(((float)sensorRange+ (float)bias) * 10f);
            MIN_LASER_VAL = (UInt16)(((float)(-sensorRange)+( float)bias) * 10f);
        }

        /// <summary>
        /// Returns true only when the chosen finder reports bGotResult. In that case result.recPt.y
        /// receives the seam position, and z receives the low or high plain height depending on
        /// recogPos. Any other recogPos value leaves recPt untouched yet still returns true. An
        /// unknown function type or a failed integrity check returns false and leaves result
        /// unchanged.
        /// </summary>
        public override bool Find(Object data, Object cfg, ref ScanResult result, RecogPosition recogPos, ref Log log)
        {
            // A fresh command-details object per call. Only its scan step is filled from config
            // before the finder runs.
            T_ALG_CMD_DETAILS pAlgCmdDet = new T_ALG_CMD_DETAILS();
            AlgLapCfg cfgLap = (AlgLapCfg)cfg;
            AlgLapData dataLap = (AlgLapData)data;

            // Must come before the dispatch, because DBP and the CMN finders write through myLog.
            myLog = log;

            // Every finder divides by this step, so stepWidth must be nonzero. For example, a
            // 20-unit plain becomes 10 samples at step 2.
            pAlgCmdDet.t_scan_para.w_Scan_Step = cfgLap.stepWidth;

            T_SCAN_RESULT tRes = new T_SCAN_RESULT();
            // Any direction other than UpToDown, including TwoWay, runs the non-CMN finders in
            // their down-to-up branch. Only the CMN branch receives searchDir itself.
            bool bIsUpToDown = (cfgLap.searchDir == SearchDirection.UpToDown) ? true : false;

            // Every finder receives the same pAlgCmdDet. Only the small-difference path writes
            // into it (its candidate buffer); the rest only read the step.
            switch (cfgLap.funcType)
            {
                // This path smooths dataLap.dataResample in place before searching, so the
                // caller's samples are changed after the call.
                case AlgLapFuncType.FinalHLSmall:
                    {
                        tRes = GetWeldLineFinalHLSmallDif(ref dataLap.dataResample, dataLap.dataResampleNum,cfgLap.heightDif, bIsUpToDown, ref pAlgCmdDet);
                        break;
                    }
                // The CK variants run the same finder as their counterparts, but first return
                // false, with a log line, when dataLap.isDataIntegrity is false.
                case AlgLapFuncType.HLSmallCK:
                    {
                        if (!dataLap.isDataIntegrity)
                        {
                            tRes.bGotResult = false;
                            log.DBP_Line("HLSmallCK,  isDataIntegrity is false!");
                            return false;
                        }
                        tRes = GetWeldLineFinalHLSmallDif(ref dataLap.dataResample, dataLap.dataResampleNum, cfgLap.heightDif, bIsUpToDown, ref pAlgCmdDet);
                        break;
                    }

                case AlgLapFuncType.HLBig:
                    {
                        tRes = GetWeldLineHLBigDif(ref dataLap.dataResample, dataLap.dataResampleNum, cfgLap.heightDif, bIsUpToDown, ref pAlgCmdDet);
                        break;
                    }
                case AlgLapFuncType.HLBigCK:
                    {
                        if (!dataLap.isDataIntegrity)
                        {
                            tRes.bGotResult = false;
                            log.DBP_Line("HLBigCK, isDataIntegrity is false!");
                            return false;
                        }
                        tRes = GetWeldLineHLBigDif(ref dataLap.dataResample, dataLap.dataResampleNum, cfgLap.heightDif, bIsUpToDown, ref pAlgCmdDet);
                        break;
                    }
                case AlgLapFuncType.HNBig:
                    {
                        tRes = GetWeldLineHNBigDif(ref dataLap.dataResample, dataLap.dataResampleNum, cfgLap.heightDif, bIsUpToDown, ref pAlgCmdDet);
                        break;
                    }
                case AlgLapFuncType.NLBig:
                    {
                        tRes = GetWeldLineNLBigDif(ref dataLap.dataResample, dataLap.dataResampleNum, cfgLap.heightDif, bIsUpToDown, ref pAlgCmdDet);
                        break;
                    }
                case AlgLapFuncType.NLBigSS:
                    {
                        tRes = GetWeldLineNLBigSmallSlope(ref dataLap.dataResample, dataLap.dataResampleNum, cfgLap.heightDif, bIsUpToDown, ref pAlgCmdDet);
                        break;
                    }
                case AlgLapFuncType.HNBigSS:
                    {
                        tRes = GetWeldLineHNBigSSDif(ref dataLap.dataResample, dataLap.dataResampleNum, cfgLap.heightDif, bIsUpToDown, ref pAlgCmdDet);
                        break;
                    }
                // The deviation is fixed at 10, and the instance CMN finder scales it by 1/10.
                // There, cfgLap.recogPosition, not the recogPos argument, decides which plain
                // point becomes the knee.
                case AlgLapFuncType.CMN:
                    {
                        tRes = GetWeldLineCMN(
                            ref dataLap.dataResample,
                            dataLap.dataResampleNum,
                            cfgLap.searchDir,
                            cfgLap.recogPosition,
                            cfgLap.heightDif,
                            10.0f,
                            ref pAlgCmdDet);
                        break;
                    }
                default:
                    return false;
            }
            // recogPos only selects which height goes into z. Because NL finders leave the high
            // height at 0 and HN finders leave the low height at 0, pairing one of them with the
            // other recogPos yields z = 0.
            if (tRes.bGotResult)
            {
                switch (recogPos)
                {
                    case RecogPosition.LowPlainPoint:
                        result.recPt.y = tRes.wLinePosIn100UM;
                        result.recPt.z = tRes.wLowPlainHeightIn100UM;
                        break;
                    case RecogPosition.HighPlainPoint:
                        result.recPt.y = tRes.wLinePosIn100UM;
                        result.recPt.z = tRes.wHighPlainHeightIn100UM;
                        break;
                }
                log.DBP_Line("recogPos:" + recogPos.ToString()+",pt:"+ result.recPt.ToString());
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Thin wrapper that forwards the format and arguments to myLog.DBP. It throws
        /// NullReferenceException until Find has assigned myLog.
        /// </summary>
        private void DBP(string format,params object[] arg)
        {
            myLog.DBP(format, arg);
        }

        /// <summary>
        /// Linear scan over the first wDataCount entries that returns the index of the first
        /// maximum (bFindMax true) or the first minimum. Strict comparisons keep the earliest index
        /// on ties. pData[0] is read even when wDataCount is 0, and counts of 0 or 1 return 0.
        /// Example: {3, 7, 7, 1} gives 1 for the maximum and 3 for the minimum.
        /// </summary>
        public  ushort FindMaxMinIntIndex(bool bFindMax, ref int[] pData, ushort wDataCount)//最小值并且返回下标
        {
            ushort i;
            int iMaxMinVal = pData[0];
            ushort wIndex = 0;
            if (bFindMax == true) //最大值
            {
                for (i = 1; i < wDataCount; i++)
                {
                    if (iMaxMinVal < pData[i])
                    {
                        iMaxMinVal = pData[i];
                        wIndex = i;
                    }
                }
            }
            else
            {
                for (i = 1; i < wDataCount; i++)
                {
                    if (iMaxMinVal > pData[i])
                    {
                        iMaxMinVal = pData[i];
                        wIndex = i;
                    }
                }
            }

            return wIndex;
        }//FindMaxMinIntIndex

        
        /// <summary>
        /// UInt16 twin of FindMaxMinIntIndex with the same tie and empty-count rules. IsPlainExist,
        /// IsDifOK and GetPlainProperty use it twice to measure a window's max-min spread.
        /// </summary>
        public  ushort FindMaxMinWORDIndex(bool bFindMax, ref UInt16[] pData, ushort wDataCount)//最小值并且返回下标
        {
            ushort i;
            ushort wMaxMinVal = pData[0];
            ushort wIndex = 0;
            if (bFindMax == true) //最大值
            {
                for (i = 1; i < wDataCount; i++)
                {
                    if (wMaxMinVal < pData[i])
                    {
                        wMaxMinVal = pData[i];
                        wIndex = i;
                    }
                }
            }
            else
            {
                for (i = 1; i < wDataCount; i++)
                {
                    if (wMaxMinVal > pData[i])
                    {
                        wMaxMinVal = pData[i];
                        wIndex = i;
                    }
                }
            }

            return wIndex;
        }//FindMaxMinWORDIndex

        /// <summary>
        /// Turns the profile into signed rise values. First pIntVal[i] = ad[i+1] − ad[i]; then each
        /// entry is overwritten with the sum of the next w_int_num differences, which telescopes to
        /// ad[i + w_int_num] − ad[i]. Example at step 2: w_int_num = 10 / 2 = 5, so pIntVal[i] =
        /// ad[i+5] − ad[i]. pIntVal must hold at least dw_num − 1 entries, and entries past the
        /// returned count keep their single differences.
        /// </summary>
        public  ushort GetIntVal(ref UInt16[] pw_ad_val_buf, UInt32 dw_num, T_ALG_CMD_DETAILS pAlgCmdDet, ref int[] pIntVal)
        {
            int i, j, k;
            UInt32 w_int_num;

            // Integer division: steps 1 to 5 give spans of 10 down to 2 samples, steps 6 to 10 a
            // span of 1, and steps above 10 a span of 0, which leaves every summed entry at 0.
            w_int_num = (UInt32)(10 / pAlgCmdDet.t_scan_para.w_Scan_Step);

            /* get Integration value */
            for (i = 0; i < dw_num - 1; i++)
            {
                // Both branches store the signed change ad[i+1] − ad[i]: positive for a rise,
                // negative or zero otherwise.
                if (pw_ad_val_buf[i + 1] > pw_ad_val_buf[i])
                {
                    pIntVal[i] = pw_ad_val_buf[i + 1] - pw_ad_val_buf[i];
                }
                else
                {
                    pIntVal[i] = pw_ad_val_buf[i] - pw_ad_val_buf[i + 1];
                    pIntVal[i] = -pIntVal[i];
                }
            }

            /* Integration width */
            for (i = 0; i < dw_num - 1 - w_int_num; i++)
            {
                // Summing in place is valid when moving forward: window i reads entries i..i+n−1
                // and overwrites only entry i, which no later window reads.
                k = 0;
                for (j = 0; j < w_int_num; j++)
                {
                    k += pIntVal[i + j];
                }
                pIntVal[i] = k;
            }

            // Count of leading entries that hold a full n-sample sum. GetWeldLineHLSmallDif
            // ignores it.
            return (UInt16)(dw_num - 1 - w_int_num);
        }//GetIntVal


        /// <summary>
        /// Truncated mean of the first wDataCount values. The UInt32 sum cannot overflow for any
        /// UInt16 count of UInt16 values. A count of 0 throws DivideByZeroException.
        /// </summary>
        public  UInt16 CalAveVal(ref UInt16[] pData, UInt16 wDataCount)
        {
            ushort i;
            UInt32 dwVal = 0;

            for (i = 0; i < wDataCount; i++)
            {
                dwVal = dwVal + pData[i];
            }
            dwVal = dwVal / wDataCount;

            return (UInt16)dwVal;
        }//CalAveVal


        /// <summary>
        /// A window of wPlainLenIn100UM / w_Scan_Step samples starting at wPlainData[0] counts as a
        /// plain when max − min ≤ wMaxDifIn100UM. Equality passes here but fails in
        /// GetPlainProperty. Example at step 2 with length 20 and limit 10: ten samples spanning
        /// 1500..1510 pass, and a spread of 11 fails.
        /// </summary>
        private  Boolean IsPlainExist(ref UInt16[] wPlainData, UInt16 wPlainLenIn100UM, UInt16 wMaxDifIn100UM, T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            UInt16 wMaxVal, wMinVal, wIndex;
            ushort wDataCount;

            wDataCount = (ushort)(wPlainLenIn100UM / pAlgCmdDet.t_scan_para.w_Scan_Step);

            wIndex = FindMaxMinWORDIndex(true, ref wPlainData, wDataCount);
            wMaxVal = wPlainData[wIndex];
            wIndex = FindMaxMinWORDIndex(false, ref wPlainData, wDataCount);
            wMinVal = wPlainData[wIndex];

            if (wMaxVal > wMinVal + wMaxDifIn100UM)
            {
                return false;
            }
            else
            {
                return true;
            }
        }//IsPlainExist

        /// <summary>
        /// Returns a new array as long as src whose element k is src[start_pos + k], with the last
        /// start_pos elements left at 0. Windows taken near the end of the profile therefore
        /// include zeros, which widen the max-min spread so that no plain is detected there. Each
        /// call allocates a full-length copy.
        /// </summary>
        public  UInt16[] GetArray_Uint16(UInt16[] src, UInt16 start_pos)
        {
            UInt16[] buffer = new UInt16[src.Length];
            for (int i = start_pos; i < src.Length; i++)
            {
                buffer[i - start_pos] = src[i];

            }
            return buffer;
        }

        /// <summary>
        /// Same shifted full-length copy for int arrays. The trailing start_pos entries are 0.
        /// </summary>
        public  int[] GetArray_Int(int[] src, UInt16 start_pos)
        {
            int[] buffer = new int[src.Length];
            for (int i = start_pos; i < src.Length; i++)
            {
                buffer[i - start_pos] = src[i];
            }
            return buffer;
        }

        /// <summary>
        /// Same max-min test as IsPlainExist, but over an explicit sample count and with logging. A
        /// spread equal to the limit passes.
        /// </summary>
        private Boolean IsDifOK(ref UInt16[] pData, UInt16 wDataCount, UInt16 wAllowedMaxDif)
        {
            UInt16 wMaxVal, wMinVal, wIndex;

            wIndex = FindMaxMinWORDIndex(true, ref pData, wDataCount);
            wMaxVal = pData[wIndex];
            wIndex = FindMaxMinWORDIndex(false, ref pData, wDataCount);
            wMinVal = pData[wIndex];

            DBP("wMaxVal = {0}, wMinVal = {1}----", wMaxVal, wMinVal);

            if (wMaxVal > wMinVal + wAllowedMaxDif)
            {
                DBP("Dif is bad\r\n");
                return false;
            }
            else
            {
                DBP("Dif is OK\r\n");
                return true;
            }
        }//IsDifOK

        /// <summary>
        /// Integral-based finder. After locating the lowest and highest plains (20-unit windows,
        /// spread at most 10), it searches the GetIntVal rise values between them for the strongest
        /// step whose magnitude lies strictly between wLineHeightDif/3 and 5·wLineHeightDif, trying
        /// at most 100 times. wOriginADCount must not exceed 1001, because GetIntVal writes up to
        /// index wOriginADCount − 2 of the 1000-entry rise buffer.
        /// </summary>
        public T_SCAN_RESULT GetWeldLineHLSmallDif(
            ref UInt16[] pOriginAD,
            UInt16 wOriginADCount,
            UInt16 wLineHeightDif,
            Boolean bUpToDown,
            Boolean bDetectSplash,
            T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            int i;
            UInt16 wWeldStepWidth = pAlgCmdDet.t_scan_para.w_Scan_Step;
            UInt16 wPlainLenIn100UM = 20;//Actual 20mm
            UInt16 wPlainScanCount = (UInt16)(wPlainLenIn100UM / wWeldStepWidth);
            UInt16 wMaxDifBetWeenMinMaxPlain = 10;//Actual 10mm

            UInt16 wAveVal = 0;
            UInt16 wMaxHeight = 0;
            UInt16 wMaxPlainPos = 0;
            Boolean bMaxPlainExist = false;
            UInt16 wMinHeight = 0;
            UInt16 wMinPlainPos = 0;
            Boolean bMinPlainExist = false;
            UInt16 wGetWeldLinePosLoops = 0;
            UInt16 wLineHeightDifMinIn100UM;
            UInt16 wLineHeightDifMaxIn100UM;
            int i4HeightDif = 0;

            int[] awHeightDifArray = new int[1000];
            int[] awPosArray;
            UInt16 wWeldLinePos;
            UInt16[] wPlainData;

            T_SCAN_RESULT ptScanRes = new T_SCAN_RESULT();
            ptScanRes.bGotResult = false;


            // Example: wLineHeightDif 30 accepts steps whose magnitude is strictly between 10 and
            // 150. The high plain must also average below wMinHeight + 150.
            wLineHeightDifMinIn100UM = (UInt16)(wLineHeightDif / 3);
            wLineHeightDifMaxIn100UM = (UInt16)(wLineHeightDif * 5);
            DBP("wLineHeightDif = {0}, wMaxHeightIn100UM = {1}, wMinHeightIn100UM = {2}\r\n", wLineHeightDif, wLineHeightDifMaxIn100UM, wLineHeightDifMinIn100UM);


            /* get Integration data buffer*/
            GetIntVal(ref pOriginAD, wOriginADCount, pAlgCmdDet, ref awHeightDifArray);


            /* search Lowest plain  */
            wMinHeight = 20000;
            DBP("search lowest plain within : {0} - {1}", MIN_LASER_VAL, MAX_LASER_VAL);
            // Up-to-down looks for the low plain only in the second half of the profile, and the
            // other direction only in the first half. The starting minimum of 20000 lets the first
            // in-window average replace it.
            if (bUpToDown)
            {
                for (i = wOriginADCount/2; i < (wOriginADCount - wPlainScanCount); i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainScanCount);
                        // The strict comparison keeps the first of several equal-height plains,
                        // and the average must lie strictly inside the laser window.
                        if ((wMinHeight > wAveVal) && (wAveVal > MIN_LASER_VAL) && (wAveVal < MAX_LASER_VAL))
                        {
                            wMinHeight = wAveVal;
                            wMinPlainPos = (UInt16)i;
                            bMinPlainExist = true;
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < wOriginADCount/2; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainScanCount);
                        if ((wMinHeight > wAveVal) && (wAveVal > MIN_LASER_VAL) && (wAveVal < MAX_LASER_VAL))
                        {
                            wMinHeight = wAveVal;
                            wMinPlainPos = (UInt16)i;
                            bMinPlainExist = true;
                        }
                    }
                }
            }

            if (bMinPlainExist)
            {
                DBP("The lowest plain is at {0}, wMinHeight = {1}\r\n", wMinPlainPos, wMinHeight);
            }
            else
            {
                DBP("The lowest plain NOT FOUND\r\n");
                return ptScanRes;
            }

            /* Make the pos be more accurate */
            if (bUpToDown)
            {
                // Walks toward the start, the side where the high plain is searched, while each
                // window is still a plain no higher than the current minimum. The low position
                // moves to the edge of the low plateau nearest the step. The first rise or
                // non-plain window stops the walk, and the walk never goes below index
                // wPlainScanCount + 1.
                for (i = wMinPlainPos; i > wPlainScanCount; i--)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainScanCount);
                        if ((wMinHeight >= wAveVal) && (wAveVal > MIN_LASER_VAL) && (wAveVal < MAX_LASER_VAL))
                        {
                            wMinHeight = wAveVal;
                            wMinPlainPos = (UInt16)i;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                // Mirror walk forward for down-to-up. It stops 2 samples before the start of the
                // last full window.
                for (i = wMinPlainPos; i < wOriginADCount - wPlainScanCount-2; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainScanCount);
                        if ((wMinHeight >= wAveVal) && (wAveVal > MIN_LASER_VAL) && (wAveVal < MAX_LASER_VAL))
                        {
                            wMinHeight = wAveVal;
                            wMinPlainPos = (UInt16)i;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            DBP("The new lowest plain is at {0}, wMinHeight = {1}\r\n", wMinPlainPos, wMinHeight);


            /* search Highest plain  */
            if (bUpToDown)
            {
                // The high plain is searched on the opposite side of the low plain: before it for
                // up-to-down, after it otherwise. It must average below wMinHeight +
                // 5·wLineHeightDif. wMaxHeight starts at 0, so no lower bound applies and the
                // tallest qualifying plain wins.
                for (i = 0; i < wMinPlainPos; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainScanCount);

                        if ((wMaxHeight < wAveVal) && (wAveVal < wLineHeightDifMaxIn100UM + wMinHeight))
                        {
                            wMaxHeight = wAveVal;
                            wMaxPlainPos = (UInt16)i;
                            bMaxPlainExist = true;
                        }
                    }
                }
            }
            else
            {
                for (i = wMinPlainPos; i < wOriginADCount - wPlainScanCount; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainScanCount);


                        if ((wMaxHeight < wAveVal) && (wAveVal < wLineHeightDifMaxIn100UM + wMinHeight))
                        {
                            wMaxHeight = wAveVal;
                            wMaxPlainPos = (UInt16)i;
                            bMaxPlainExist = true;
                        }
                    }
                }
            }

            if (!bMaxPlainExist)
            {
                DBP("NOT FOUND highest plain, failed\r\n");
                return ptScanRes;
            }

            DBP("FOUND highest plain, wMaxPlainPos = {0}, wMaxHeight = {1}\r\n", wMaxPlainPos, wMaxHeight);

            /* Make the pos be more accruate */
            if (bUpToDown)//由上往下扫
            {
                // Moves the low-plain index to the first plain, walking from the high plain toward
                // the low one, whose height is below wMinHeight + 3. The pair then brackets just
                // the transition. If no window matches, wMinPlainPos keeps its earlier value.
                for (i = wMaxPlainPos; i <= wMinPlainPos; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    T_PLAIN_PROPERTY tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet);

                    if (tPlainProperty.bPlainExist)
                    {
                        if (tPlainProperty.wPlainHeightIn100UM < wMinHeight + 3)
                        {
                            wMinPlainPos = (UInt16)i;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Mirror walk for down-to-up. i runs from the high-plain index down to the low
                // one, since the high plain lies after it.
                for (i = wMaxPlainPos; i >= wMinPlainPos; i--)//以下往上扫
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    T_PLAIN_PROPERTY tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet);

                    if (tPlainProperty.bPlainExist)
                    {
                        if (tPlainProperty.wPlainHeightIn100UM < wMinHeight + 3)
                        {
                            wMinPlainPos = (UInt16)i;
                            break;
                        }
                    }
                }
            }
            DBP("FOUND cloest lowewst plain, pos = {0}---", wMinPlainPos);

            if (bUpToDown)//由上往下扫
            {
                // Then moves the high-plain index to the first plain, walking back from the new
                // low index, whose height is at most wMaxHeight and no more than 3 below it.
                for (i = wMinPlainPos; i >= wMaxPlainPos; i--)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    T_PLAIN_PROPERTY tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM + 3 >= wMaxHeight) && (tPlainProperty.wPlainHeightIn100UM <= wMaxHeight))
                        {
                            wMaxPlainPos = (UInt16)i;
                            break;
                        }
                    }
                }
            }
            else
            {
                for (i = wMinPlainPos; i <= wMaxPlainPos; i++)//以上往下扫
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    T_PLAIN_PROPERTY tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifBetWeenMinMaxPlain, pAlgCmdDet);

                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM + 3 >= wMaxHeight) && (tPlainProperty.wPlainHeightIn100UM <= wMaxHeight))
                        {
                            wMaxPlainPos = (UInt16)i;
                            break;
                        }
                    }
                }
            }

            DBP("FOUND cloest highewst plain, pos = {0}\r\n", wMaxPlainPos);

            // The raw samples spanning the two plains must stay within a 150 spread, or the scan
            // fails. The count is the index gap: a high plain at 40 and a low plain at 70 check 30
            // samples starting at index 40.
            if (bUpToDown) //向下扫描
            {
                wPlainData = GetArray_Uint16(pOriginAD, wMaxPlainPos);
                if (!IsDifOK(ref wPlainData, (UInt16)(wMinPlainPos - wMaxPlainPos), 150))
                {
                    DBP("Dif is not OK\r\n");
                    return ptScanRes;
                }
            }
            else
            {
                wPlainData = GetArray_Uint16(pOriginAD, wMinPlainPos);
                if (!IsDifOK(ref wPlainData, (UInt16)(wMaxPlainPos - wMinPlainPos), 150))
                {
                    DBP("Dif is not OK\r\n");
                    return ptScanRes;
                }
            }

            // Picks the strongest rise inside the span and checks its magnitude. On rejection it
            // zeroes that entry, so the next pass finds the next-strongest. The cap of 100 passes
            // bounds the loop when nothing qualifies. Zeroed entries affect only awHeightDifArray,
            // which is local to this call.
            while (true)
            {
                wGetWeldLinePosLoops++;
                if (wGetWeldLinePosLoops > 100)
                {
                    break;
                }
                if (bUpToDown)
                {
                    // Up-to-down wants the most negative value, that is, a drop. The index found
                    // in the shifted copy is turned back into a profile index by adding
                    // wMaxPlainPos.
                    awPosArray = GetArray_Int(awHeightDifArray, wMaxPlainPos);

                    wWeldLinePos = FindMaxMinIntIndex(false, ref awPosArray, (ushort)(wMinPlainPos - wMaxPlainPos));

                    wWeldLinePos = (ushort)(wWeldLinePos + wMaxPlainPos);


                    i4HeightDif = awHeightDifArray[wWeldLinePos];
                    // Example: with wLineHeightDif 30 the test accepts −149..−11. A −200 drop or a
                    // −8 ripple is zeroed, and the search continues with the next extreme.
                    if ((i4HeightDif > -wLineHeightDifMaxIn100UM) && (i4HeightDif < -wLineHeightDifMinIn100UM))
                    {
                        DBP("Dir = {0}, FOUND iMaxMinIntegrationVal = {1} ", bUpToDown, i4HeightDif);
                        ptScanRes.bGotResult = true;
                        // The seam is the start index of the winning rise window times the step:
                        // index 55 at step 2 gives 110.
                        ptScanRes.wLinePosIn100UM = (UInt16)(wWeldLinePos * wWeldStepWidth);
                        ptScanRes.wLinePosInP = wWeldLinePos;
                        ptScanRes.wHighPlainHeightIn100UM = wMaxHeight;
                        ptScanRes.wLowPlainHeightIn100UM = wMinHeight;

                        DBP("SegPos = {0}, wMaxHeight = {1}, wMinHeight = {2}, HVAl = {3}\r\n", wWeldLinePos, wMaxHeight, wMinHeight, ptScanRes.wLowPlainHeightIn100UM);
                        break;
                    }
                    else
                    {
                        awHeightDifArray[wWeldLinePos] = 0;
                    }
                }
                else
                {
                    // Down-to-up looks for the largest positive rise between the low plain and the
                    // high plain that follows it.
                    awPosArray = GetArray_Int(awHeightDifArray, wMinPlainPos);

                    wWeldLinePos = FindMaxMinIntIndex(true, ref awPosArray, (ushort)(wMaxPlainPos - wMinPlainPos));

                    wWeldLinePos = (ushort)(wWeldLinePos + wMinPlainPos);


                    i4HeightDif = awHeightDifArray[wWeldLinePos];
                    if ((i4HeightDif < wLineHeightDifMaxIn100UM) && (i4HeightDif > wLineHeightDifMinIn100UM))
                    {
                        DBP("Dir = {0}, FOUND iMaxMinIntegrationVal = {1} ", bUpToDown, i4HeightDif);
                        ptScanRes.bGotResult = true;
                        ptScanRes.wLinePosIn100UM = (UInt16)(wWeldLinePos * wWeldStepWidth);
                        ptScanRes.wLinePosInP = wWeldLinePos;
                        ptScanRes.wHighPlainHeightIn100UM = wMaxHeight;
                        ptScanRes.wLowPlainHeightIn100UM = wMinHeight;
                        DBP("SegPos = {0}, wMaxHeight = {1}, wMinHeight = {2}, HVAl = {3}\r\n", wWeldLinePos, wMaxHeight, wMinHeight, ptScanRes.wLowPlainHeightIn100UM);
                        break;
                    }
                    else
                    {
                        awHeightDifArray[wWeldLinePos] = 0;
                    }
                }
            }
            return ptScanRes;
        }//GetWeldLineHLSmallDif


        /// <summary>
        /// Absolute difference of two UInt16 values: (12, 30) and (30, 12) both give 18.
        /// </summary>
        private ushort GetAbsDif(ushort wVal1, ushort wVal2)
        {
            if (wVal1 > wVal2)
            {
                return (UInt16)(wVal1 - wVal2);
            }
            else
            {
                return (UInt16)(wVal2 - wVal1);
            }

        }

        /// <summary>
        /// Merges the NewHL candidate list with the single result of the integral finder. The ifs
        /// are not exclusive, and later ones overwrite tRes. Candidates with no integral result are
        /// picked by plain gap. No candidates gives the integral result shifted 4 samples (8
        /// position units): toward the start for up-to-down, away from it otherwise. One candidate
        /// plus an integral result gives that candidate; several give a pick by plain gap.
        /// </summary>
        private T_SCAN_RESULT SelectResFromTwoAlg(ref T_SCAN_RESULT[] pScanResFromNewHL, UInt16 wScanResCountFromNewHL, ref T_SCAN_RESULT pScanResFromHL, Boolean bUpToDown, UInt16 wDataCount)
        {
            int i;
            int[] iDif = new int[10];
            T_SCAN_RESULT tRes = new T_SCAN_RESULT();
            tRes.bGotResult = false;

            // Up-to-down takes the candidate with the largest high-minus-low gap, down-to-up the
            // smallest, and ties go to the earliest. With a count of 0 this still picks buffer
            // entry 0, which the next block then replaces.
            if (pScanResFromHL.bGotResult == false)//new HL got the result
            {
                for (i = 0; i < wScanResCountFromNewHL; i++)
                {
                    iDif[i] = GetAbsDif(pScanResFromNewHL[i].wHighPlainHeightIn100UM, pScanResFromNewHL[i].wLowPlainHeightIn100UM);
                }

                if (bUpToDown)
                {
                    tRes = pScanResFromNewHL[FindMaxMinIntIndex(true, ref iDif, wScanResCountFromNewHL)];

                }
                else
                {
                    tRes = pScanResFromNewHL[FindMaxMinIntIndex(false, ref iDif, wScanResCountFromNewHL)];
                }
            }


            // Runs whenever the candidate list is empty, whatever the integral finder returned. If
            // that result has bGotResult false, the shift is applied to it and the merge still
            // reports no result. The UInt16 casts wrap when the position is below 4 samples or 8
            // units.
            if (wScanResCountFromNewHL == 0)//neither new and oldHL got result
            {
                if (bUpToDown)
                {
                    tRes = pScanResFromHL;
                    tRes.wLinePosInP = (UInt16)(tRes.wLinePosInP - 4);
                    tRes.wLinePosIn100UM = (UInt16)(tRes.wLinePosIn100UM - 8);
                }
                else
                {
                    tRes = pScanResFromHL;
                    tRes.wLinePosInP = (UInt16)(tRes.wLinePosInP + 4);
                    tRes.wLinePosIn100UM = (UInt16)(tRes.wLinePosIn100UM + 8);
                }
            }

            // A single candidate is taken as is when the integral finder also succeeded.
            if ((wScanResCountFromNewHL == 1) && (pScanResFromHL.bGotResult == true))//new HL and oldHL got the same result
            {
                tRes = pScanResFromNewHL[0];
            }

            if ((wScanResCountFromNewHL > 1) && (pScanResFromHL.bGotResult == true))//new HL and oldHL got the result
            {
                for (i = 0; i < wScanResCountFromNewHL; i++)
                {
                    iDif[i] = GetAbsDif(pScanResFromNewHL[i].wHighPlainHeightIn100UM, pScanResFromNewHL[i].wLowPlainHeightIn100UM);
                }

                if (bUpToDown)
                {
                    tRes = pScanResFromNewHL[FindMaxMinIntIndex(true, ref iDif, wScanResCountFromNewHL)];
                }
                else
                {
                    tRes = pScanResFromNewHL[FindMaxMinIntIndex(false, ref iDif, wScanResCountFromNewHL)];
                }
            }

            if (tRes.bGotResult)
            {
                DBP("Final bGotResult = {0}, wLinePosInP = {1}, wLinePosIn100UM = {2}, wLowPlainHeightIn100UM = {3}, wHighPlainHeightIn100UM = {4}\r\n", tRes.bGotResult, tRes.wLinePosInP, tRes.wLinePosIn100UM, tRes.wLowPlainHeightIn100UM, tRes.wHighPlainHeightIn100UM);
            }


            return tRes;
        }

        /// <summary>
        /// Plain-list finder whose own return always has bGotResult false. Instead it fills
        /// pAlgCmdDet.t_scan_para.tTempScanResForNewHL with up to 10 candidate steps for
        /// SelectResFromTwoAlg. It finds and tightens the low and high plains as the integral
        /// finder does, collects every in-window plain between them, and records neighbouring plain
        /// pairs whose height step lies strictly between 6 and 3·wLineHeightDif.
        /// </summary>
        private T_SCAN_RESULT GetWeldLineNewHLSmallDif(ref UInt16[] pOriginAD, UInt16 wOriginADCount, UInt16 wLineHeightDif, Boolean bUpToDown, ref T_ALG_CMD_DETAILS pAlgCmdDet, Boolean bMultipleLayer)
        {
            int i;
            #region define variable
            UInt16 wScanStep = pAlgCmdDet.t_scan_para.w_Scan_Step;
            UInt16 wPlainLenIn100UM = 20;//Actual 20mm
            UInt16 wPlainLenInP = (UInt16)(wPlainLenIn100UM / wScanStep);
            UInt16 wPlainMaxDifIn100UM = 10;//20 p/mm
            T_PLAIN_PROPERTY tPlainProperty;

            int iTempHeightDif = 0;
            int iTempPosDif = 0;

            UInt16 wMinHeight = 0;
            UInt16 wMaxPlainPos = 0;
            Boolean bMaxPlainExist = false;

            UInt16 wMaxHeight = 0;
            UInt16 wMinPlainPos = 0;
            Boolean bMinPlainExist = false;

            UInt16 wAveVal = 0;

            int[] iPlainDifArray = new int[1000];
            int[] iPlainPosArray = new int[1000];
            UInt16 wPlainDifCount = 0;

            UInt16[] wPlainData;
            T_SCAN_RESULT ptScanRes = new T_SCAN_RESULT();
            ptScanRes.bGotResult = false;
            #endregion

            // Reset so that the count reflects only this call. SelectResFromTwoAlg reads it right
            // afterwards.
            pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL = 0;

            UInt16 wMinPlainHeightDifIn100UM = 6;
            // Example: wLineHeightDif 30 allows steps strictly between 6 and 90, and the high
            // plain must average below wMinHeight + 90.
            UInt16 wMaxPlainHeightDifIn100UM = (UInt16)(wLineHeightDif * 3);
            DBP("GetWeldLineNewHLSmallDif: wMaxHeightIn100UM = {0}, wMinHeightIn100UM ={1} bUpToDown = {2}, wScanStep = {3}, wPlainMaxDifIn100UM = {4}----\r\n", wMaxPlainHeightDifIn100UM, wMinPlainHeightDifIn100UM, bUpToDown, wScanStep, wPlainMaxDifIn100UM);


            /* 用扫描思路找较小的差值，扫描板面找最低板面*/
            DBP("GetWeldLineNewHLSmallDif: wPlainLenIn100UM = {0}, wPlainMaxDifIn100UM ={1}----\r\n", wPlainLenIn100UM, wPlainMaxDifIn100UM);

            wMinHeight = 20000;

            DBP("search lowest plain within : {0} - {1}", MIN_LASER_VAL, MAX_LASER_VAL);
            if (bUpToDown)
            {
                // The up-to-down range stops 2 samples before the start of the last full window,
                // and the down-to-up range starts at index 2.
                for (i = wOriginADCount/2; i < (wOriginADCount - wPlainLenInP - 2); i++)  //search Lowest plain
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainLenInP);
                        if ((wMinHeight > wAveVal) && (wAveVal > MIN_LASER_VAL) && (wAveVal < MAX_LASER_VAL))
                        {
                            wMinHeight = wAveVal;
                            wMinPlainPos = (UInt16)i;
                            bMinPlainExist = true;
                        }
                    }
                }
            }

            else
            {
                for (i = 2; i < (wOriginADCount / 2); i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainLenInP);
                        if ((wMinHeight > wAveVal) && (wAveVal > MIN_LASER_VAL) && (wAveVal < MAX_LASER_VAL))
                        {
                            wMinHeight = wAveVal;
                            wMinPlainPos = (UInt16)i;
                            bMinPlainExist = true;
                        }
                    }
                }
            }

            if (bMinPlainExist)
            {
                DBP("The lowest plain is at {0}, wMinHeight = {1}\r\n", wMinPlainPos, wMinHeight);
            }
            else
            {
                DBP("The lowest plain NOT FOUND\r\n");
                return ptScanRes;
            }

            /* 精确最低板面，使之满足本函数的最低板面的要求*/
            if (bUpToDown)
            {
                // Same edge walk as in GetWeldLineHLSmallDif: toward the start while windows stay
                // plains no higher than the current minimum. It stops at the first rise, at a
                // non-plain window, or above index wPlainLenInP + 1.
                for (i = wMinPlainPos; i > wPlainLenInP; i--)//由上往下扫, find next plain is raising
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainLenInP);
                        if ((wMinHeight >= wAveVal) && (wAveVal > MIN_LASER_VAL) && (wAveVal < MAX_LASER_VAL))
                        {
                            wMinHeight = wAveVal;
                            wMinPlainPos = (UInt16)i;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                for (i = wMinPlainPos; i < (wOriginADCount - wPlainLenInP - 2); i++)//由下往上扫, find next plain is raising
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainLenInP);
                        if ((wMinHeight >= wAveVal) && (wAveVal > MIN_LASER_VAL) && (wAveVal < MAX_LASER_VAL))
                        {
                            wMinHeight = wAveVal;
                            wMinPlainPos = (UInt16)i;

                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            DBP("The new lowest plain is at {0}, wMinHeight = {1}\r\n", wMinPlainPos, wMinHeight);
            /* 寻找最高板面，用于差值的计算*/
            if (bUpToDown)
            {
                // The high-plain search also skips the first two samples. Its ceiling is
                // wMinHeight + 3·wLineHeightDif instead of 5·wLineHeightDif.
                for (i = 2; i < wMinPlainPos; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainLenInP);

                        if ((wMaxHeight < wAveVal) && (wAveVal < wMaxPlainHeightDifIn100UM + wMinHeight))
                        {
                            wMaxHeight = wAveVal;
                            wMaxPlainPos = (UInt16)i;
                            bMaxPlainExist = true;
                        }
                    }
                }
            }
            else
            {
                for (i = wMinPlainPos; i < (wOriginADCount - wPlainLenInP); i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    if (IsPlainExist(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet))
                    {
                        wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                        wAveVal = CalAveVal(ref wPlainData, wPlainLenInP);


                        if ((wMaxHeight < wAveVal) && (wAveVal < wMaxPlainHeightDifIn100UM + wMinHeight))
                        {
                            wMaxHeight = wAveVal;
                            wMaxPlainPos = (UInt16)i;
                            bMaxPlainExist = true;
                        }
                    }
                }
            }
            if (!bMaxPlainExist)
            {
                DBP("NOT FOUND highest plain, failed\r\n");
                return ptScanRes;
            }
            DBP("FOUND highest plain, wMaxPlainPos = {0}, wMaxHeight = {1}\r\n", wMaxPlainPos, wMaxHeight);

            /* 精确最高板面，使之满足本函数的最低板面的要求*/
            if (bUpToDown)
            {
                // Tightens the low position to the first plain below wMinHeight + 3 when walking
                // from the high plain. The collected range then spans only the transition.
                for (i = wMaxPlainPos; i <= wMinPlainPos; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (tPlainProperty.wPlainHeightIn100UM < wMinHeight + 3)
                        {
                            wMinPlainPos = (UInt16)i;
                            break;
                        }
                    }
                }
            }
            else
            {
                for (i = wMaxPlainPos; i >= wMinPlainPos; i--)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (tPlainProperty.wPlainHeightIn100UM < wMinHeight + 3)
                        {
                            wMinPlainPos = (UInt16)i;
                            break;
                        }
                    }
                }
            }
            DBP("FOUND cloest lowewst plain, pos = {0}---", wMinPlainPos);

            if (bUpToDown)
            {
                for (i = wMinPlainPos; i >= wMaxPlainPos; i--)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM + 3 >= wMaxHeight) && (tPlainProperty.wPlainHeightIn100UM <= wMaxHeight))
                        {
                            wMaxPlainPos = (UInt16)i;
                            break;
                        }
                    }
                }
            }
            else
            {
                for (i = wMinPlainPos; i <= wMaxPlainPos; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM + 3 >= wMaxHeight) && (tPlainProperty.wPlainHeightIn100UM <= wMaxHeight))
                        {
                            wMaxPlainPos = (UInt16)i;
                            break;
                        }
                    }
                }
            }

            DBP("FOUND cloest highewst plain, pos = {0}\r\n", wMaxPlainPos);


            if (bUpToDown) //向下扫描
            {
                // Each 3-sample widening is skipped when it would go below index 0 or past the
                // start of the last full window (less 3). The range edges therefore never move
                // outside the profile.
                if (wMaxPlainPos > 3)
                {
                    wMaxPlainPos -= 3; //防止太接近界线，想象一下，2.5且下2.6而陡降点正好在界线附近，那么会判不到位
                }

                if (wMinPlainPos < wOriginADCount - wPlainLenInP - 3)
                {
                    wMinPlainPos += 3;
                }
            }
            else
            {
                if (wMinPlainPos > 3)
                {
                    wMinPlainPos -= 3;
                }

                if (wMaxPlainPos < wOriginADCount - wPlainLenInP - 3)
                {
                    wMaxPlainPos += 3;
                }
            }



            // Collects every plain window between the widened bounds whose average lies strictly
            // inside the laser window. Overlapping windows mean one plateau contributes many
            // consecutive entries, and collection stops at 600.
            if (bUpToDown)
            {
                for (i = wMaxPlainPos; i <= wMinPlainPos; i++)//输出板面，
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM < MAX_LASER_VAL) && (tPlainProperty.wPlainHeightIn100UM > MIN_LASER_VAL))
                        {
                            iPlainDifArray[wPlainDifCount] = tPlainProperty.wPlainHeightIn100UM;
                            iPlainPosArray[wPlainDifCount] = i;
                            wPlainDifCount++;
                            if (wPlainDifCount >= 600)
                            {
                                DBP("Two much wPlainDifCount > 600!!!\r\n");
                                break;
                            }
                        }
                    }
                }

            }
            else
            {
                for (i = wMinPlainPos; i <= wMaxPlainPos; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wPlainMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM < MAX_LASER_VAL) && (tPlainProperty.wPlainHeightIn100UM > MIN_LASER_VAL))
                        {
                            iPlainDifArray[wPlainDifCount] = tPlainProperty.wPlainHeightIn100UM;
                            iPlainPosArray[wPlainDifCount] = i;
                            wPlainDifCount++;
                            if (wPlainDifCount >= 600)
                            {
                                DBP("Two much wPlainDifCount > 600!!!\r\n");
                                break;
                            }
                        }
                    }
                }
            }

            if (wPlainDifCount == 0)
            {
                DBP("Cannot find any plain NOT FOUND---return\r\n");
                return ptScanRes;
            }

            DBP("Totally find {0} plain dif\r\n", wPlainDifCount);

            /* 先找所有满足条件的差值，返回这些结果*/
            for (i = 1; i < wPlainDifCount; i++)
            {
                // Differences are taken between consecutive collected windows, which are one
                // sample apart unless non-plain windows were skipped between them. The position
                // limit of 80 / wScanStep samples (40 at step 2) rejects pairs separated by a long
                // non-plain stretch.
                iTempHeightDif = iPlainDifArray[i] - iPlainDifArray[i - 1];
                iTempPosDif = iPlainPosArray[i] - iPlainPosArray[i - 1];

                if (bUpToDown)//从上往下扫的情况
                {
                    // Up-to-down requires a drop, with −iTempHeightDif strictly between 6 and the
                    // maximum. The seam is recorded at the earlier, higher window: its average
                    // becomes the high height and the later window's average the low height.
                    if (-(iTempHeightDif) > wMinPlainHeightDifIn100UM && -(iTempHeightDif) < wMaxPlainHeightDifIn100UM && iTempPosDif < (80 / wScanStep))
                    {
                        DBP("DifArray[{0}] = {1}--DifArray[{2}] = {3}--iTempHeightDif = {4}--iTempPosDif = {5}\r\n", i, iPlainDifArray[i], i - 1, iPlainDifArray[i - 1], iTempHeightDif, iTempPosDif);
                        DBP("line pos = {0}, low height = {1}, low height pos {2}, high height = {3}, high height pos = {4}\r\n", iPlainPosArray[i], iPlainDifArray[i], iPlainPosArray[i], iPlainDifArray[i - 1], iPlainPosArray[i - 1]);


                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].bGotResult = true;
                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].wLinePosInP = (UInt16)iPlainPosArray[i - 1];
                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].wLinePosIn100UM = (UInt16)(iPlainPosArray[i - 1] * wScanStep);
                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].wLowPlainHeightIn100UM = (UInt16)iPlainDifArray[i];
                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].wHighPlainHeightIn100UM = (UInt16)iPlainDifArray[i - 1];
                        pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL++;
                        // The buffer has 10 slots, so collection stops once the count reaches 10
                        // and the index stays in range.
                        if (pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL >= 10)
                        {
                            break;
                        }

                    }
                }
                else
                {
                    // Down-to-up requires a rise. The seam is recorded at the later window, now
                    // the higher one, so in both directions the position is that of the higher
                    // plain's window.
                    if (iTempHeightDif > wMinPlainHeightDifIn100UM && iTempHeightDif < wMaxPlainHeightDifIn100UM && iTempPosDif < 80 / wScanStep)
                    {
                        DBP("DifArray[{0}] = {1}--DifArray[{2}] = {3}--iTempHeightDif = {4}--iTempPosDif = {5}\r\n", i, iPlainDifArray[i], i - 1, iPlainDifArray[i - 1], iTempHeightDif, iTempPosDif);
                        DBP("line pos = {0}, low height = {1}, low height pos {2}, high height = {3}, high height pos = {4}\r\n", iPlainPosArray[i - 1], iPlainDifArray[i - 1], iPlainPosArray[i - 1], iPlainDifArray[i], iPlainPosArray[i]);


                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].bGotResult = true;
                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].wLinePosInP = (UInt16)iPlainPosArray[i];
                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].wLinePosIn100UM = (UInt16)(iPlainPosArray[i] * wScanStep);
                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].wLowPlainHeightIn100UM = (UInt16)iPlainDifArray[i - 1];
                        pAlgCmdDet.t_scan_para.tTempScanResForNewHL[pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL].wHighPlainHeightIn100UM = (UInt16)(iPlainDifArray[i]);
                        pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL++;
                        if (pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL >= 10)
                        {
                            break;
                        }
                    }
                }
            }     //for (i = 1; i < wPlainDifCount; i++)

            for (i = 0; i < pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL; i++)
            {
                DBP("[{0}]: iLinePos = {1}, iLowHeigh = {2}, iHighHeight = {3}, HeightDif = {4}\r\n", i, pAlgCmdDet.t_scan_para.tTempScanResForNewHL[i].wLinePosInP, pAlgCmdDet.t_scan_para.tTempScanResForNewHL[i].wLowPlainHeightIn100UM, pAlgCmdDet.t_scan_para.tTempScanResForNewHL[i].wHighPlainHeightIn100UM, pAlgCmdDet.t_scan_para.tTempScanResForNewHL[i].wHighPlainHeightIn100UM - pAlgCmdDet.t_scan_para.tTempScanResForNewHL[i].wLowPlainHeightIn100UM);
            }

            DBP("**********\r\n");


            /* Not get the final result, let the caller to select the final result from two alg. */

            return ptScanRes;
        }

        /// <summary>
        /// Confirms a candidate seam. It averages wPlainLenInP raw samples starting 30 position
        /// units before the seam and 40 units after it, falling back to the result's own low and
        /// high heights near the ends. It returns true when the two averages differ by at least
        /// wMinHeightIn100UM and by less than 50. With the caller's 8: before 1500 and after 1520
        /// passes; after 1505 or 1560 fails.
        /// </summary>
        private bool IsBumpCausedWrongLine(ref UInt16[] pOriginAD, UInt16 wOriginADCount, UInt16 wMinHeightIn100UM, UInt16 wPlainLenInP, ref T_SCAN_RESULT ptScanRes, UInt16 wScanStep)
        {
            UInt16 wTempHeightBeforeLine, wTempHeightAfterLine;
            bool bGot = false;
            UInt16 wScanRate = wScanStep;
            UInt16[] pTemp;
            if (ptScanRes.wLinePosIn100UM > 30)
            {
                // Position units are converted back to a sample index by dividing by the step. A
                // seam at 110 with step 2 starts the before-window at (110 − 30) / 2 = 40.
                pTemp = GetArray_Uint16(pOriginAD, (UInt16)((ptScanRes.wLinePosIn100UM - 30) / wScanRate));
                wTempHeightBeforeLine = CalAveVal(ref pTemp, wPlainLenInP);
            }
            else
            {
                wTempHeightBeforeLine = ptScanRes.wLowPlainHeightIn100UM;
            }



            // The after-window is used only when it ends inside the profile, compared in position
            // units. 40 + wPlainLenInP·step past the seam must stay below wOriginADCount·step.
            if (ptScanRes.wLinePosIn100UM + 40 + wPlainLenInP * wScanRate < wOriginADCount * wScanRate) //10mm
            {
                pTemp = GetArray_Uint16(pOriginAD, (UInt16)((ptScanRes.wLinePosIn100UM + 40) / wScanRate));
                wTempHeightAfterLine = CalAveVal(ref pTemp, wPlainLenInP);
            }
            else
            {
                wTempHeightAfterLine = ptScanRes.wHighPlainHeightIn100UM;
            }


            // Taken together, the three clauses hold exactly when the two averages differ by at
            // least wMinHeightIn100UM, in either direction.
            if (((wTempHeightBeforeLine + wMinHeightIn100UM <= wTempHeightAfterLine) && (wTempHeightAfterLine + wMinHeightIn100UM > wTempHeightBeforeLine)) ||
                (wTempHeightBeforeLine + wMinHeightIn100UM <= wTempHeightAfterLine) ||
                (wTempHeightAfterLine + wMinHeightIn100UM <= wTempHeightBeforeLine))
            {
                bGot = true;

                DBP("The dif is good: wTempHeightBeforeLine = {0}, wTempHeightAfterLine = {1}\r\n", wTempHeightBeforeLine, wTempHeightAfterLine);
            }
            else
            {
                bGot = false;
                DBP("The dif is BAD: wTempHeightBeforeLine = {0}, wTempHeightAfterLine = {1}\r\n", wTempHeightBeforeLine, wTempHeightAfterLine);
            }

            // Second gate: the difference must also be under 50. A result that failed the first
            // gate stays false here.
            if (bGot && (wTempHeightBeforeLine < wTempHeightAfterLine + 50) && (wTempHeightAfterLine < wTempHeightBeforeLine + 50))
            {
                bGot = true;

                DBP("The dif is good: wTempHeightBeforeLine = {0}, wTempHeightAfterLine = {1}\r\n", wTempHeightBeforeLine, wTempHeightAfterLine);
            }
            else
            {
                bGot = false;
                DBP("The dif is BAD, too big : wTempHeightBeforeLine = {0}, wTempHeightAfterLine = {1}\r\n", wTempHeightBeforeLine, wTempHeightAfterLine);
            }

            return bGot;

        }



        /// <summary>
        /// Smooths pOriginAD in place, runs both small-difference finders on the smoothed samples,
        /// merges their results, and keeps the merged result only if IsBumpCausedWrongLine confirms
        /// it. If smoothing fails, it returns a default result with bGotResult false.
        /// GetWeldLineNewHLSmallDif must run before the merge, because it resets and fills the
        /// candidate buffer the merge reads.
        /// </summary>
        public  T_SCAN_RESULT GetWeldLineFinalHLSmallDif(ref UInt16[] pOriginAD, UInt16 wOriginADCount, UInt16 wLineHeightDif, Boolean bUpToDown, ref T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            T_SCAN_RESULT tResNewHL = new T_SCAN_RESULT();
            T_SCAN_RESULT tResOldHL = new T_SCAN_RESULT();
            tResNewHL.bGotResult = false;
            tResOldHL.bGotResult = false;

            if (SmoothData(ref pOriginAD, wOriginADCount, ref pAlgCmdDet))
            {
                tResNewHL = GetWeldLineNewHLSmallDif(ref pOriginAD, wOriginADCount, wLineHeightDif, bUpToDown, ref pAlgCmdDet, false); //New method comes
                DBP("*********\r\n");
                tResOldHL = GetWeldLineHLSmallDif(ref pOriginAD, wOriginADCount, wLineHeightDif, bUpToDown, true, pAlgCmdDet);
                tResNewHL = SelectResFromTwoAlg(ref pAlgCmdDet.t_scan_para.tTempScanResForNewHL, pAlgCmdDet.t_scan_para.wTempScanResCountForNewHL, ref tResOldHL, bUpToDown, wOriginADCount);
                DBP("*********\r\n");



                if (tResNewHL.bGotResult)
                {
                    // Confirmation uses a minimum difference of 8 and 5-sample averages at every
                    // step width.
                    tResNewHL.bGotResult = IsBumpCausedWrongLine(ref pOriginAD, wOriginADCount, 8, 5, ref tResNewHL, pAlgCmdDet.t_scan_para.w_Scan_Step);
                }
            }
            return tResNewHL;
        }



        /// <summary>
        /// Like IsPlainExist but strict: a window of wPlainLenIn100UM / step samples is a plain
        /// only when max − min &lt; wMaxDifIn100UM, and then the method fills in its truncated mean
        /// and spread. At step 2 with length 30 and limit 10, 15 samples spanning 1500..1509 give
        /// shake 9, while a spread of 10 fails. If the step exceeds the length, the window has 0
        /// samples and CalAveVal throws.
        /// </summary>
        private T_PLAIN_PROPERTY GetPlainProperty(ref UInt16[] wPlainData, UInt16 wPlainLenIn100UM, UInt16 wMaxDifIn100UM, T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            T_PLAIN_PROPERTY tPlainProperty = new T_PLAIN_PROPERTY();
            tPlainProperty.bPlainExist = false;
            UInt16 wMaxVal, wMinVal;

            UInt16 wLenInP;

            wLenInP = (UInt16)(wPlainLenIn100UM / pAlgCmdDet.t_scan_para.w_Scan_Step);

            UInt16 wIndex = FindMaxMinWORDIndex(true, ref wPlainData, wLenInP);
            wMaxVal = wPlainData[wIndex];
            wIndex = FindMaxMinWORDIndex(false, ref wPlainData, wLenInP);
            wMinVal = wPlainData[wIndex];

            if (wMaxVal < wMinVal + wMaxDifIn100UM)
            {
                tPlainProperty.wPlainHeightIn100UM = CalAveVal(ref wPlainData, wLenInP);
                tPlainProperty.wPlainShakeIn100UM = (UInt16)(wMaxVal - wMinVal);
                tPlainProperty.bPlainExist = true;
            }

            return tPlainProperty;
        }

        /// <summary>
        /// Cleans the profile in place before the small-difference finders. It first finds the
        /// lowest and highest plains over the whole profile (10-unit windows, spread under 15) and
        /// fails if either is missing. It then replaces outliers with the mean of their neighbours
        /// in two passes. It returns false when more than a quarter of the samples were replaced,
        /// although the array has already been modified by then.
        /// </summary>
        private Boolean SmoothData(ref UInt16[] pLaserData, UInt16 wDataCount, ref T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            int i;
            T_PLAIN_PROPERTY tPlainProperty;
            UInt16 wScanStep = pAlgCmdDet.t_scan_para.w_Scan_Step;
            UInt16 wPlainLenIn100UM = 10;//Actual 10mm
            UInt16 wPlainScanCount = (UInt16)(wPlainLenIn100UM / wScanStep);
            UInt16 wMaxShaveIn100UmM = 15;

            UInt16 wLowestPlainHeight = 0;
            UInt16 wLowestPlainPos = 0;
            UInt16 wHighestPlainHeight = 0;
            UInt16 wHighestPlainPos = 0;
            UInt16 wDataRemovedCount = 0;
            UInt16[] wPlainData;

            /*找最低板面*/
            wLowestPlainHeight = 10000;
            // 10000 is the not-found sentinel, so a plain averaging 10000 or more never becomes
            // the lowest, and only such plains means failure.
            for (i = 0; i < wDataCount - wPlainScanCount; i++)
            {
                wPlainData = GetArray_Uint16(pLaserData, (UInt16)i);
                tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxShaveIn100UmM, pAlgCmdDet);
                if (tPlainProperty.bPlainExist)
                {
                    if (wLowestPlainHeight > tPlainProperty.wPlainHeightIn100UM)
                    {
                        wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                        wLowestPlainPos = (UInt16)i;
                    }
                }
            }

            if (wLowestPlainHeight != 10000)
            {
                DBP("SmoothData: find the wLowestPlainPos = {0}, wLowestPlainHeight = {1}, wPlainLenIn100UM = {2}, wMaxShaveIn100UmM = {3}\r\n", wLowestPlainPos, wLowestPlainHeight, wPlainLenIn100UM, wMaxShaveIn100UmM);
            }
            else
            {
                DBP("SmoothData: !!!Cannot find the wLowestPlainPos wPlainLenIn100UM = {0}, wMaxShaveIn100UmM = {1}\r\n", wPlainLenIn100UM, wMaxShaveIn100UmM);
                return false;
            }

            wHighestPlainHeight = 0;
            // Sentinel 0 for the highest plain: any existing plain with a nonzero average replaces
            // it.
            for (i = 0; i < wDataCount - wPlainScanCount; i++)
            {
                wPlainData = GetArray_Uint16(pLaserData, (UInt16)i);
                tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxShaveIn100UmM, pAlgCmdDet);
                if (tPlainProperty.bPlainExist)
                {
                    if (wHighestPlainHeight < tPlainProperty.wPlainHeightIn100UM)
                    {
                        wHighestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                        wHighestPlainPos = (UInt16)i;
                    }
                }
            }

            if (wHighestPlainHeight != 0)
            {
                DBP("find the wHighestPlainPos = {0}, wHighestPlainHeight = {1}, wPlainLenIn100UM = {2}, wMaxShaveIn100UmM = {3}\r\n", wHighestPlainPos, wHighestPlainHeight, wPlainLenIn100UM, wMaxShaveIn100UmM);
            }
            else
            {
                DBP("!!!Cannot find the wHighestPlainPos wPlainLenIn100UM = {0}, wMaxShaveIn100UmM = {1}\r\n", wPlainLenIn100UM, wMaxShaveIn100UmM);
                return false;
            }

            // Pass 1 replaces samples more than 20 below the lowest plain or more than 20 above
            // the highest with the neighbours' mean. The first and last samples are never touched.
            // With lowest 1500 and highest 1600, the sequence 1550, 1450, 1560 has its middle
            // sample replaced by 1555.
            for (i = 1; i < wDataCount - 1; i++)
            {
                if ((pLaserData[i] + 20 < wLowestPlainHeight) || (pLaserData[i] > wHighestPlainHeight + 20))
                {
                    DBP("!!!Filter 1--20 bigger than wLowestPlainHeight or wHighestPlainHeight: Point[{0}] = {1}, modified to ", i, pLaserData[i]);
                    pLaserData[i] = (UInt16)((pLaserData[i - 1] + pLaserData[i + 1]) / 2);
                    DBP(" = {0} \r\n", pLaserData[i]);
                    wDataRemovedCount++;
                }
            }

            // Pass 2 flattens single-sample spikes or dips at least 5 away from both neighbours,
            // so 1500, 1510, 1502 becomes 1500, 1501, 1502. Work is in place, so a corrected
            // sample feeds the test of the next one. A two-sample spike stays, because each of its
            // samples has a neighbour within 5.
            for (i = 1; i < wDataCount - 1; i++)
            {
                if ((pLaserData[i] + 5 <= pLaserData[i - 1] && pLaserData[i] + 5 <= pLaserData[i + 1]) ||
                    (pLaserData[i] >= pLaserData[i - 1] + 5 && pLaserData[i] >= pLaserData[i + 1] + 5))
                {
                    DBP("!!!Filter2--5 bigger than near two points: Point[{0}] = {1}, modified to ", i, pLaserData[i]);
                    pLaserData[i] = (UInt16)((pLaserData[i - 1] + pLaserData[i + 1]) / 2);
                    DBP(" = {0} \r\n", pLaserData[i]);
                    wDataRemovedCount++;
                }
            }

            // Both passes add to the same count. For example, 400 samples allow at most 100
            // replacements.
            if (wDataRemovedCount > (wDataCount / 4))
            {
                DBP("!!!Filter 2: Too many data removed: removed count = {0}, total = {1}\r\n", wDataRemovedCount, wDataCount);
                return false;
            }

            return true;
        }



        /// <summary>
        /// Finder for a large step between a high and a low plain (30-unit windows, spread under
        /// 10). It finds the lowest in-window plain, then the tallest plain between
        /// wLineHeightDif/2 and 2·wLineHeightDif above it on the far side. It pulls both positions
        /// toward the step with a 5-sample margin, measures the real difference, and walks the raw
        /// samples from the high plain until one deviates by more than half that difference.
        /// wLinePosInP stays 0.
        /// </summary>
        public T_SCAN_RESULT GetWeldLineHLBigDif(ref UInt16[] pOriginAD, UInt16 wOriginADCount, UInt16 wLineHeightDif, Boolean bUptoDown, ref T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            int i;
            UInt16 wPlainLenIn100UM = 30;    //Actual 30mm
            UInt16 wPlainScanCount = (UInt16)(wPlainLenIn100UM / pAlgCmdDet.t_scan_para.w_Scan_Step);
            UInt16 wMaxDifIn100UM = 10;//Actual 10mm
            // 10000 serves as the not-found position for both plains. Starting the lowest height
            // at MAX_LASER_VAL means only plains strictly below it can become the lowest.
            UInt16 wLowestPlainPos = 10000;
            T_PLAIN_PROPERTY tPlainProperty = new T_PLAIN_PROPERTY();
            UInt16 wLowestPlainHeight = (UInt16)MAX_LASER_VAL;
            UInt16 wHighestPlainPos = 10000;
            UInt16 wHighestPlainHeight = 10000;

            T_SCAN_RESULT ptScanRes = new T_SCAN_RESULT();
            ptScanRes.bGotResult = false;

            UInt16[] wPlainData;

            UInt16 wLineHeightDifMinIn100UM = (UInt16)(wLineHeightDif / 2);
            UInt16 wLineHeightDifMaxIn100UM = (UInt16)(wLineHeightDif * 2);//Actual 20 mm
            DBP("wMaxHeightIn100UM = {0}, wMinHeightIn100UM ={1} ----", wLineHeightDifMaxIn100UM, wLineHeightDifMinIn100UM);


            /* 1. find lowest plain*/
            if (bUptoDown)
            {
                // Up-to-down searches from one third of the profile to the last full window, and
                // down-to-up searches the first two thirds, so the two ranges overlap in the
                // middle third.
                for (i = wOriginADCount/3; i < (wOriginADCount - wPlainScanCount); i++)  //search Lowest plain
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wLowestPlainHeight > tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM > MIN_LASER_VAL) && (tPlainProperty.wPlainHeightIn100UM < MAX_LASER_VAL))
                        {
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            wLowestPlainPos = (UInt16)i;
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < (wOriginADCount * 2 / 3); i++)  //search Lowest plain
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wLowestPlainHeight > tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM > MIN_LASER_VAL) && (tPlainProperty.wPlainHeightIn100UM < MAX_LASER_VAL))
                        {
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            wLowestPlainPos = (UInt16)i;
                        }
                    }
                }
            }

            if (wLowestPlainPos == 10000)
            {
                DBP("Cannot find lowest plain!!");
                return ptScanRes;
            }
            else
            {
                DBP("find lowest plain-- wLowestPlainPos = {0} wLowestPlainHeight = {1}\r\n!!", wLowestPlainPos, wLowestPlainHeight);
            }

            /*1.1 Find highest plain*/
            wHighestPlainHeight = 0;
            DBP("search highest plain between:  {0} - {1} \r\n", wLineHeightDifMinIn100UM + wLowestPlainHeight, wLineHeightDifMaxIn100UM + wLowestPlainHeight);
            // Example: a lowest plain at 1500 with wLineHeightDif 100 requires a high plain
            // averaging strictly between 1550 and 1700, and the tallest such plain wins.
            if (bUptoDown)
            {
                for (i = 0; i < wLowestPlainPos; i++)//search highest plain
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wHighestPlainHeight < tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM > wLineHeightDifMinIn100UM + wLowestPlainHeight) && (tPlainProperty.wPlainHeightIn100UM < wLineHeightDifMaxIn100UM + wLowestPlainHeight))
                        {
                            wHighestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            wHighestPlainPos = (UInt16)i;
                        }
                    }
                }
            }
            else
            {
                // Down-to-up looks for the high plain from the low plain up to the last full
                // window.
                for (i = wLowestPlainPos; i < (wOriginADCount - wPlainScanCount); i++)//search highest plain
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wHighestPlainHeight < tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM > wLineHeightDifMinIn100UM + wLowestPlainHeight) && (tPlainProperty.wPlainHeightIn100UM < wLineHeightDifMaxIn100UM + wLowestPlainHeight))
                        {
                            wHighestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            wHighestPlainPos = (UInt16)i;
                        }
                    }
                }
            }

            if (wHighestPlainPos == 10000)
            {
                DBP("Cannot find highest plain!!");
                return ptScanRes;
            }
            else
            {
                DBP("find highest plain--wHighestPlainPos = {0}\r\n!!", wHighestPlainPos);
            }

            /* Get the result */
            //在从上往下扫模式下，修正wLowestPlainPos,
            //在从下往上扫模式下，修正wHighestPlainPos
            if (bUptoDown)
            {
                // Walks from the high plain toward the low one and stops at the first plain within
                // 0..10 above the lowest height. It places the low position 5 samples further
                // toward the low side when that index still lies in the profile, and the low
                // height becomes that window's average.
                for (i = wHighestPlainPos; i < wLowestPlainPos; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM >= wLowestPlainHeight) && (tPlainProperty.wPlainHeightIn100UM <= wLowestPlainHeight + 10))
                        {
                            if (i + 5 < wOriginADCount)
                            {
                                wLowestPlainPos = (UInt16)(i + 5); //5df加5个点
                            }
                            else
                            {
                                wLowestPlainPos = (UInt16)i;
                            }
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Mirror walk for down-to-up. It moves the low position 5 samples further toward
                // index 0 when i is above 5.
                for (i = wHighestPlainPos; i > wLowestPlainPos; i--)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM >= wLowestPlainHeight) && (tPlainProperty.wPlainHeightIn100UM <= wLowestPlainHeight + 10))
                        {
                            if (i>5)
                            {
                                wLowestPlainPos = (UInt16)(i-5);//5df加5个点  
                            }
                            else
                            {
                                wLowestPlainPos = (UInt16)i;
                            }
                            
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wLowestPlainPos = {0}, wMinHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }

            if (bUptoDown)
            {
                // Walks back from the refined low position toward the high plain and takes the
                // first plain at most 6 below the highest height. It shifts 5 samples further
                // toward the high side when i is above 5, and the high height becomes that
                // window's average.
                for (i = wLowestPlainPos; i > wHighestPlainPos; i--)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wHighestPlainHeight >= tPlainProperty.wPlainHeightIn100UM) && (wHighestPlainHeight <= tPlainProperty.wPlainHeightIn100UM + 6))
                        {
                            if (i>5)
                            {
                                wHighestPlainPos = (UInt16)(i - 5);
                            }
                            else
                            {
                                wHighestPlainPos = (UInt16)i;
                            }
                            wHighestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wHighestPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Mirror walk for down-to-up. It shifts the high position 5 samples forward when
                // that stays inside the profile.
                for (i = wLowestPlainPos; i < wHighestPlainPos; i++)
                {
                    wPlainData = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref wPlainData, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wHighestPlainHeight >= tPlainProperty.wPlainHeightIn100UM) && (wHighestPlainHeight <= tPlainProperty.wPlainHeightIn100UM + 6))
                        {
                            if (i + 5 < wOriginADCount)
                            {
                                wHighestPlainPos = (UInt16)(i + 5);
                            }
                            else
                            {
                                wHighestPlainPos = (UInt16)i;
                            }
                            wHighestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wHighestPlainHeight);
                            break;
                        }
                    }
                }
            }
            // The difference is measured from the refined plains. For example, 1650 − 1510 = 140,
            // so the walk below triggers on a sample more than 70 away from 1650.
            wLineHeightDif = (UInt16)(wHighestPlainHeight - wLowestPlainHeight);
            DBP("Get actual height diff = {0}\r\n", wLineHeightDif);


            if (bUptoDown)//从上往下扫模式下，认为wHighestPlainHeight也不准确，修正之
            {
                // From the high plain onward, the first raw sample outside the highest height ±
                // difference/2 marks the seam. The reported low height is the raw sample 100 /
                // step samples further on (50 at step 2) when that index exists, and otherwise the
                // refined plain height.
                for (i = wHighestPlainPos; i < wOriginADCount; i++)
                {
                    if ((pOriginAD[i] + wLineHeightDif / 2 < wHighestPlainHeight) || (pOriginAD[i] > wHighestPlainHeight + wLineHeightDif / 2))
                    {
                        DBP("Found simple line, linepos = {0}, height = {1} ", i, wLowestPlainHeight);
                        ptScanRes.bGotResult = true;
                        ptScanRes.wLinePosIn100UM = (UInt16)(i * pAlgCmdDet.t_scan_para.w_Scan_Step);
                        ptScanRes.wHighPlainHeightIn100UM = wHighestPlainHeight;
                        ptScanRes.wLowPlainHeightIn100UM = wLowestPlainHeight;
                        if(i<(wOriginADCount-100/ pAlgCmdDet.t_scan_para.w_Scan_Step))
                        {
                            int index = i + 100 / pAlgCmdDet.t_scan_para.w_Scan_Step;
                            ptScanRes.wLowPlainHeightIn100UM = pOriginAD[index];
                            DBP("Modi height to ={0}, pos={1}\r\n", ptScanRes.wLowPlainHeightIn100UM, index);
                            
                        }
                        break;
                    }
                }
            }
            else
            {
                // Mirror walk toward the start. Index 0 is never tested, and the low height comes
                // from 100 / step samples before the seam when i is greater than that offset.
                for (i = wHighestPlainPos; i > 0; i--)
                {
                    if ((pOriginAD[i] + wLineHeightDif / 2 < wHighestPlainHeight) || (pOriginAD[i] > wHighestPlainHeight + wLineHeightDif / 2))
                    {
                        DBP("Found simple line, linepos = {0}, height = {1} ", i, wLowestPlainHeight);
                        ptScanRes.bGotResult = true;
                        ptScanRes.wLinePosIn100UM = (UInt16)(i * pAlgCmdDet.t_scan_para.w_Scan_Step);
                        ptScanRes.wHighPlainHeightIn100UM = wHighestPlainHeight;
                        ptScanRes.wLowPlainHeightIn100UM = wLowestPlainHeight;
                        if (i > (100 / pAlgCmdDet.t_scan_para.w_Scan_Step))
                        {
                            var newidx = i - 100 / pAlgCmdDet.t_scan_para.w_Scan_Step;
                            ptScanRes.wLowPlainHeightIn100UM = pOriginAD[newidx];
                            DBP("Modi height to ={0}, newPos={1}\r\n", ptScanRes.wLowPlainHeightIn100UM, newidx);
                        }
                        DBP("tScanRes.wLinePosIn100UM ={0} \r\n", ptScanRes.wLinePosIn100UM);
                        break;
                    }
                }
            }

            return ptScanRes;
        }

        /// <summary>
        /// Finder that reports the low plain only. After AlgCommon.LinearSmooth5, it finds the
        /// lowest plain (30-unit windows, spread under 10) and moves to the first plain within ±20
        /// of that height. It takes the first raw sample beyond half wLineHeightDif from that
        /// height as a reference, then the first plain past the reference within 50 of the low
        /// height. The seam is that window's start times the step, and the high height and
        /// wLinePosInP stay 0.
        /// </summary>
        public T_SCAN_RESULT GetWeldLineNLBigDif(ref UInt16[] pOriginAD, UInt16 wOriginADCount, UInt16 wLineHeightDif, Boolean bUpToDown, ref T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            int i;
            T_SCAN_RESULT ptScanRes = new T_SCAN_RESULT();
            UInt16 wScanStep = pAlgCmdDet.t_scan_para.w_Scan_Step;
            UInt16 wPlainLenIn100UM = 30;    //Actual 30mm
            UInt16 wPlainScanCount = (UInt16)(wPlainLenIn100UM / wScanStep);
            UInt16 wMaxDifIn100UM = 10;//Actual 10mm
            T_PLAIN_PROPERTY tPlainProperty = new T_PLAIN_PROPERTY();
            // 1000 is the not-found position, and the starting height of 3000 set below means only
            // plains under 3000 count. A lowest plain found at index 1000 is therefore treated as
            // not found.
            UInt16 wLowestPlainPos = 1000;
            UInt16 wLowestPlainHeight = 1000;
            UInt16 wRefWeldLinePos = 0;
            UInt16 wLineHeightDifIn100UM = (UInt16)(wLineHeightDif / 2);

            ptScanRes.bGotResult = false;

            // The profile and its count are passed by ref to AlgCommon.LinearSmooth5 before any
            // search, so the rest of the method works on whatever that call leaves in them.
            AlgCommon.LinearSmooth5(ref pOriginAD, ref wOriginADCount);

            DBP("wHalfHeightDif = {0}  wScanStep = {1}  bUpToDown = {2}\r\n", wLineHeightDifIn100UM, wScanStep, bUpToDown);

            /* 1. find lowest plain */
            wLowestPlainHeight = 3000;
            // Up-to-down looks in the second half of the profile, and down-to-up in the first
            // half.
            if (bUpToDown)
            {
                for (i = wOriginADCount/2; i < (wOriginADCount - wPlainScanCount); i++)  //search Lowest plain
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (wLowestPlainHeight > tPlainProperty.wPlainHeightIn100UM)
                        {
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            ptScanRes.wLowPlainHeightIn100UM = wLowestPlainHeight;
                            wLowestPlainPos = (UInt16)i;
                        }
                    }
                }
            }
            else
            {
                wLowestPlainHeight = 3000;
                for (i = 0; i < wOriginADCount / 2; i++)  //search Lowest plain
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (wLowestPlainHeight > tPlainProperty.wPlainHeightIn100UM)
                        {
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            ptScanRes.wLowPlainHeightIn100UM = wLowestPlainHeight;
                            wLowestPlainPos = (UInt16)i;
                        }
                    }
                }
            }

            if (wLowestPlainPos == 1000)
            {
                DBP("Cannot find lowest plain!!");
                return ptScanRes;
            }
            else
            {
                DBP("find lowest plain--wLowestPlainPos = {0}  wLowestPlainHeight = {1}\r\n!!", wLowestPlainPos, wLowestPlainHeight);
            }


            /* finetune the wLowestPlainPos pos and height */
            UInt16 wDifIn100UM = 20;//5df
            if (bUpToDown)
            {
                // Up-to-down rescans from index 0 and takes the first plain within ±20 of the
                // lowest height, so the earliest matching plain wins even if it lies far from the
                // first find. The subtraction runs in int, so a low height under 20 does not wrap.
                for (i = 0; i <= wLowestPlainPos; i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wLowestPlainHeight - wDifIn100UM <= tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM <= wLowestPlainHeight + wDifIn100UM))
                        {
                            wLowestPlainPos = (UInt16)i;
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Down-to-up rescans backward from the start of the last full window toward the
                // lowest position and takes the first match it meets.
                for (i = wOriginADCount - wPlainScanCount; i >= wLowestPlainPos; i--)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wLowestPlainHeight - wDifIn100UM <= tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM <= wLowestPlainHeight + wDifIn100UM))
                        {
                            wLowestPlainPos = (UInt16)i;
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }


            /* search reference point */
            if (bUpToDown)
            {
                // From the low plain toward the start, the first raw sample outside the low height
                // ± wLineHeightDif/2 becomes the reference. With low 1500 and a difference of 100,
                // it stops at a sample above 1550 or below 1450; index 0 is not tested.
                for (i = wLowestPlainPos; i > 0; i--)
                {
                    if ((pOriginAD[i] > wLowestPlainHeight + wLineHeightDifIn100UM) || (pOriginAD[i] < wLowestPlainHeight - wLineHeightDifIn100UM))
                    {
                        wRefWeldLinePos = (UInt16)i;
                        DBP("wWeldLinePos = {0}, Find ref wWeldLinePos = {1}\r\n", wRefWeldLinePos, wRefWeldLinePos);
                        break;
                    }
                }
            }
            else
            {
                for (i = wLowestPlainPos; i < wOriginADCount; i++)
                {
                    if ((pOriginAD[i] > wLowestPlainHeight + wLineHeightDifIn100UM) || (pOriginAD[i] < wLowestPlainHeight - wLineHeightDifIn100UM))
                    {
                        wRefWeldLinePos = (UInt16)i;
                        DBP("wWeldLinePos = {0}, Find ref wWeldLinePos = {1}\r\n", wRefWeldLinePos, wRefWeldLinePos);
                        break;
                    }
                }
            }
            // 0 doubles as the not-found value, so a reference that lands on index 0 is reported
            // as failure.
            if (wRefWeldLinePos == 0)
            {
                DBP("Cannnot find weld line!!!\r\n");
                return ptScanRes;
            }

            /* search more accurate lowest plain */
            if (bUpToDown)
            {
                // Up-to-down then walks forward from the reference to the first plain within 50 of
                // the low height and at most MAX_LASER_VAL. If none matches, the earlier position
                // stands and the result is still marked found.
                for (i = wRefWeldLinePos; i < (wOriginADCount - wPlainScanCount); i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM <= MAX_LASER_VAL) && (tPlainProperty.wPlainHeightIn100UM < wLowestPlainHeight + 50) && (tPlainProperty.wPlainHeightIn100UM + 50 >= wLowestPlainHeight))
                        {
                            wLowestPlainPos = (UInt16)i;
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get final wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Down-to-up walks backward from the reference with the same test, and index 0 is
                // not tested.
                for (i = wRefWeldLinePos; i > 0; i--)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM <= MAX_LASER_VAL) && (tPlainProperty.wPlainHeightIn100UM < wLowestPlainHeight + 50) && (tPlainProperty.wPlainHeightIn100UM + 50 >= wLowestPlainHeight))
                        {
                            wLowestPlainPos = (UInt16)i;
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get final wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }

            ptScanRes.bGotResult = true;
            ptScanRes.wLinePosIn100UM = (UInt16)(wLowestPlainPos * wScanStep);
            ptScanRes.wLowPlainHeightIn100UM = wLowestPlainHeight;

            DBP("Got scan result: wLinePosIn100UM = {0}  wLowPlainHeightIn100UM = {1}\r\n", ptScanRes.wLinePosIn100UM, ptScanRes.wLowPlainHeightIn100UM);

            return ptScanRes;
        }

        /// <summary>
        /// Same steps and thresholds as GetWeldLineNLBigDif, except for longer and stricter plain
        /// windows: 40 units with spread under 8, which is 20 samples at step 2.
        /// </summary>
        public T_SCAN_RESULT GetWeldLineNLBigSmallSlope(ref UInt16[] pOriginAD, UInt16 wOriginADCount, UInt16 wLineHeightDif, Boolean bUpToDown, ref T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            int i;
            T_SCAN_RESULT ptScanRes = new T_SCAN_RESULT();
            UInt16 wScanStep = pAlgCmdDet.t_scan_para.w_Scan_Step;
            UInt16 wPlainLenIn100UM = 40;
            UInt16 wPlainScanCount = (UInt16)(wPlainLenIn100UM / wScanStep);
            UInt16 wMaxDifIn100UM = 8;
            T_PLAIN_PROPERTY tPlainProperty = new T_PLAIN_PROPERTY();
            UInt16 wLowestPlainPos = 1000;
            UInt16 wLowestPlainHeight = 1000;
            UInt16 wRefWeldLinePos = 0;
            UInt16 wLineHeightDifIn100UM = (UInt16)(wLineHeightDif / 2);

            ptScanRes.bGotResult = false;

            AlgCommon.LinearSmooth5(ref pOriginAD, ref wOriginADCount);

            DBP("wHalfHeightDif = {0}  wScanStep = {1}  bUpToDown = {2}\r\n", wLineHeightDifIn100UM, wScanStep, bUpToDown);

            /* 1. find lowest plain */
            wLowestPlainHeight = 3000;
            if (bUpToDown)
            {
                for (i = wOriginADCount/2; i < (wOriginADCount - wPlainScanCount); i++)  //search Lowest plain
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (wLowestPlainHeight > tPlainProperty.wPlainHeightIn100UM)
                        {
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            ptScanRes.wLowPlainHeightIn100UM = wLowestPlainHeight;
                            wLowestPlainPos = (UInt16)i;
                        }
                    }
                }
            }
            else
            {
                wLowestPlainHeight = 3000;
                for (i = 0; i < wOriginADCount / 2; i++)  //search Lowest plain
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (wLowestPlainHeight > tPlainProperty.wPlainHeightIn100UM)
                        {
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            ptScanRes.wLowPlainHeightIn100UM = wLowestPlainHeight;
                            wLowestPlainPos = (UInt16)i;
                        }
                    }
                }
            }

            if (wLowestPlainPos == 1000)
            {
                DBP("Cannot find lowest plain!!");
                return ptScanRes;
            }
            else
            {
                DBP("find lowest plain--wLowestPlainPos = {0}  wLowestPlainHeight = {1}\r\n!!", wLowestPlainPos, wLowestPlainHeight);
            }


            /* finetune the wLowestPlainPos pos and height */
            UInt16 wDifIn100UM = 20;//5df
            if (bUpToDown)
            {
                for (i = 0; i <= wLowestPlainPos; i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wLowestPlainHeight - wDifIn100UM <= tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM <= wLowestPlainHeight + wDifIn100UM))
                        {
                            wLowestPlainPos = (UInt16)i;
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                // As in GetWeldLineNLBigDif, the down-to-up rescan starts at wOriginADCount −
                // wPlainScanCount, so its first window reaches exactly to the last sample.
                for (i = wOriginADCount - wPlainScanCount; i >= wLowestPlainPos; i--)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wLowestPlainHeight - wDifIn100UM <= tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM <= wLowestPlainHeight + wDifIn100UM))
                        {
                            wLowestPlainPos = (UInt16)i;
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }


            /* search reference point */
            if (bUpToDown)
            {
                for (i = wLowestPlainPos; i > 0; i--)
                {
                    if ((pOriginAD[i] > wLowestPlainHeight + wLineHeightDifIn100UM) || (pOriginAD[i] < wLowestPlainHeight - wLineHeightDifIn100UM))
                    {
                        wRefWeldLinePos = (UInt16)i;
                        DBP("wWeldLinePos = {0}, Find ref wWeldLinePos = {1}\r\n", wRefWeldLinePos, wRefWeldLinePos);
                        break;
                    }
                }
            }
            else
            {
                for (i = wLowestPlainPos; i < wOriginADCount; i++)
                {
                    if ((pOriginAD[i] > wLowestPlainHeight + wLineHeightDifIn100UM) || (pOriginAD[i] < wLowestPlainHeight - wLineHeightDifIn100UM))
                    {
                        wRefWeldLinePos = (UInt16)i;
                        DBP("wWeldLinePos = {0}, Find ref wWeldLinePos = {1}\r\n", wRefWeldLinePos, wRefWeldLinePos);
                        break;
                    }
                }
            }
            if (wRefWeldLinePos == 0)
            {
                DBP("Cannnot find weld line!!!\r\n");
                return ptScanRes;
            }

            /* search more accurate lowest plain */
            if (bUpToDown)
            {
                for (i = wRefWeldLinePos; i < (wOriginADCount - wPlainScanCount); i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM <= MAX_LASER_VAL) && (tPlainProperty.wPlainHeightIn100UM < wLowestPlainHeight + 50) && (tPlainProperty.wPlainHeightIn100UM + 50 >= wLowestPlainHeight))
                        {
                            wLowestPlainPos = (UInt16)i;
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get final wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                for (i = wRefWeldLinePos; i > 0; i--)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((tPlainProperty.wPlainHeightIn100UM <= MAX_LASER_VAL) && (tPlainProperty.wPlainHeightIn100UM < wLowestPlainHeight + 50) && (tPlainProperty.wPlainHeightIn100UM + 50 >= wLowestPlainHeight))
                        {
                            wLowestPlainPos = (UInt16)i;
                            wLowestPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get final wLowestPlainPos = {0}, wLowestPlainHeight = {1}\r\n", wLowestPlainPos, wLowestPlainHeight);
                            break;
                        }
                    }
                }
            }

            // The result is marked found whenever a reference point exists, whether or not the
            // final plain walk matched.
            ptScanRes.bGotResult = true;
            ptScanRes.wLinePosIn100UM = (UInt16)(wLowestPlainPos * wScanStep);
            ptScanRes.wLowPlainHeightIn100UM = wLowestPlainHeight;

            DBP("Got scan result: wLinePosIn100UM = {0}  wLowPlainHeightIn100UM = {1}\r\n", ptScanRes.wLinePosIn100UM, ptScanRes.wLowPlainHeightIn100UM);

            return ptScanRes;
        }

        /// <summary>
        /// Finder that reports the high plain's edge. It finds the highest plain under
        /// MAX_LASER_VAL (30-unit windows, spread under 10), then rescans from the opposite end of
        /// the profile for the first plain within 50 below it. The first raw sample beyond half
        /// wLineHeightDif from that height becomes a reference. The seam is the plain edge found by
        /// stepping back one window from the reference, and wLowPlainHeightIn100UM stays 0.
        /// </summary>
        public T_SCAN_RESULT GetWeldLineHNBigDif(ref UInt16[] pOriginAD, UInt16 wOriginADCount, UInt16 wLineHeightDif, Boolean bUpToDown, ref T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            int i;
            UInt16 wWeldStepWidth = pAlgCmdDet.t_scan_para.w_Scan_Step;
            UInt16 wPlainLenIn100UM = 30;
            UInt16 wPlainScanCount = (UInt16)(wPlainLenIn100UM / wWeldStepWidth);
            UInt16 wMaxDifIn100UM = 10;//Actual 10mm
            T_PLAIN_PROPERTY tPlainProperty = new T_PLAIN_PROPERTY();
            // 1000 marks not found. wMaxPlainHeight is reset to 0 below, so any plain under
            // MAX_LASER_VAL can become the highest.
            UInt16 wHighestPlainPos = 1000;
            UInt16 wMaxPlainHeight = 1000;
            UInt16 wRefWeldLinePos = 0;
            UInt16 wLineHeightDifIn100UM = (UInt16)(wLineHeightDif / 2);


            T_SCAN_RESULT ptScanRes = new T_SCAN_RESULT();
            ptScanRes.bGotResult = false;


            DBP("wHalfHeightDif = {0}\r\n", wLineHeightDifIn100UM);

            wMaxPlainHeight = 0;
            // Up-to-down looks for the high plain in the first half of the profile, and down-to-up
            // in the second half.
            if (bUpToDown)
            {
                for (i = 0; i < wOriginADCount / 2; i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wMaxPlainHeight < tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM < MAX_LASER_VAL))
                        {
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            wHighestPlainPos = (UInt16)i;
                        }
                    }
                }
            }
            else
            {
                for (i = wOriginADCount / 2; i < (wOriginADCount - wPlainScanCount); i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wMaxPlainHeight < tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM < MAX_LASER_VAL))
                        {
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            wHighestPlainPos = (UInt16)i;
                        }
                    }
                }
            }

            if (wHighestPlainPos == 1000)
            {
                DBP("Cannot find Highest plain!!");
                return ptScanRes;
            }
            else
            {
                DBP("find Highest plain--wHighestPlainPos = {0}  wHighestPlainHeight = {1}\r\n!!", wHighestPlainPos, wMaxPlainHeight);
            }

            /* finetune the wHighestPlainPos pos and height */
            UInt16 wDifIn100UM = 50;
            if (bUpToDown)
            {
                // Scanning from the opposite end stops at the first plain whose height lies 0..50
                // below the highest, which is the qualifying plain nearest that end. The height
                // becomes that plain's average.
                for (i = wOriginADCount - wPlainScanCount; i > wHighestPlainPos; i--)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wMaxPlainHeight >= tPlainProperty.wPlainHeightIn100UM) && (wMaxPlainHeight <= tPlainProperty.wPlainHeightIn100UM + wDifIn100UM))
                        {
                            wHighestPlainPos = (UInt16)i;
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wMaxPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < wHighestPlainPos; i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wMaxPlainHeight >= tPlainProperty.wPlainHeightIn100UM) && (wMaxPlainHeight <= tPlainProperty.wPlainHeightIn100UM + wDifIn100UM))
                        {
                            wHighestPlainPos = (UInt16)i;
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wMaxPlainHeight);
                            break;
                        }
                    }
                }
            }

            /* search reference point */
            if (bUpToDown)
            {
                // From the refined high position onward, the first raw sample outside its height ±
                // wLineHeightDif/2 is the reference point. 0 again means not found.
                for (i = wHighestPlainPos; i < wOriginADCount; i++)
                {
                    if ((pOriginAD[i] > wMaxPlainHeight + wLineHeightDifIn100UM) || (pOriginAD[i] < wMaxPlainHeight - wLineHeightDifIn100UM))
                    {
                        wRefWeldLinePos = (UInt16)i;
                        DBP("wHighestPlainPos = {0}, Find ref wWeldLinePos = {1}\r\n", wHighestPlainPos, wRefWeldLinePos);
                        break;
                    }
                }
            }
            else
            {
                for (i = wHighestPlainPos; i > 0; i--)
                {
                    if ((pOriginAD[i] > wMaxPlainHeight + wLineHeightDifIn100UM) || (pOriginAD[i] < wMaxPlainHeight - wLineHeightDifIn100UM))
                    {
                        wRefWeldLinePos = (UInt16)i;
                        DBP("wHighestPlainPos = {0}, Find ref wWeldLinePos = {1}\r\n", wHighestPlainPos, wRefWeldLinePos);
                        break;
                    }
                }
            }
            if (wRefWeldLinePos == 0)
            {
                DBP("Cannnot find weld line!!!\r\n");
                return ptScanRes;
            }


            /* seach more accurte highest plain */
            if (bUpToDown)
            {
                // Up-to-down steps one window length back from the reference and walks toward the
                // start to the first plain not above MAX_LASER_VAL, reporting that window's end (i
                // + wPlainScanCount). A reference of 120 with 15-sample windows starts at 105, and
                // a plain there reports 120. When the reference lies within one window of the
                // start, the loop does not run and the refined position stands.
                for (i = wRefWeldLinePos - wPlainScanCount; i > 0; i--)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (tPlainProperty.wPlainHeightIn100UM <= MAX_LASER_VAL)
                        {
                            wHighestPlainPos = (UInt16)(i + wPlainScanCount);
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get final wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wMaxPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Down-to-up starts two samples past the reference and reports the window start
                // minus one window length. A plain at 122 with 15-sample windows gives 107.
                for (i = wRefWeldLinePos + 2; i <= (wOriginADCount - wPlainScanCount); i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (tPlainProperty.wPlainHeightIn100UM <= MAX_LASER_VAL)
                        {
                            wHighestPlainPos = (UInt16)(i - wPlainScanCount);
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get final wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wMaxPlainHeight);
                            break;
                        }
                    }
                }
            }

            // The result is marked found whenever a reference exists, even if the final walk
            // matched nothing. wLinePosInP carries the sample index.
            ptScanRes.bGotResult = true;
            ptScanRes.wLinePosIn100UM = (UInt16)(wHighestPlainPos * wWeldStepWidth);
            ptScanRes.wLinePosInP = wHighestPlainPos;
            ptScanRes.wHighPlainHeightIn100UM = wMaxPlainHeight;

            DBP("Got scan result: wLinePosIn100UM = {0}  wHighPlainHeightIn100UM = {1}\r\n", ptScanRes.wLinePosIn100UM, ptScanRes.wHighPlainHeightIn100UM);

            return ptScanRes;
        }

        /// <summary>
        /// Same steps as GetWeldLineHNBigDif, with 40-unit windows and a spread under 8 (20 samples
        /// at step 2), so every window and the final back-step span 40 units.
        /// </summary>
        public T_SCAN_RESULT GetWeldLineHNBigSSDif(ref UInt16[] pOriginAD, UInt16 wOriginADCount, UInt16 wLineHeightDif, Boolean bUpToDown, ref T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            int i;
            UInt16 wWeldStepWidth = pAlgCmdDet.t_scan_para.w_Scan_Step;
            UInt16 wPlainLenIn100UM = 40;
            UInt16 wPlainScanCount = (UInt16)(wPlainLenIn100UM / wWeldStepWidth);
            UInt16 wMaxDifIn100UM = 8;
            T_PLAIN_PROPERTY tPlainProperty = new T_PLAIN_PROPERTY();
            UInt16 wHighestPlainPos = 1000;
            UInt16 wMaxPlainHeight = 1000;
            UInt16 wRefWeldLinePos = 0;
            UInt16 wLineHeightDifIn100UM = (UInt16)(wLineHeightDif / 2);


            T_SCAN_RESULT ptScanRes = new T_SCAN_RESULT();
            ptScanRes.bGotResult = false;


            DBP("wHalfHeightDif = {0}\r\n", wLineHeightDifIn100UM);

            wMaxPlainHeight = 0;
            if (bUpToDown)
            {
                for (i = 0; i < wOriginADCount / 2; i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wMaxPlainHeight < tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM < MAX_LASER_VAL))
                        {
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            wHighestPlainPos = (UInt16)i;
                        }
                    }
                }
            }
            else
            {
                for (i = wOriginADCount / 2; i < (wOriginADCount - wPlainScanCount); i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wMaxPlainHeight < tPlainProperty.wPlainHeightIn100UM) && (tPlainProperty.wPlainHeightIn100UM < MAX_LASER_VAL))
                        {
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            wHighestPlainPos = (UInt16)i;
                        }
                    }
                }
            }

            if (wHighestPlainPos == 1000)
            {
                DBP("Cannot find Highest plain!!");
                return ptScanRes;
            }
            else
            {
                DBP("find Highest plain--wHighestPlainPos = {0}  wHighestPlainHeight = {1}\r\n!!", wHighestPlainPos, wMaxPlainHeight);
            }

            /* finetune the wHighestPlainPos pos and height */
            UInt16 wDifIn100UM = 50;
            if (bUpToDown)
            {
                for (i = wOriginADCount - wPlainScanCount; i > wHighestPlainPos; i--)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wMaxPlainHeight >= tPlainProperty.wPlainHeightIn100UM) && (wMaxPlainHeight <= tPlainProperty.wPlainHeightIn100UM + wDifIn100UM))
                        {
                            wHighestPlainPos = (UInt16)i;
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wMaxPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < wHighestPlainPos; i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if ((wMaxPlainHeight >= tPlainProperty.wPlainHeightIn100UM) && (wMaxPlainHeight <= tPlainProperty.wPlainHeightIn100UM + wDifIn100UM))
                        {
                            wHighestPlainPos = (UInt16)i;
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get new wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wMaxPlainHeight);
                            break;
                        }
                    }
                }
            }

            /* search reference point */
            if (bUpToDown)
            {
                for (i = wHighestPlainPos; i < wOriginADCount; i++)
                {
                    if ((pOriginAD[i] > wMaxPlainHeight + wLineHeightDifIn100UM) || (pOriginAD[i] < wMaxPlainHeight - wLineHeightDifIn100UM))
                    {
                        wRefWeldLinePos = (UInt16)i;
                        DBP("wHighestPlainPos = {0}, Find ref wWeldLinePos = {1}\r\n", wHighestPlainPos, wRefWeldLinePos);
                        break;
                    }
                }
            }
            else
            {
                for (i = wHighestPlainPos; i > 0; i--)
                {
                    if ((pOriginAD[i] > wMaxPlainHeight + wLineHeightDifIn100UM) || (pOriginAD[i] < wMaxPlainHeight - wLineHeightDifIn100UM))
                    {
                        wRefWeldLinePos = (UInt16)i;
                        DBP("wHighestPlainPos = {0}, Find ref wWeldLinePos = {1}\r\n", wHighestPlainPos, wRefWeldLinePos);
                        break;
                    }
                }
            }
            if (wRefWeldLinePos == 0)
            {
                DBP("Cannnot find weld line!!!\r\n");
                return ptScanRes;
            }


            /* seach more accurte highest plain */
            if (bUpToDown)
            {
                // With 20-sample windows at step 2, a reference at 120 starts the walk at 100, and
                // a plain there reports 120.
                for (i = wRefWeldLinePos - wPlainScanCount; i > 0; i--)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (tPlainProperty.wPlainHeightIn100UM <= MAX_LASER_VAL)
                        {
                            wHighestPlainPos = (UInt16)(i + wPlainScanCount);
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get final wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wMaxPlainHeight);
                            break;
                        }
                    }
                }
            }
            else
            {
                for (i = wRefWeldLinePos + 2; i <= (wOriginADCount - wPlainScanCount); i++)
                {
                    UInt16[] pTemp = GetArray_Uint16(pOriginAD, (UInt16)i);
                    tPlainProperty = GetPlainProperty(ref pTemp, wPlainLenIn100UM, wMaxDifIn100UM, pAlgCmdDet);
                    if (tPlainProperty.bPlainExist)
                    {
                        if (tPlainProperty.wPlainHeightIn100UM <= MAX_LASER_VAL)
                        {
                            wHighestPlainPos = (UInt16)(i - wPlainScanCount);
                            wMaxPlainHeight = tPlainProperty.wPlainHeightIn100UM;
                            DBP("Get final wHighestPlainPos = {0}, wHighestPlainHeight = {1}\r\n", wHighestPlainPos, wMaxPlainHeight);
                            break;
                        }
                    }
                }
            }

            ptScanRes.bGotResult = true;
            ptScanRes.wLinePosIn100UM = (UInt16)(wHighestPlainPos * wWeldStepWidth);
            ptScanRes.wLinePosInP = wHighestPlainPos;
            ptScanRes.wHighPlainHeightIn100UM = wMaxPlainHeight;

            DBP("Got scan result: wLinePosIn100UM = {0}  wHighPlainHeightIn100UM = {1}\r\n", ptScanRes.wLinePosIn100UM, ptScanRes.wHighPlainHeightIn100UM);

            return ptScanRes;
        }

        /// <summary>
        /// Point-based finder. It converts the samples to Point3D through AlgCommon, removes noise
        /// points, and runs the static GetWeldLineCMN with heightDiff and heightDiffDeviation
        /// scaled by 1/10 and a minimum line length of 5. It then turns the knee and couple points
        /// back into T_SCAN_RESULT fields. It writes through myLog directly, so Find must already
        /// have assigned it.
        /// </summary>
        public T_SCAN_RESULT GetWeldLineCMN(ref UInt16[] pOriginAD, UInt16 wOriginADCount, SearchDirection searchDir, RecogPosition position, float heightDiff, float heightDiffDeviation, ref T_ALG_CMD_DETAILS pAlgCmdDet)
        {
            T_SCAN_RESULT ptScanRes = new T_SCAN_RESULT();
            UInt16 wWeldStepWidth = pAlgCmdDet.t_scan_para.w_Scan_Step;

            List<Point3D> originPoints;
            AlgCommon.ConvertUshortDataToRealPoint3D(
                pOriginAD,
                wWeldStepWidth,
                out originPoints
                );

            // These values are handed to AlgCommon.RemoveNoisePoints together with Y-axis limits
            // of −150 and 150.
            int noise_range = 4;
            int group_min_len = 60;
            int minNeighbourNum = 8;
            List<Point3D> filteredPoints;
            AlgCommon.RemoveNoisePoints(
                originPoints,
                0,
                out filteredPoints,
                group_min_len,
                noise_range,
                minNeighbourNum,
                AxisType.Y,
                -150,
                150,
                true);
            myLog.DBP_Line("After Filter, Point Num:"+ filteredPoints.Count);

            Point3D kneePoint, couplePoint;
            // Scaled inputs: Find's fixed deviation of 10 becomes 1.0 here, and a heightDiff of 50
            // becomes 5.0.
            if (GetWeldLineCMN(
                filteredPoints,
                AxisType.Y,
                searchDir,
                position,
                heightDiff / 10,
                heightDiffDeviation / 10,
                5,
                out kneePoint,
                out couplePoint,
                myLog))
            {
                // The knee's height always becomes wLowPlainHeightIn100UM and the couple point's
                // height wHighPlainHeightIn100UM, each converted by AlgCommon.ConvertToVirtualVal
                // and truncated to UInt16. This holds whichever plain cfgLap.recogPosition put the
                // knee on.
                AlgCommon.ConvertToVirtualVal(ref kneePoint.y);
                ptScanRes.bGotResult = true;
                // The knee's x is multiplied by 10 and offset by half the array length in position
                // units. For 500 samples at step 2 and x = −3.5, this gives −35 + 250·2 = 465. It
                // uses pOriginAD.Length, not wOriginADCount, and the halving is integer division
                // done before the multiply.
                ptScanRes.wLinePosIn100UM = (UInt16)(kneePoint.x * 10 + pOriginAD.Length / 2 * wWeldStepWidth);
                // The reported sample index is one higher than the knee point's index.
                ptScanRes.wLinePosInP = (UInt16)(kneePoint.index + 1);
                ptScanRes.wLowPlainHeightIn100UM = (UInt16)kneePoint.y;

                AlgCommon.ConvertToVirtualVal(ref couplePoint.y);
                ptScanRes.wHighPlainHeightIn100UM = (UInt16)couplePoint.y;

                DBP("Got scan result: wLinePosIn100UM = {0}  wHighPlainHeightIn100UM = {1}\r\n", ptScanRes.wLinePosIn100UM, ptScanRes.wHighPlainHeightIn100UM);
            }
            else
            {
                ptScanRes.bGotResult = false;
            }

            return ptScanRes;
        }

        /// <summary>
        /// Find plain by CMN.
        /// </summary>
        /// <param name="originPoints">Origional points</param>
        /// <param name="platformAxis">Platform axis</param>
        /// <param name="searchDir">Search direction</param>
        /// <param name="position">Which plain point to find</param>
        /// <param name="heightDiff">Height difference</param>
        /// <param name="heightDiffDeviation">Height difference deviation</param>
        /// <param name="minLen">Min line length</param>
        /// <param name="kneePoint">Knee point of jump</param>
        /// <param name="couplePoint">Couple point of jump</param>
        /// <returns>True of False</returns>
        public static bool GetWeldLineCMN(
            List<Point3D> originPoints,
            AxisType platformAxis,
            SearchDirection searchDir,
            RecogPosition position,
            float heightDiff,
            float heightDiffDeviation,
            float minLen,
            out Point3D kneePoint,
            out Point3D couplePoint,
            Log myLog
            )
        {
            // Finds plateaus by sliding a 15-point window over the smoothed points. A window whose
            // points mostly sit within 0.5 of its average on the platform axis yields a short
            // line, which must span more than minLen in x when minLen is positive. Each new short
            // line is compared with the previous one. The largest change that matches heightDiff ±
            // heightDiffDeviation in the search direction marks the jump between shortLines[k] and
            // shortLines[k+1].
            myLog.DBP_Line("Finding plain by CMN...... searchDir："+ searchDir.ToString()+",RecogPos:"+position.ToString()+
                ",heightDiff: "+ heightDiff.ToString()+ ",heightDiffDeviation:"+heightDiffDeviation.ToString()+
                ",minLen:"+minLen.ToString());
            kneePoint = new Point3D();
            couplePoint = new Point3D();
            List<Point3D> buffPoints;

            // LinearSmooth5 covers the whole index range and writes its output to buffPoints.
            // Every later read uses buffPoints.
            AlgCommon.LinearSmooth5(
                originPoints,
                AxisType.Y,
                0,
                originPoints.Count - 1,
                out buffPoints);
            Line jumpLine = new Line();
            // A rate of 0.8 means at least 12 of the 15 window points must lie within maxDeviation
            // of the window average.
            double rate = 0.8;
            List<Line> shortLines = new List<Line>();
            int maxJumpLineIndex = -1;
            // double.MinValue as the starting jump lets the first qualifying difference win. For
            // UpToDown, −maxJump is then double.MaxValue, so any negative diff passes; for
            // DownToUp, any positive diff passes.
            double maxJump = double.MinValue;
            double maxStdDeviation = 0.0;
            int maxPointNum = 0;
            int start = 0;
            int end = buffPoints.Count - 1;
            int MIN_SEARCH_SHORT_PLATFORM_POINT_NUM = 15;
            bool isCheckock = false;
            float maxDeviation = 0.5f;
            float maxOtherAxisJump = 1.5f;
            double maxOtherAxisJump2 = 5.00;
            double maxOtherAxisJumpMax = double.MinValue;
            myLog.DBP_Line("MIN_SEARCH_SHORT_PLATFORM_POINT_NUM:"+ MIN_SEARCH_SHORT_PLATFORM_POINT_NUM+",rate:"+ rate.ToString());
            // A window starts at every index up to the last one that still fits 15 points. With
            // fewer than 15 points no window runs and the method returns false.
            for (int y = start; y <= end - MIN_SEARCH_SHORT_PLATFORM_POINT_NUM + 1; y++)
            {
                int buffStart = -1;
                int buffEnd = -1;
                int pointNum = 0;
                double deviation = 0;
                double average = AlgCommon.getAvgValue(
                    buffPoints,
                    y,
                    y + MIN_SEARCH_SHORT_PLATFORM_POINT_NUM - 1,
                    platformAxis);
                double sum = 0;
                List<double> values = new List<double>();
                if (!isCheckock)
                    for (int i = y; i < y + MIN_SEARCH_SHORT_PLATFORM_POINT_NUM; i++)
                    {
                        // Only Y and Z set otherAxisDiff below. For any other axis it stays
                        // double.MaxValue, no point qualifies, and no short line forms.
                        double otherAxisDiff = double.MaxValue;
                        if (platformAxis == AxisType.Z)
                        {
                            otherAxisDiff = Math.Abs(buffPoints.ElementAt(i).z - average);
                        }
                        else if (platformAxis == AxisType.Y)
                        {
                            otherAxisDiff = Math.Abs(buffPoints.ElementAt(i).y - average);
                        }
                        // Points within 0.5 of the window average count toward the plateau.
                        // buffStart and buffEnd record the first and last of them, so the short
                        // line spans accepted points only.
                        if (otherAxisDiff < maxDeviation)
                        {
                            pointNum++;
                            if (platformAxis == AxisType.Z)
                            {
                                sum += buffPoints.ElementAt(i).z;
                                values.Add(buffPoints.ElementAt(i).z);
                            }
                            else if (platformAxis == AxisType.Y)
                            {
                                sum += buffPoints.ElementAt(i).y;
                                values.Add(buffPoints.ElementAt(i).y);
                            }
                            else if (platformAxis == AxisType.X)
                            {
                                sum += buffPoints.ElementAt(i).x;
                                values.Add(buffPoints.ElementAt(i).x);
                            }

                            if (buffStart < 0)
                            {
                                buffStart = i;
                            }
                            buffEnd = i;
                        }
                    }
                // Example: 13 points within 0.5 give a candidate (13 ≥ 12), but 11 do not. The
                // line height is AlgCommon.GetOrderMiddleValue of the accepted values, not the
                // window average.
                if (pointNum >= MIN_SEARCH_SHORT_PLATFORM_POINT_NUM * rate)
                {
                    Line buffLine = new Line();
                    buffLine.startPoint = buffPoints.ElementAt(buffStart);
                    buffLine.startPoint.index = buffStart;
                    buffLine.endPoint = buffPoints.ElementAt(buffEnd);
                    buffLine.endPoint.index = buffEnd;
                    buffLine.height = AlgCommon.GetOrderMiddleValue(values);
                    bool getLine = false;
                    // With minLen > 0 the candidate must belong to a wide enough flat stretch.
                    // From buffEnd the walk goes both ways while x stays within minLen·1.5 of
                    // buffEnd's x, keeping the outermost points within 5 of the line height. The x
                    // distance between those points must exceed minLen: with minLen 5, points
                    // within 7.5 are examined and the kept span must be wider than 5.
                    if (minLen > 0)
                    {
                        int getShortStart = buffEnd;
                        for (int i = buffEnd - 1; i >= 0; i--)
                        {
                            // Points whose height is 5 or more off the line are skipped but do not
                            // stop the walk; only the x distance stops it.
                            if (Math.Abs(buffPoints.ElementAt(i).x - buffPoints.ElementAt(buffEnd).x) < minLen * maxOtherAxisJump)
                            {
                                if (platformAxis == AxisType.Y && (Math.Abs(buffPoints.ElementAt(i).y - buffLine.height) < maxOtherAxisJump2))
                                {
                                    getShortStart = i;
                                }
                                else if (platformAxis == AxisType.Z && (Math.Abs(buffPoints.ElementAt(i).z - buffLine.height) < maxOtherAxisJump2))
                                {
                                    getShortStart = i;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        int getShortEnd = buffEnd;
                        for (int i = buffEnd + 1; i < buffPoints.Count; i++)
                        {
                            if (Math.Abs(buffPoints.ElementAt(i).x - buffPoints.ElementAt(buffEnd).x) < minLen * maxOtherAxisJump)
                            {
                                if (platformAxis == AxisType.Y && (Math.Abs(buffPoints.ElementAt(i).y - buffLine.height) < maxOtherAxisJump2))
                                {
                                    getShortEnd = i;
                                }
                                else if (platformAxis == AxisType.Z && (Math.Abs(buffPoints.ElementAt(i).z - buffLine.height) < maxOtherAxisJump2))
                                {
                                    getShortEnd = i;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        // deviation becomes the short line's length. When minLen ≤ 0 it stays 0.
                        deviation = Math.Abs(buffPoints.ElementAt(getShortStart).x - buffPoints.ElementAt(getShortEnd).x);
                        if (deviation > minLen)
                        {
                            getLine = true;
                        }
                        else
                        {
                            getLine = false;
                        }
                    }
                    else
                    {
                        getLine = true;
                    }
                    if (getLine)
                    {
                        // The first short line only starts the list. Jumps are measured from the
                        // second line on, always against the line appended just before.
                        if (shortLines.Count == 0)
                        {
                            buffLine.length = (float)deviation;
                            shortLines.Add(buffLine);
                        }
                        else
                        {
                            Line temp = shortLines.ElementAt(shortLines.Count - 1);
                            double diff = buffLine.height - temp.height;
                            // A jump qualifies when its size is within heightDiffDeviation of
                            // heightDiff: with 5 and 1, |diff| strictly between 4 and 6. UpToDown
                            // keeps the largest drop, DownToUp the largest rise, and TwoWay the
                            // largest of either. The recorded index points to the earlier line of
                            // the pair.
                            if (Math.Abs(Math.Abs(diff) - heightDiff) < heightDiffDeviation)
                            {
                                if (searchDir == SearchDirection.UpToDown)
                                {
                                    if (diff < 0 && diff < -1 * maxJump)
                                    {
                                        // The index is set to Count − 1 before the new line is
                                        // appended, which guarantees that
                                        // shortLines[maxJumpLineIndex + 1] exists later.
                                        maxJumpLineIndex = shortLines.Count - 1;
                                        maxJump = Math.Abs(diff);
                                        maxPointNum = pointNum;
                                    }
                                }
                                else if (searchDir == SearchDirection.DownToUp)
                                {
                                    if (diff > 0 && diff > maxJump)
                                    {
                                        maxJumpLineIndex = shortLines.Count - 1;
                                        maxJump = Math.Abs(diff);
                                        maxPointNum = pointNum;
                                    }
                                }
                                else if (searchDir == SearchDirection.TwoWay)
                                {
                                    if (Math.Abs(diff) > maxJump)
                                    {
                                        maxJumpLineIndex = shortLines.Count - 1;
                                        maxJump = Math.Abs(diff);
                                        maxPointNum = pointNum;
                                    }
                                }
                            }
                            if (Math.Abs(diff) > maxOtherAxisJumpMax)
                                maxOtherAxisJumpMax = Math.Abs(diff);
                            buffLine.length = (float)deviation;
                            // Every accepted candidate is appended, so one plateau can add many
                            // overlapping lines of nearly equal height. Only consecutive entries
                            // that differ by about heightDiff count as a jump.
                            shortLines.Add(buffLine);
                        }
                    }
                }
            }
            // Fails when fewer than two short lines exist or when no jump matched the size and
            // direction rules.
            if (shortLines.Count < 2 || maxJumpLineIndex < 0)
            {
                myLog.DBP_Line("shortLines.Count:" + shortLines.Count + ", maxJumpLineIndex:" + maxJumpLineIndex + ",maxJump:"+ maxJump);
                return false;
            }
            myLog.DBP_Line("shortLines.Count:" + shortLines.Count + ", maxJumpLineIndex:" + maxJumpLineIndex );
            // LowPlainPoint puts the knee on the lower line's point next to the jump and the
            // couple on the higher line's adjacent point. If the lower line comes first, the knee
            // is its endPoint; otherwise the knee is the later line's startPoint.
            if (position == RecogPosition.LowPlainPoint)
            {
                if (shortLines.ElementAt(maxJumpLineIndex).height < shortLines.ElementAt(maxJumpLineIndex + 1).height)
                {
                    jumpLine = shortLines.ElementAt(maxJumpLineIndex);
                    kneePoint = shortLines.ElementAt(maxJumpLineIndex).endPoint;
                    couplePoint = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint;
                }
                else
                {
                    jumpLine = shortLines.ElementAt(maxJumpLineIndex + 1);
                    kneePoint = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint;
                    couplePoint = shortLines.ElementAt(maxJumpLineIndex).endPoint;
                }
                myLog.DBP_Line("找到跳变开始平台:" + kneePoint.ToString()+"heightDiff:"+heightDiff.ToString()+
                    ",maxStdDeviation:"+maxStdDeviation.ToString());
            }
            else if (position == RecogPosition.HighPlainPoint)
            {
                // HighPlainPoint mirrors this and puts the knee on the higher line's adjacent
                // point.
                if (shortLines.ElementAt(maxJumpLineIndex).height > shortLines.ElementAt(maxJumpLineIndex + 1).height)
                {
                    jumpLine = shortLines.ElementAt(maxJumpLineIndex);
                    kneePoint = shortLines.ElementAt(maxJumpLineIndex).endPoint;
                    couplePoint = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint;
                }
                else
                {
                    jumpLine = shortLines.ElementAt(maxJumpLineIndex + 1);
                    kneePoint = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint;
                    couplePoint = shortLines.ElementAt(maxJumpLineIndex).endPoint;
                }
                myLog.DBP_Line("找到跳变结束平台:" + kneePoint.ToString() + "heightDiff:" + heightDiff.ToString() +
                    ",maxStdDeviation:" + maxStdDeviation.ToString());
            }
            else if (position == RecogPosition.HighPlainLowPos)
            {
                // HighPlainLowPos takes the knee's height and index from the higher line's
                // adjacent point, but its x from the lower line's adjacent point. couplePoint is
                // that lower point.
                if (shortLines.ElementAt(maxJumpLineIndex).height > shortLines.ElementAt(maxJumpLineIndex + 1).height)
                {
                    jumpLine = shortLines.ElementAt(maxJumpLineIndex);
                    kneePoint = shortLines.ElementAt(maxJumpLineIndex).endPoint;
                    kneePoint.x = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint.x;
                    couplePoint = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint;
                }
                else
                {
                    jumpLine = shortLines.ElementAt(maxJumpLineIndex + 1);
                    kneePoint = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint;
                    kneePoint.x = shortLines.ElementAt(maxJumpLineIndex).endPoint.x;
                    couplePoint = shortLines.ElementAt(maxJumpLineIndex).endPoint;
                }
                myLog.DBP_Line("找到跳变结束平台:" + kneePoint.ToString() + "heightDiff:" + heightDiff.ToString() +
                    ",maxStdDeviation:" + maxStdDeviation.ToString());
            }
            else if (position == RecogPosition.LowPlainHighPos)
            {
                // LowPlainHighPos takes the knee from the lower line's adjacent point, with x from
                // the higher line's adjacent point. couplePoint is that higher point.
                if (shortLines.ElementAt(maxJumpLineIndex).height > shortLines.ElementAt(maxJumpLineIndex + 1).height)
                {
                    jumpLine = shortLines.ElementAt(maxJumpLineIndex + 1);
                    kneePoint = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint;
                    kneePoint.x = shortLines.ElementAt(maxJumpLineIndex).endPoint.x;
                    couplePoint = shortLines.ElementAt(maxJumpLineIndex).endPoint;
                }
                else
                {
                    jumpLine = shortLines.ElementAt(maxJumpLineIndex);
                    kneePoint = shortLines.ElementAt(maxJumpLineIndex).endPoint;
                    kneePoint.x = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint.x;
                    couplePoint = shortLines.ElementAt(maxJumpLineIndex + 1).startPoint;
                }
                myLog.DBP_Line("找到跳变结束平台:" + kneePoint.ToString() + "heightDiff:" + heightDiff.ToString() +
                    ",maxStdDeviation:" + maxStdDeviation.ToString());
            }
            // For any other position value, kneePoint and jumpLine keep their fresh defaults, yet
            // the method still returns true. rightLine is always the later line of the jump pair,
            // so when jumpLine is also that later line, both links point to it.
            kneePoint.leftLine = jumpLine;
            kneePoint.rightLine = shortLines.ElementAt(maxJumpLineIndex + 1);
            myLog.DBP_Line("jumpLine.height" + jumpLine.height.ToString());
            return true;
        }
        #endregion
    }
}

/*
 * Base class for hand-eye-calibrated workpieces. The constructor loads the calibration matrices Ts
 * and Rs once. GetFinalResultByHandEye then sends each scan's robot pose and recognised point
 * through AlgCalib.GetTargetByHandEyeMatrix and writes the target back into recPt, which
 * subclasses read afterwards.
 */
using Galrovo.Algorithm;
using Galrovo.ParaStorage;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Collections.Generic;

namespace Galrovo.Path
{
    public class HandEyePath : WeldPath
    {
        /// <summary>
        /// Loaded in the constructor and shared by every later conversion on this instance.
        /// heMethod and heDataItems are loaded in the same call.
        /// </summary>
        private DenseMatrix Ts;
        private DenseMatrix Rs;
        private int heMethod;
        private string heDataItems;

        public HandEyePath(int devID) : base(devID)
        {
            this.calibMethod = CalibMethod.HAND_EYE;
            myStorage.LoadHandEyeMatrix(ref this.Ts, ref this.Rs, ref this.heMethod, ref this.heDataItems);
        }

        /// <summary>
        /// Set to HAND_EYE by the constructor. Subclasses branch on it to choose how scan results
        /// are converted.
        /// </summary>
        protected CalibMethod calibMethod;

        //將掃描得到的數據轉爲手眼矩陣計算的值,useAbsPos:true用絕對位置，false用相對位置
        public bool GetFinalResultByHandEye(int groupId, int wpId,
                                                ref List<ScanResult> scanResult, bool useAbsPos)
        {
            // Stored values are in tenths: a ResetPosRX of "1800" becomes 180.0, and tcpAbsPos.x
            // 12345 becomes 1234.5. The targets are multiplied back by 10 below.
            float scale = 10.0f;
            Dictionary<string, object> basicParam = myStorage.LoadBasicParam();
            // int.Parse throws if a stored value is not an integer, and the indexer throws if a
            // key is missing. The reset pose values are used only in the relative branch.
            float resetRX = int.Parse(basicParam["ResetPosRX"].ToString()) / scale;
            float resetRY = int.Parse(basicParam["ResetPosRY"].ToString()) / scale;
            float resetRZ = int.Parse(basicParam["ResetPosRZ"].ToString()) / scale;
            float resetX = int.Parse(basicParam["ResetPosX"].ToString()) / scale;
            float resetY = int.Parse(basicParam["ResetPosY"].ToString()) / scale;
            float resetZ = int.Parse(basicParam["ResetPosZ"].ToString()) / scale;

            var oneWP = myStorage.LoadWP(groupId, wpId);
            // On a missing workpiece record, false is returned before any scan result is changed.
            if (oneWP == null)
            {
                myLog.DBP_Line("load wp failed, wp is null");
                return false;
            }
            int wpOffsetX = int.Parse(oneWP["WPOffsetX"].ToString());
            int wpOffsetY = int.Parse(oneWP["WPOffsetY"].ToString());
            int wpOffsetZ = int.Parse(oneWP["WPOffsetZ"].ToString());
            myLog.DBP_Line("工件初始偏移: " + groupId.ToString() + "," + wpId.ToString() + ": " + wpOffsetX.ToString() + "," + wpOffsetY.ToString() + "," + wpOffsetZ.ToString());
            List<double[]> posObjT = new List<double[]>();
            for (int i = 0; i < scanResult.Count; i++)
            {
                if (useAbsPos)//用绝对位置
                {
                    float x = scanResult[i].tcpAbsPos.x / scale;
                    float y = scanResult[i].tcpAbsPos.y / scale;
                    float z = scanResult[i].tcpAbsPos.z / scale;
                    float rx = scanResult[i].tcpAbsPos.rx / scale;
                    float ry = scanResult[i].tcpAbsPos.ry / scale;
                    float rz = scanResult[i].tcpAbsPos.rz / scale;
                    float xr = scanResult[i].recPt.x;
                    float yr = scanResult[i].recPt.y;
                    myLog.DBP_Line("scan pos tcp: " + (i + 1).ToString() + ": " + x.ToString() + "," + y.ToString() + "," + z.ToString() + "," + xr.ToString() + "," + yr.ToString());

                    //扫描节点tcp位置（当前工控机示教位置+扫描记录的位置）
                    double[] posObjS = new double[10] { x, y, z, rx, ry, rz, 0.0, 0.0, xr, yr };
                    //1、计算实际扫描点
                    double[] p = null;
                    AlgCalib.GetTargetByHandEyeMatrix(posObjS, this.Ts, this.Rs, out p);
                    myLog.DBP_Line("Scan node target pos: " + (i + 1).ToString() + ": " + p[0].ToString("F1") + "," + p[1].ToString("F1") + "," + p[2].ToString("F1"));
                    posObjT.Add(p);

                    // Worked example: a p[0] of 123.4 scales to 1234; subtracting scanPos.x 1200
                    // and wpOffsetX 20 leaves an offset of 14.
                    scanResult[i].recPt.x = ((float)p[0] * scale - scanResult[i].scanPos.x - wpOffsetX);
                    scanResult[i].recPt.y = ((float)p[1] * scale - scanResult[i].scanPos.y - wpOffsetY);
                    scanResult[i].recPt.z = ((float)p[2] * scale - scanResult[i].scanPos.z - wpOffsetZ);
                    myLog.DBP_Line("Scan node offset: " + (i + 1).ToString() + ": " + scanResult[i].recPt.ToString());
                }
                else//用相对位置
                {
                    // The scan translation is the negated node delta, and the rotation is the
                    // reset pose plus the node delta. The target is stored scaled but without the
                    // scan position or workpiece offset subtracted.
                    float x = -scanResult[i].node.scanPose.dx / scale;
                    float y = -scanResult[i].node.scanPose.dy / scale;
                    float z = -scanResult[i].node.scanPose.dz / scale;
                    float rx = resetRX + scanResult[i].node.scanPose.rx / scale;
                    float ry = resetRY + scanResult[i].node.scanPose.ry / scale;
                    float rz = resetRZ + scanResult[i].node.scanPose.rz / scale;
                    float xr = scanResult[i].recPt.x;
                    float yr = scanResult[i].recPt.y;
                    double[] posObjS = new double[10] { x, y, z, rx, ry, rz, 0.0, 0.0, xr, yr };
                    double[] p = null;
                    AlgCalib.GetTargetByHandEyeMatrix(posObjS, this.Ts, this.Rs, out p);
                    posObjT.Add(p);
                    scanResult[i].recPt.x = ((float)p[0] * scale);
                    scanResult[i].recPt.y = ((float)p[1] * scale);
                    scanResult[i].recPt.z = ((float)p[2] * scale);

                }

            }
            return true;
        }
    }
}

/*
 * Defines the abstract contract for a motion execution device, plus two creator classes whose
 * parameterless FactoryMethod returns a concrete ExeDevProduct. Motion commands such as Mov, Jog,
 * Reset and CM_Run are paired with matching IsDone queries, so issuing a command and finishing it
 * are separate calls. Callers work only through ExeDevProduct and never see the concrete type the
 * creators build.
 */
using System.Collections.Generic;

namespace Galrovo.MotionMidware
{
    /// <summary>
    /// 执行设备（机器人 / 3轴专机）
    /// </summary>
    public abstract class ExeDevProduct
    {
        public abstract void Start(Dictionary<string, object> para);
        public abstract bool IsOnline();
        public abstract bool SetPara(int axis, Dictionary<string, object> para);
        public abstract void AxisCfg(AxisCfgPara x, AxisCfgPara y, AxisCfgPara z);
        /// <summary>
        /// The input state comes back through the ref parameter, so the caller supplies the
        /// variable to be filled.
        /// </summary>
        public abstract void ReadInput(InputType type, ref bool state);

        /// <summary>
        /// GetPos reports success as a bool and the position through ref. GetAbsPos fills ref only
        /// and gives no success flag.
        /// </summary>
        public abstract bool GetPos(ref Coord pos);
        public abstract void GetAbsPos(ref Coord pos);
        public abstract bool SetPos(Coord pos);

        /// <summary>
        /// Returns whether the move was issued. Completion is queried separately through MovIsDone
        /// with the same CoordType.
        /// </summary>
        public abstract bool Mov(CoordType type, Coord target, int spd);
        public abstract bool MovIsDone(CoordType type);
        public abstract void MovWeave(Coord target, int range, int interval, int angle, int spd);
        public abstract void MovRec(Coord target, int fwdDis, int fwdSpd, int revDis, int revSpd);
        public abstract void MovStack(Coord target, int fwdDis, int fwdSpd, int revDis, int revSpd, int holdTime, int stopTime, int waveAxis, int waveRange, int waveSpd, int autoFire);
        public abstract bool Jog(AxisType axis, int dis, int spd);
        public abstract bool JogIsDone(AxisType axis);
        public abstract bool Stop(AxisType axis);
        /// <summary>
        /// spd defaults to 0 when omitted, and the meaning of zero is left to the implementation.
        /// </summary>
        public abstract bool Reset(int spd = 0);
        public abstract bool ResetIsDone();

        public abstract bool Clean(int tpX, int tpY, int tpZ, int cleanXOffset, int cleanYOffset, int cleanDownDis, int cutXOffset, int cutYOffset, int cutDownDis,
            int sprayXOffset, int sprayYOffset, int sprayDownDis, int movSpd, int gunDownSpd, int feedTime, int oilTime, int cleanTime);

        public abstract void WorkingStaOn(bool flag);
        public abstract void SensorShieldOn(bool flag);
        public abstract void PressingOn(bool flag);
        public abstract void FireOn(bool flag, int fireOnTime, int fireOffTime);
        public abstract void CM_ModeOn(bool flag);
        public abstract void CM_Run();
        public abstract bool CM_IsDone();
    }

    public class AbbRobotCreator
    {
        /// <summary>
        /// Each call constructs a new device object, so repeated calls give separate instances and
        /// nothing is cached here.
        /// </summary>
        public ExeDevProduct FactoryMethod()
        {
            return new MotionDeviceStandIn("ABB robot");
        }
    }

    public class SM_3Axis_Creator
    {
        public ExeDevProduct FactoryMethod()
        {
            return new MotionDeviceStandIn("3-axis step motor");
        }
    }
}

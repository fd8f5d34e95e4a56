// Stand-in for the ABB robot controller and the 3-axis step-motor controller: devices this machine lacks.
// It keeps the tool position, carries out every motion at once and prints one line per command it receives
// (a command repeated at once, as a held button sends it, is printed once).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrovo.MotionMidware
{
    public class MotionDeviceStandIn : ExeDevProduct
    {
        private string myName;
        private bool myOnline = false;
        private Coord myAbsPos = new Coord();
        private Coord myOrigin = new Coord();
        private string myLastLine = "";

        public MotionDeviceStandIn(string name)
        {
            myName = name;
        }

        private void Print(string command, params object[] arg)
        {
            string line = string.Format("[{0}] {1} {2}", myName, command, string.Join(", ", arg));
            if (line != myLastLine)
            {
                Console.WriteLine(line);
            }
            myLastLine = line;
        }

        private static Coord Add(Coord a, Coord b, int sign)
        {
            a.x += sign * b.x;
            a.y += sign * b.y;
            a.z += sign * b.z;
            a.rx += sign * b.rx;
            a.ry += sign * b.ry;
            a.rz += sign * b.rz;
            return a;
        }

        private void MoveTo(Coord target)
        {
            myAbsPos = Add(myOrigin, target, 1);
        }

        public override void Start(Dictionary<string, object> para)
        {
            myOnline = true;
            Print("Start", "ip " + para["ip"], "port " + para["port"]);
        }

        public override bool IsOnline()
        {
            return myOnline;
        }

        public override bool SetPara(int axis, Dictionary<string, object> para)
        {
            Print("SetPara", "axis " + axis, string.Join(" ", para.Select(p => p.Key + "=" + p.Value)));
            return true;
        }

        public override void AxisCfg(AxisCfgPara x, AxisCfgPara y, AxisCfgPara z)
        {
            Print("AxisCfg", x, y, z);
        }

        public override void ReadInput(InputType type, ref bool state)
        {
            state = false;
        }

        public override bool GetPos(ref Coord pos)
        {
            pos = Add(myAbsPos, myOrigin, -1);
            return true;
        }

        public override void GetAbsPos(ref Coord pos)
        {
            pos = myAbsPos;
        }

        public override bool SetPos(Coord pos)
        {
            myOrigin = Add(myAbsPos, pos, -1);
            Print("SetPos", pos);
            return true;
        }

        public override bool Mov(CoordType type, Coord target, int spd)
        {
            MoveTo(target);
            Print("Mov " + type, target, "speed " + spd);
            return true;
        }

        public override bool MovIsDone(CoordType type)
        {
            return true;
        }

        public override void MovWeave(Coord target, int range, int interval, int angle, int spd)
        {
            MoveTo(target);
            Print("MovWeave", target, "range " + range, "interval " + interval, "angle " + angle, "speed " + spd);
        }

        public override void MovRec(Coord target, int fwdDis, int fwdSpd, int revDis, int revSpd)
        {
            MoveTo(target);
            Print("MovRec", target, "forward " + fwdDis, "speed " + fwdSpd, "back " + revDis, "speed " + revSpd);
        }

        public override void MovStack(Coord target, int fwdDis, int fwdSpd, int revDis, int revSpd, int holdTime, int stopTime, int waveAxis, int waveRange, int waveSpd, int autoFire)
        {
            MoveTo(target);
            Print("MovStack", target, "forward " + fwdDis, "speed " + fwdSpd, "back " + revDis, "speed " + revSpd, "hold " + holdTime, "stop " + stopTime,
                "wave axis " + waveAxis, "wave range " + waveRange, "wave speed " + waveSpd, "fire " + autoFire);
        }

        public override bool Jog(AxisType axis, int dis, int spd)
        {
            switch (axis)
            {
                case AxisType.X:
                    myAbsPos.x += dis;
                    break;
                case AxisType.Y:
                    myAbsPos.y += dis;
                    break;
                case AxisType.Z:
                    myAbsPos.z += dis;
                    break;
            }
            Print("Jog " + axis, dis, "speed " + spd, "at " + myAbsPos);
            return true;
        }

        public override bool JogIsDone(AxisType axis)
        {
            return true;
        }

        public override bool Stop(AxisType axis)
        {
            Print("Stop " + axis);
            return true;
        }

        public override bool Reset(int spd = 0)
        {
            myAbsPos = new Coord();
            Print("Reset", "speed " + spd);
            return true;
        }

        public override bool ResetIsDone()
        {
            return true;
        }

        public override bool Clean(int tpX, int tpY, int tpZ, int cleanXOffset, int cleanYOffset, int cleanDownDis, int cutXOffset, int cutYOffset, int cutDownDis,
            int sprayXOffset, int sprayYOffset, int sprayDownDis, int movSpd, int gunDownSpd, int feedTime, int oilTime, int cleanTime)
        {
            Print("Clean", "station (" + tpX + "," + tpY + "," + tpZ + ")", "speed " + movSpd, "gun down speed " + gunDownSpd,
                "clean (" + cleanXOffset + "," + cleanYOffset + "," + cleanDownDis + ")", "cut (" + cutXOffset + "," + cutYOffset + "," + cutDownDis + ")",
                "spray (" + sprayXOffset + "," + sprayYOffset + "," + sprayDownDis + ")", "feed " + feedTime, "oil " + oilTime, "clean " + cleanTime);
            return true;
        }

        public override void WorkingStaOn(bool flag)
        {
            Print("WorkingStaOn", flag);
        }

        public override void SensorShieldOn(bool flag)
        {
            Print("SensorShieldOn", flag);
        }

        public override void PressingOn(bool flag)
        {
            Print("PressingOn", flag);
        }

        public override void FireOn(bool flag, int fireOnTime, int fireOffTime)
        {
            Print("FireOn", flag, "on time " + fireOnTime, "off time " + fireOffTime);
        }

        public override void CM_ModeOn(bool flag)
        {
            Print("CM_ModeOn", flag);
        }

        public override void CM_Run()
        {
            Print("CM_Run");
        }

        public override bool CM_IsDone()
        {
            return true;
        }
    }
}

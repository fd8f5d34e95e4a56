// Stand-in for the laser profile sensor, a device this machine lacks.
// It replays the frames a user prepares: CSV files in LaserFrames/<devID>/ under the working directory,
// one frame per file, one profile point per row (x,height,z in mm), in file-name order, starting over after the last.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Galrovo.Sensor
{
    public class LaserSensorStandIn : Sensor
    {
        private int myDevId;
        private int myFrameIndex = 0;

        public LaserSensorStandIn(int devID)
        {
            myDevId = devID;
            centerHeight = 100;
            revertHeight = false;
        }

        public override bool Init(string ip, int port)
        {
            return true;
        }

        public override bool GetAfterDataFast(ref float[,] frame)
        {
            string folder = "LaserFrames/" + myDevId;
            if (!Directory.Exists(folder))
            {
                return false;
            }
            string[] files = Directory.GetFiles(folder, "*.csv").OrderBy(f => f, StringComparer.Ordinal).ToArray();
            if (files.Length == 0)
            {
                return false;
            }

            string[] rows = File.ReadAllLines(files[myFrameIndex % files.Length]).Where(r => r.Trim().Length > 0).ToArray();
            myFrameIndex++;
            frame = new float[rows.Length, 3];
            for (int i = 0; i < rows.Length; i++)
            {
                string[] cols = rows[i].Split(',');
                for (int j = 0; j < 3; j++)
                {
                    frame[i, j] = float.Parse(cols[j], CultureInfo.InvariantCulture);
                }
            }
            return true;
        }

        public override void CheckConnect(bool flag)
        {
        }

        public override bool Reconnect()
        {
            return true;
        }
    }
}

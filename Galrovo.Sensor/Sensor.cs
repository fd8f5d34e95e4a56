/*
 * Defines the abstract laser profile sensor and a static factory that creates and caches one
 * sensor per device ID.
 */
using System.Collections.Generic;

namespace Galrovo.Sensor
{
    /// <summary>
    /// 激光轮廓传感器
    /// </summary>
    public abstract class Sensor
    {
        /// <summary>
        /// 测量范围的中心高度（mm）
        /// </summary>
        public float centerHeight;
        /// <summary>
        /// 高度方向是否反转
        /// </summary>
        public bool revertHeight;

        public abstract bool Init(string ip, int port);
        /// <summary>
        /// 读取一帧轮廓数据 float[N,3]：x, 高度, z（mm）
        /// </summary>
        public abstract bool GetAfterDataFast(ref float[,] frame);
        public abstract void CheckConnect(bool flag);
        public abstract bool Reconnect();
    }

    public class SensorFactory
    {
        /// <summary>
        /// These lists run in parallel: sensorDevIDs[i] is the ID of sensors[i], so both must
        /// always be appended together.
        /// </summary>
        static List<Sensor> sensors = new List<Sensor>();
        static List<int> sensorDevIDs = new List<int>();

        public static Sensor GetSensor(int devID)
        {
            // A linear lookup. A repeated devID returns the cached instance instead of creating a
            // second sensor.
            int index = sensorDevIDs.IndexOf(devID);
            if (index >= 0)
            {
                return sensors[index];
            }

            Sensor newSensor = new LaserSensorStandIn(devID);
            sensors.Add(newSensor);
            sensorDevIDs.Add(devID);

            return newSensor;
        }
    }
}

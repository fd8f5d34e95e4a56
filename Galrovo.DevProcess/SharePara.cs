/*
 * Bundles the storage, log, execution device, laser sensor and the current group, workpiece and
 * device ids that process classes receive by reference and share.
 */
using Galrovo.ParaStorage;
using Galrovo.MotionMidware;
using Galrovo.Sensor;
using Galrovo.Platform;

namespace Galrovo.DevProcess
{
    public class SharePara
    {
        public Storage myStorage;
        public Log myLog;
        public ExeDevProduct myExeDev;
        public Sensor.Sensor myLaser;
        public int groupId;
        public int wpId;
        public bool weldActual;//used to toggle between weldplane and weldactual
        public int myDevId;
    }
}

/*
 * Holds plain data types that Newtonsoft.Json maps to and from JSON, using the Chinese key in each
 * JsonProperty attribute rather than the field name. WPTypeDefine keeps WPType lists grouped under
 * EnumWPTypeGroup IDs and looks up one group's list, while HandEyeData carries one numbered record
 * of robot, laser and tcp values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Galrovo.Platform;

namespace Galrovo.ParaStorage
{
    public class Entities
    {
    }

    public class WPTypeDefine
    {
        /// <summary>
        /// Stays null until assigned, for example by deserialization, and the lookup below needs it
        /// populated.
        /// </summary>
        [JsonProperty(PropertyName = "工位类型组")]
        public List<WPTypeGroup> WpTypeGroups = null;

        /// <summary>
        /// Scans groups in order and returns the first matching group's own list, so duplicate IDs
        /// resolve to the earliest group; returns null when none match.
        /// </summary>
        public List< WPType> getWPTypesByGroupType(EnumWPTypeGroup enumWPTypeGroup)
        {
            foreach (WPTypeGroup group in WpTypeGroups)
            {
                if (group.WpTypeGroupID == enumWPTypeGroup)
                    return group.wpTypes;
            }

            return null;
        }
    }
    public class WPTypeGroup
    {
        [JsonProperty(PropertyName = "组ID")]
        public EnumWPTypeGroup WpTypeGroupID;
        [JsonProperty(PropertyName = "组内所有类型")]
        public List<WPType> wpTypes;
     
    }

    public class HandEyeData
    {
        /// <summary>
        /// Changing any key here stops existing JSON with the old key from filling that field.
        /// </summary>
        [JsonProperty(PropertyName = "序号")]
        public int No;

        [JsonProperty(PropertyName = "机械手X")]
        public float robotX;
        [JsonProperty(PropertyName = "机械手Y")]
        public float robotY;
        [JsonProperty(PropertyName = "机械手Z")]
        public float robotZ;


        [JsonProperty(PropertyName = "激光角度Ex")]
        public float laserAngleEx;
        [JsonProperty(PropertyName = "激光角度Ey")]
        public float laserAngleEy;
        [JsonProperty(PropertyName = "激光角度Ez")]
        public float laserAngleEz;
        [JsonProperty(PropertyName = "激光角度Er")]
        public float laserAngleEr;

        [JsonProperty(PropertyName = "X")]
        public float laserX;
        [JsonProperty(PropertyName = "Y")]
        public float laserY;
        [JsonProperty(PropertyName = "Z")]
        public float laserZ;

       


        [JsonProperty(PropertyName = "机器人M92Xd")]
        public float tcpX;
        [JsonProperty(PropertyName = "机器人M92Yd")]
        public float tcpY;
        [JsonProperty(PropertyName = "机器人M92Zd")]
        public float tcpZ;



    }


}

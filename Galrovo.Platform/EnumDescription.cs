/*
 * Lets enum members carry a display text through the EnumDescription attribute; ToDescription
 * reads that text back by reflection and falls back to the member name when none is attached.
 */
using System;

namespace Galrovo.Platform
{
    /// <summary>
    /// 枚举的扩展描述元信息
    /// </summary>
    public class EnumDescription : Attribute
    {
        private string _text;

        public string Text
        {
            get { return _text; }
        }

        public EnumDescription(string text)
        {
            _text = text;
        }

    }

    public static class EnumExtensions
    {
        public static string ToDescription(this Enum en)
        {
            Type type = en.GetType();   //获取类型
            // A value with no named member, such as (DeviceType)5, turns into "5", finds no member
            // here and comes back as "5".
            System.Reflection.MemberInfo[] memInfo = type.GetMember(en.ToString());   //获取成员
            if (memInfo != null && memInfo.Length > 0)
            {
                // Only the first EnumDescription found on the member counts.
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(EnumDescription), false);   //获取描述属性
                if (attrs != null && attrs.Length > 0)
                    return ((EnumDescription)attrs[0]).Text;    //返回当前描述
            }
            return en.ToString();
        }
    }


    /// <summary>
    /// 机械设备类型定义
    /// </summary>
    public enum DeviceType
    {
        [EnumDescription("ABB机器人")]
        ABBRobot = 0,
        [EnumDescription("3轴专机")]
        SM_3Axis =1,
        [EnumDescription("振康机器人")]
        ZhenKangRobot = 2
    }






}

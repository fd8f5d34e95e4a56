/*
 * Defines integer message codes and MessageEventArgs, which pairs one code with an untyped payload
 * for event handlers.
 */
using System;

namespace Galrovo.Platform
{
    // 消息常量定义
    public class GalroVoMessageType
    {
        public const int SHOW_POPUP_MESSAGE = 101;

        // 显示图片
        public const int SHOW_IMG = 102;

        // 显示路线为点集（焊趾线）
        public const int DISPLAY_ROUTE_LINE = 103;

        // 显示路线为分散的点
        public const int DISPLAY_ROUTE_CIRCLE = 104;
        
         // 发送设定Part命令
         public const int WINDOW_SET_PART = 105; 
 
         // 停止焊接
         public const int STOP_WELD = 106;

        // 显示TCP焊缝曲线
        public const int DISPLAY_TCP_LINE = 107;

        // 显示激光扫描的原始点
        public const int DISPLAY_RAW_DATA = 108;

        public const int DISPLAY_LASER_FRAME = 109;

        public const int CLEAR_IMG = 110;

        public const int STATUS_NORMAL = 111;

        /// <summary>
        /// Codes are not in declaration order: START_WELD below is 112 and this one is 113.
        /// </summary>
        public const int STATUS_WARNING = 113;

        public const int START_WELD = 112;
    }





    /// <summary>
    /// 消息封装
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        // 消息类型
        public Int32 type;
        /// <summary>
        /// The payload type is not fixed; a receiver picks how to cast it from the message code.
        /// </summary>
        public Object Message;

        public MessageEventArgs(int type, object message)
        {
            this.type = type;
            this.Message = message;
        }

        /// <summary>
        /// 获取消息类型
        /// </summary>
        public int getMessageType()
        {
            // Returns the same value as the public type field; the getters add no checks.
            return this.type;
        }

        /// <summary>
        /// 获取消息内容
        /// </summary>
        public Object getMessage()
        {
            return Message;
        }
    }
}

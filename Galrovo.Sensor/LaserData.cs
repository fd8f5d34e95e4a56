/*
 * Holds one laser profile frame with its recognized point and draws it into a bitmap for display.
 * ConvertRawDataToBitmap scales the frame's first two columns to fit the bitmap and plots every
 * row in black. It then picks the row whose x lies nearest the recognized point and draws a red
 * cross there. SetPixel drops any coordinate that falls off the image.
 */
using System;
using System.Drawing;
using Galrovo.Algorithm;
using Galrovo.MotionMidware;
using Galrovo.Platform;

namespace Galrovo.Sensor
{
    /// <summary>
    /// 发送到界面显示的一帧激光数据与识别点
    /// </summary>
    public class LaserData
    {
        public AxisType dir;
        public bool isPositive;
        public GrooveType grooveType;
        public AlgLapFuncType algLapFuncType;
        public float[,] frame;
        public Platform.Point point;
        public int ptNum;
        public float centerHeight;
    }

    /// <summary>
    /// 激光帧图像：轮廓为黑色，识别点为红色十字
    /// </summary>
    public class DirectBitmap
    {
        public Bitmap Bitmap { get; private set; }

        public DirectBitmap(int width, int height)
        {
            Bitmap = new Bitmap(width, height);
        }

        public void ConvertRawDataToBitmap(LaserData data)
        {
            int rows = data.frame.GetLength(0);
            float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
            for (int i = 0; i < rows; i++)
            {
                minX = Math.Min(minX, data.frame[i, 0]);
                maxX = Math.Max(maxX, data.frame[i, 0]);
                minY = Math.Min(minY, data.frame[i, 1]);
                maxY = Math.Max(maxY, data.frame[i, 1]);
            }
            // One scale serves both axes so the profile keeps its shape, and the larger span is
            // fitted into the width less 10 pixels a side. The Max with 1 stops a division by zero
            // on a flat or one-row frame. E.g. width 400 with span 100 gives 380 / 100 = 3.8.
            float scale = (Bitmap.Width - 20) / Math.Max(Math.Max(maxX - minX, maxY - minY), 1);

            using (Graphics g = Graphics.FromImage(Bitmap))
            {
                g.Clear(Color.White);
            }
            for (int i = 0; i < rows; i++)
            {
                // Heights grow upward, so y is taken from the bottom edge, keeping the same 10
                // pixel margin.
                SetPixel(10 + (data.frame[i, 0] - minX) * scale, Bitmap.Height - 10 - (data.frame[i, 1] - minY) * scale, Color.Black);
            }

            // A missing point, or one whose id is 0 or below, counts as not recognized, so only
            // the profile is drawn.
            if (rows == 0 || data.point == null || data.point.id <= 0)
            {
                return;
            }
            // 识别点在帧中的横坐标：搭接为扫描方向上的0.1mm值，角接为传感器坐标mm
            float pointX = data.point.x;
            if (data.grooveType == GrooveType.Lap)
            {
                // E.g. a scan along X with point.x 400 and isPositive false gives pointX = -40.
                pointX = ((data.dir == AxisType.X) ? data.point.x : data.point.y) / 10.0f;
                pointX = data.isPositive ? pointX : -pointX;
            }
            // Only a strictly smaller distance replaces the current row, so on a tie the earlier
            // row wins.
            int nearest = 0;
            for (int i = 1; i < rows; i++)
            {
                if (Math.Abs(data.frame[i, 0] - pointX) < Math.Abs(data.frame[nearest, 0] - pointX))
                {
                    nearest = i;
                }
            }
            float px = 10 + (data.frame[nearest, 0] - minX) * scale;
            float py = Bitmap.Height - 10 - (data.frame[nearest, 1] - minY) * scale;
            // d runs from -5 to 5, giving one horizontal and one vertical bar of 11 pixels through
            // the same centre.
            for (int d = -5; d <= 5; d++)
            {
                SetPixel(px + d, py, Color.Red);
                SetPixel(px, py + d, Color.Red);
            }
        }

        private void SetPixel(float x, float y, Color color)
        {
            // The bounds check runs on the float before truncation, so e.g. -0.5 is dropped
            // instead of landing on column 0.
            if (x >= 0 && y >= 0 && x < Bitmap.Width && y < Bitmap.Height)
            {
                Bitmap.SetPixel((int)x, (int)y, color);
            }
        }
    }
}

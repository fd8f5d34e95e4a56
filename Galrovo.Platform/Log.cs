/*
 * Writes debug text to the console and to per-device, timestamped files under Log/<id> in the
 * current directory. Log is a thin front: each instance holds an id that picks one of eight
 * LogNode slots in a static array, so every Log built with the same id shares one node, its on/off
 * switches and its file names. The constructor creates the node and its file names on first use of
 * an id. Ids above 7 make every call return at once. File output starts off and console output
 * starts on until TurnLogOn or TurnConsoleOn change them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;
using Newtonsoft.Json;

namespace Galrovo.Platform
{
    public class Log
    {
        /// <summary>
        /// Shared by all Log instances for the life of the process; the slot index is the id given
        /// to the constructor.
        /// </summary>
        static private LogNode[] myLogNodeArray = new LogNode[8];
        private const int myIdMax = 7;
        private int myId = 0;



        public Log(int id)
        {
            myId = id;
            // Ids 0 to 7 have a slot; for a larger id no node is made, and every method below
            // returns early on the same test.
            if (myId > myIdMax) return;
            // Only the first Log for an id creates its node and file names; later instances with
            // that id reuse them.
            if (myLogNodeArray[myId] == null)
            {
                myLogNodeArray[myId] = new LogNode(myId);
                myLogNodeArray[myId].CreateNewLogFile();
            }
        }

        public void TurnLogOn(bool flag)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].TurnLogOn(flag);
        }

        public void TurnConsoleOn(bool flag)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].TurnConsoleOn(flag);
        }

        /// <summary>
        /// Starts new file names on the shared node, so every Log with this id writes to the new
        /// files from then on.
        /// </summary>
        public void CreateNewLogFile()
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].CreateNewLogFile();
        }


        /// <summary>
        /// Writes the formatted text with no line break, to the file if logging is on and to the
        /// console if console output is on.
        /// </summary>
        public void DBP(string format, params object[] arg)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].DBP(format, arg);
        }


        public void DBP_TimestampLine(string format, params object[] arg)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].DBP_TimeStampLine(format, arg);
        }
        public void DBP_Line(string format, params object[] arg)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].DBP_Line(format, arg);
        }

        public void DBP_Object(object obj)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].DBP_Object(obj);
        }

        /// <summary>
        /// Goes to the _data.csv file beside the current log file and is written whether or not
        /// logging is on.
        /// </summary>
        public void DBP_Data_CSV(float[,] frame)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].DBP_Data_CSV(frame);
        }

        /// <summary>
        /// Appends to data.csv in the current directory, not the per-device log folder, whether or
        /// not logging is on.
        /// </summary>
        public void DBP_Data_CSV(string data)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].DBP_Data_CSV(data);
        }

        public void DBP_TransferData(ushort[] data, int dataNum)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].DBP_TransferData(data, dataNum);
        }

        public void FileClear(int keepFileNum)
        {
            if (myId > myIdMax) return;
            myLogNodeArray[myId].FileClear(keepFileNum);
        }



        private class LogNode
        {
            #region 文件名称规定
            /// <summary>
            /// File writing needs TurnLogOn(true); console echo is on from the start.
            /// </summary>
            private bool myLogOn = false;
            private bool myConsoleOn = true;

            private String myLogFileFullName = "";

            /// <summary>
            /// Empty until CreateNewLogFile runs; the constructor calls it on first use of an id.
            /// </summary>
            private String myLogDataFile = "";

            private int myDevId = 0;

            /// <summary>
            /// 点云数据文件名称
            /// </summary>
            private string dataFileName = "data.csv";

            #endregion
            public LogNode(int devId)
            {
                myDevId = devId;
            }

            public void TurnLogOn(bool flag)
            {
                myLogOn = flag;
            }

            public void TurnConsoleOn(bool flag)
            {
                myConsoleOn = flag;
            }


            /// <summary>
            /// Builds names of the form Log/&lt;id&gt;/yyyyMMdd HHmmss-&lt;ms&gt;.txt plus a
            /// matching _data.csv; milliseconds are not padded, so 7 ms gives -7 and 70 ms gives
            /// -70. Only the folder is created here; the files appear on the first append.
            /// </summary>
            public void CreateNewLogFile()
            {
                DateTime t = System.DateTime.Now;
                myLogFileFullName = Directory.GetCurrentDirectory() + "/" + "Log/" + Convert.ToString(myDevId) + "/";
                if (!Directory.Exists(myLogFileFullName))
                {
                    Directory.CreateDirectory(myLogFileFullName);
                }
                myLogFileFullName = myLogFileFullName
                    + t.Year.ToString() + t.Month.ToString().PadLeft(2, '0') + t.Day.ToString().PadLeft(2, '0') + " "
                    + t.Hour.ToString().PadLeft(2, '0') + t.Minute.ToString().PadLeft(2, '0') + t.Second.ToString().PadLeft(2, '0') + "-"
                    + t.Millisecond.ToString();

                myLogDataFile = myLogFileFullName + "_data.csv";
                myLogFileFullName = myLogFileFullName + ".txt";
            }




            /// <summary>
            /// Opens the file in append mode for each call, which creates it if missing, and closes
            /// it afterwards; any exception is swallowed, so a failed write leaves no trace.
            /// </summary>
            private void WriteLog(String message)
            {
                //试图写文件
                try
                {
                    FileStream fs;
                    fs = new FileStream(myLogFileFullName, FileMode.Append);
                    using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        sw.Write(message);
                        sw.Flush();
                        sw.Close();
                        fs.Close();
                    }
                }
                catch (Exception)
                {
                }
            }


            private void WriteLogLine(String message)
            {
                //试图写文件
                try
                {
                    FileStream fs;
                    fs = new FileStream(myLogFileFullName, FileMode.Append);
                    using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        sw.WriteLine(message);
                        sw.Flush();
                        sw.Close();
                        fs.Close();
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// The timestamp, in yyMMdd HH:mm:ss_fff form, is added to the file line only; the
            /// console gets the bare text.
            /// </summary>
            public void DBP_TimeStampLine(string format, params object[] arg)
            {
                string buf = "";
                // Formatting runs even when both outputs are off, and string.Format throws
                // FormatException for a format string whose braces don't match the arguments.
                buf = string.Format(format, arg);

                if (myLogOn)
                {
                    string st = System.DateTime.Now.ToString("yyMMdd HH:mm:ss_fff");
                    WriteLogLine(st + " " + buf);
                }
                if (myConsoleOn)
                {
                    Console.WriteLine(buf);
                }
            }

            public void DBP(string format, params object[] arg)
            {
                string buf = "";
                buf = string.Format(format, arg);

                if (myLogOn)
                {
                    WriteLog(buf);
                }
                if (myConsoleOn)
                {
                    Console.Write(buf);
                }
            }


            public void DBP_Line(string format, params object[] arg)
            {
                string buf = "";
                buf = string.Format(format, arg);

                if (myLogOn)
                {
                    WriteLogLine(buf);
                }
                if (myConsoleOn)
                {
                    Console.WriteLine(buf);
                }
            }

            /// <summary>
            /// Serializes the object to JSON with Newtonsoft.Json and writes it as one line.
            /// </summary>
            public void DBP_Object(object obj)
            {
                String dataString = JsonConvert.SerializeObject(obj);

                if (myLogOn)
                {
                    WriteLogLine(dataString);
                }
                if (myConsoleOn)
                {
                    Console.WriteLine(dataString);
                }
            }


            /// <summary>
            /// 原始点云写入到CSV文件 
            /// </summary>
            /// <param name="frame">基管点云数据</param>
            public void DBP_Data_CSV(float[,] frame)
            {
                // 点云帧列数 = 水平方向（Y轴方向)
                // 点云帧行数 = 垂直方向（升降轴方向)
                int rows = frame.GetLength(0);

                //试图写文件
                try
                {
                    if (!File.Exists(myLogDataFile))
                    {
                        File.Create(myLogDataFile).Close();
                    }
                    FileStream fs;
                    fs = new FileStream(myLogDataFile, FileMode.Append);
                    using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        // Each row becomes "column0,column1"; any further columns are not written,
                        // and a frame with fewer than two columns throws inside the try and stops
                        // the write silently.
                        for (int row = 0; row < rows; row++)
                        {
                            sw.WriteLine(frame[row, 0].ToString() + "," + frame[row, 1].ToString());
                        }
                        sw.Close();
                        fs.Close();
                    }

                }
                catch (Exception)
                {
                }
            }


            public void DBP_Data_CSV(string data)
            {
                String myDataFile = Directory.GetCurrentDirectory() + "/" + dataFileName;
                //试图写文件
                try
                {
                    if (!File.Exists(myDataFile))
                    {
                        File.Create(myDataFile).Close();
                    }
                    FileStream fs;
                    fs = new FileStream(myDataFile, FileMode.Append);
                    using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        sw.WriteLine(data);
                        sw.Close();
                        fs.Close();
                    }

                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Builds a table of the first dataNum values, each as [index]-value with a 4-digit
            /// 1-based index and the value zero-padded to 4 digits, with a line break after every
            /// tenth entry; for dataNum 12, entries 1 to 10 fill one line and 11 to 12 the next.
            /// </summary>
            public void DBP_TransferData(ushort[] data, int dataNum)
            {
                int i;
                string str = "\r\n";
                for (i = 0; i < dataNum; i++)
                {
                    str += string.Format("[{0:D4}]-{1}, ", i + 1, data[i].ToString().PadLeft(4, '0'));
                    if (i != 0 && ((i + 1) % 10 == 0))
                    {
                        str += "\r\n";
                    }
                }
                str += "\r\n";
                // Passed as the format with no arguments; the built text holds no braces, so
                // formatting leaves it as it is and it goes out under the same switches as DBP.
                DBP(str);
            }

            /// <summary>
            /// Keeps the newest keepFileNum files in this device's log folder and deletes the rest,
            /// counting .txt and .csv files alike; with keepFileNum 3 and five files, the two
            /// oldest go, and a value of 0 or less deletes all. Progress always goes to the
            /// console, whatever the console switch says.
            /// </summary>
            public void FileClear(int keepFileNum)
            {
                string path = Directory.GetCurrentDirectory() + "/" + "Log/" + Convert.ToString(myDevId) + "/";

                if (!Directory.Exists(path))
                {
                    return;
                }

                int i = 0;
                int DelCount = 0;
                DirectoryInfo folder = new DirectoryInfo(path);
                FileInfo[] files = folder.GetFiles();
                FileComparer c = new FileComparer();
                // The comparer puts the newest creation time first, so the kept files are indices
                // 0 to keepFileNum - 1.
                Array.Sort(files, c);
                /************调试，显示排序的文件****/
                Console.WriteLine(path);
                int count = files.Length;
                Console.WriteLine(count);
                for (i = 0; i < count; i++)
                {
                    Console.WriteLine(files[i].Name);
                    if (i < keepFileNum)

                    {
                        Console.WriteLine("编号" + i.ToString().PadLeft(3, '0') + ", 创建时间：" + files[i].CreationTime.ToString());

                    }
                    else
                    {

                        File.Delete(files[i].FullName);
                        DelCount++;
                        Console.WriteLine("[已删除] - 编号" + i.ToString().PadLeft(3, '0') + ", 创建时间：" + files[i].CreationTime.ToString());
                    }
                }
            }

            /// <summary>
            /// Orders by creation time, newest first, by comparing the second file against the
            /// first; it expects FileInfo items only.
            /// </summary>
            private class FileComparer : IComparer
            {
                int IComparer.Compare(object x, object y)
                {
                    FileInfo file1 = x as FileInfo;
                    FileInfo file2 = y as FileInfo;
                    return file2.CreationTime.CompareTo(file1.CreationTime);
                }
            }

        }


    }

}

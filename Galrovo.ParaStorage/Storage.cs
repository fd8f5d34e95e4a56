/*
 * Keeps one device's parameters in JSON files in the working directory, with the device number
 * appended to each file name, plus one shared type-definition file. Two trees are loaded lazily
 * and cached. _workParams holds the entry with "HeadNo" and the "WorkPose" list. _wpGroupParams
 * holds groups keyed by "WpGroupID", each with a "WP" list of workpieces keyed by "WPNo". Each
 * workpiece has nested lists "PathCP", "Pt", "Edge", "Path" and "ScanNode". Load methods hand back
 * the live dictionaries inside the cache, and save and delete methods change the cache in place
 * and then rewrite the whole file. Hand-eye data and the type definition are read and written
 * straight to disk with no cache, and the static backup copies every .json file into a dated .bak
 * in a backup folder.
 */
using Galrovo.Platform;
using MathNet.Numerics.LinearAlgebra.Double;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Galrovo.ParaStorage
{
    /// <summary>
    /// 写入和保存工件参数
    /// </summary>
    public class Storage
    {
        /// <summary>
        /// Device number. The constructor appends it to every per-device file name and passes it to
        /// the Log instance.
        /// </summary>
        public Int32 _devID;

        /// <summary>
        /// Prefix of the hand-eye calibration data file. The constructor joins it with the device
        /// number and FileEnd.
        /// </summary>
        public static string HandEyeDataFileHead = "./HandEyeData";
        public static string FileEnd = ".json";
        /// <summary>
        /// Backup folder, relative to the working directory. backup copies files into it and then
        /// prunes it by age.
        /// </summary>
        const string BackupFolder = "./ParamBK";
        /// <summary>
        /// Carries no device suffix, so every Storage instance reads and writes this same file.
        /// </summary>
        const string CommonParamFile = "./CommonParam.json";
        /// <summary>
        /// These initial values are placeholders. The constructor always replaces them with
        /// device-suffixed names ending in ".json".
        /// </summary>
        string WorkParameterFile = "./WorkParam";  //工件参数存储文件
        string WorkpieceParameterFile = "./WorkpieceParam";  //工件参数存储文件
        string HandEyeMatrixFile = "./HandEyeMatrix.json";  // 手眼转换矩阵文件
        /// <summary>
        /// Left empty here and filled in by the constructor.
        /// </summary>
        string HandEyeDataFile = "";  //手眼标定数据文件

        /// <summary>
        /// Cached content of the work-parameter file. It stays null until first use; ReadBasicPara
        /// then sets it to the parsed list, or to an empty list on any failure. The pose methods
        /// only use the entry at index 0, while LoadBasicParam looks for the first entry that has
        /// "HeadNo".
        /// </summary>
        List<Dictionary<string, object>> _workParams;
        /// <summary>
        /// Cached group tree from the workpiece file. ReadWorkpieceParams converts every nested
        /// list in it to List&lt;Dictionary&lt;string, object&gt;&gt;, which the casts in the
        /// lookup methods depend on.
        /// </summary>
        List<Dictionary<string, object>> _wpGroupParams;  //工件参数组

        Log log;

        /// <summary>
        /// 存储区初始化
        /// </summary>
        internal Storage(Int32 devID)
        {
            // Only the file names are fixed here. Nothing is read until a method finds a cache
            // still null.
            _devID = devID;

            // For devID 3 this gives "./WorkParam3.json". The next two lines follow the same
            // pattern.
            WorkParameterFile = "./WorkParam" + devID.ToString() + ".json";  //工件参数存储文件
            WorkpieceParameterFile = "./WorkpieceParam" + devID.ToString() + ".json";  //工件参数存储文件
            HandEyeMatrixFile = "./HandEyeMatrix" + devID.ToString() + ".json";  // 手眼转换矩阵文件
            // For devID 3 this gives "./HandEyeData3.json".
            HandEyeDataFile = HandEyeDataFileHead + devID.ToString() + FileEnd;

            log = new Log(devID);
        }

        /// <summary>
        /// 获取当前最大的工位编号
        /// </summary>
        /// <returns></returns>
        public Int32 GetCurrentMaxWorkPoseID()
        {
            // Starts at 0, so an empty pose list, or one with only negative IDs, returns 0.
            int maxID = 0;
            // When _workParams has no entry, this call adds an empty entry in memory. Nothing is
            // written to disk.
            List<Dictionary<string, object>> poses = LoadWorkPoses();
            for (int i = 0; i < poses.Count; i++)
            {
                Dictionary<string, object> pose = poses[i];
                // Parsing the text form accepts both the Int64 that Json.NET produces for integers
                // read from file and an Int32 put in by code. A pose without "WorkPoseID" throws
                // KeyNotFoundException.
                int poseID = int.Parse(pose["WorkPoseID"].ToString());
                if (poseID > maxID)
                {
                    maxID = poseID;
                }
            }
            return maxID;
        }

        /// <summary>
        /// 删除文件夹中超过保存时限的文件
        /// </summary>
        public static void DeleteOldFiles(string dir, Int32 days)
        {
            try
            {
                // A missing folder, or a retention of less than one day, leaves everything in
                // place.
                if (!Directory.Exists(dir) || days < 1)
                    return;
                DateTime Today = DateTime.Now;
                // The filter keeps files only, so subfolders are never deleted.
                foreach (var path in Directory.GetFileSystemEntries(dir).Where(f => File.Exists(f)))
                {
                    string fileName = System.IO.Path.GetFileName(path);
                    DateTime fileCreationTime = File.GetCreationTime(path);
                    // Age is measured from the creation time, not the last write time.
                    var diffTicks = Today.Ticks - fileCreationTime.Ticks;
                    TimeSpan ts = new TimeSpan(diffTicks);
                    // Only names longer than 20 characters are eligible. A backup named after
                    // "a.json" gets "_" plus 12 timestamp digits plus ".bak" appended, which gives
                    // 6 + 13 + 4 = 23 characters.
                    if (fileName.Length > 20)
                    {
                        // The comparison is strict. With days = 7, a file 7.5 days old is deleted
                        // and a file 6.9 days old is kept.
                        if (ts.TotalDays > days)
                        {
                            // An exception on any file ends the pass without a report. Files
                            // already deleted stay deleted.
                            File.Delete(path);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// 备份保存文件
        /// </summary>
        static public void backup()
        {
            try
            {
                string backupFolder = BackupFolder;
                // Retention in days, passed to DeleteOldFiles after copying.
                int maxDay = 7;  // max backup days
                if (!Directory.Exists(backupFolder))
                {
                    // Created on demand, so the first backup also works when the folder is
                    // missing.
                    Directory.CreateDirectory(backupFolder);
                }
                DateTime Today = DateTime.Now;
                // Only top-level files in the current working directory are scanned. The backup
                // folder itself is a directory and is excluded.
                foreach (var path in Directory.GetFileSystemEntries("./").Where(f => File.Exists(f)))
                {
                    string fileName = System.IO.Path.GetFileName(path);
                    DateTime fileLastWriteTime = File.GetLastWriteTime(path);
                    string src = System.IO.Path.GetFullPath(path);
                    // Every .json file is copied, not just this device's. That includes the shared
                    // common-parameter file and the files of other devices.
                    if (fileName.EndsWith(".json"))
                    {
                        // The target name keeps the original name, including ".json", and adds a
                        // seconds-resolution timestamp and ".bak". For example "WorkParam1.json"
                        // becomes "WorkParam1.json_yyMMddHHmmss.bak" inside the backup folder.
                        string target = backupFolder + "/" + fileName + DateTime.Now.ToString("_yyMMddHHmmss") + ".bak";
                        File.Copy(src, target);
                    }
                }
                //只保留最近几日的备份
                DeleteOldFiles(backupFolder, maxDay);
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// 从备份文件中恢复参数
        /// </summary>
        public void restore()
        {

        }


        #region 手眼转换矩阵

        /// <summary>
        /// 保存手眼转换矩阵
        /// </summary>
        /// <param name="Ts"></param>
        /// <param name="Rs"></param>
        public void SaveHandEyeMatrix(DenseMatrix Ts, DenseMatrix Rs, Int32 method, string dataItems)
        {
            // The method number and the data-item string are stored next to the matrix.
            // LoadHandEyeMatrix returns them to the caller.
            Dictionary<string, object> matrix = new Dictionary<string, object>();
            matrix["HEMethod"] = method;
            matrix["HEDataItem"] = dataItems;
            // Twelve numbers: the 3x3 rotation column by column, then the first column of the
            // translation. Rs[1,0] goes to index 1 and Rs[0,1] to index 3. LoadHandEyeMatrix reads
            // this exact layout back, so both must change together. Ts needs at least 3 rows and
            // Rs at least 3x3.
            double[] data = new double[]
            {
                Rs[0,0],Rs[1,0],Rs[2,0],
                Rs[0,1],Rs[1,1],Rs[2,1],
                Rs[0,2],Rs[1,2],Rs[2,2],
                Ts[0,0],Ts[1,0],Ts[2,0]
            };
            matrix["HEMatrix"] = data;

            // File.CreateText replaces any existing file completely, so the previous matrix is not
            // kept.
            using (StreamWriter file = File.CreateText(HandEyeMatrixFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, matrix);
            }
        }

        /// <summary>
        /// Reads the work-parameter file into _workParams. Every load, save and delete of work
        /// parameters calls it first while the cache is null.
        /// </summary>
        void ReadBasicPara()
        {
            try
            {
                // A missing file throws here and ends up in the catch. The same happens with bad
                // JSON.
                using (StreamReader sr = File.OpenText(WorkParameterFile))
                {
                    JsonSerializer js = new JsonSerializer();
                    // A file holding just "null" yields null. The foreach below then throws, and
                    // the catch replaces the result with an empty list.
                    _workParams = (List<Dictionary<string, object>>)js.Deserialize(sr, typeof(List<Dictionary<string, object>>));

                    foreach (var workPara in _workParams)
                    {
                        if (workPara.ContainsKey("WorkPose"))
                        {
                            // Json.NET leaves nested arrays inside Dictionary<string, object> as
                            // JArray. The serialize and deserialize round trip turns "WorkPose"
                            // into a real List<Dictionary<string, object>>, so the casts in
                            // LoadWorkPoses and LoadWorkPose succeed.
                            string poseStringdata = JsonConvert.SerializeObject(workPara["WorkPose"]);
                            List<Dictionary<string, object>> workPoses = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(poseStringdata);
                            workPara["WorkPose"] = workPoses;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.DBP("没有找到参数文件，创建默认参数!" + ex.Message);

                // An empty list is not written back. A later save, however, writes only what the
                // cache holds, which replaces a file that could not be read.
                _workParams = new List<Dictionary<string, object>>();
            }
        }

        /// <summary>
        /// 获取手眼转换矩阵
        /// </summary>
        /// <param name="Ts"></param>
        /// <param name="Rs"></param>
        /// <returns>True:找到转换矩阵</returns>
        public bool LoadHandEyeMatrix(ref DenseMatrix Ts, ref DenseMatrix Rs, ref Int32 method, ref string dataItems)
        {
            // When the file is missing, both matrices are reset to zero-filled shapes of 3x1 and
            // 3x3. method and dataItems keep the values the caller passed in.
            if (!File.Exists(HandEyeMatrixFile))
            {
                Ts = new DenseMatrix(3, 1);
                Rs = new DenseMatrix(3, 3);
                log.DBP("Matrix file" + HandEyeMatrixFile + " does not exist!");
                return false;
            }
            
            // Unlike the other readers, this path has no catch. Bad JSON, or a file without
            // "HEMatrix", throws to the caller.
            using (StreamReader sr = File.OpenText(HandEyeMatrixFile))
            {
                JsonSerializer js = new JsonSerializer();
                var matrix = (Dictionary<string, object>)js.Deserialize(sr, typeof(Dictionary<string, object>));
                // Defaults to method 1 when the file has no "HEMethod" key.
                method = !matrix.ContainsKey("HEMethod") ? 1 : int.Parse(matrix["HEMethod"].ToString());
                dataItems = !matrix.ContainsKey("HEDataItem") ? "" : matrix["HEDataItem"].ToString();
                string matrixStringdata = JsonConvert.SerializeObject(matrix["HEMatrix"]);

                // The JArray round trip gives a plain double array. It is null only when
                // "HEMatrix" holds JSON null, and in that case the method returns false.
                var data = JsonConvert.DeserializeObject<double[]>(matrixStringdata);
                if (data == null) return false;
                // Indices 9 to 11 form the 3x1 translation column, matching the last three values
                // written by SaveHandEyeMatrix.
                Ts = DenseMatrix.OfArray(new double[,]
                {
                    { data[9]},
                    { data[10]},
                    { data[11]}
                });
                // Row i reads data[i], data[i+3] and data[i+6], undoing the column-by-column
                // layout. Rs[1,2] comes from data[7], the index where SaveHandEyeMatrix put
                // Rs[1,2].
                Rs = DenseMatrix.OfArray(new double[,]
                {
                    { data[0],data[3],data[6] },
                    { data[1],data[4],data[7] },
                    { data[2],data[5],data[8] },
                });
                log.DBP("Load HandEye Matrix, Ts:" + Ts.ToString() + ", Rs:" + Rs.ToString());
                return true;
            }
        }

        #endregion

        /// <summary>
        /// 读取工件参数定义
        /// </summary>
        /// <returns></returns>
        public WPTypeDefine LoadWPTypeDefine()
        {
            try
            {
                // Reads the shared file without a device suffix, so every device sees the same
                // definition.
                using (StreamReader sr = File.OpenText(CommonParamFile))
                {
                    JsonSerializer js = new JsonSerializer();
                    return (WPTypeDefine)js.Deserialize(sr, typeof(WPTypeDefine));
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the method falls through to return null. Callers must
                // handle null.
                log.DBP("LoadHandEyeData Error:" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 读取手眼标定原始数据
        /// </summary>
        /// <returns></returns>
        public List<HandEyeData> LoadHandEyeData()
        {
            // Starts with an empty list, so a missing or unreadable file returns an empty list
            // instead of null.
            List<HandEyeData> data = new List<HandEyeData>();
            try
            {
                using (StreamReader sr = File.OpenText(HandEyeDataFile))
                {
                    JsonSerializer js = new JsonSerializer();
                    // A file that holds JSON null makes this assignment null, and that null is
                    // returned.
                    data = (List<HandEyeData>)js.Deserialize(sr, typeof(List<HandEyeData>));
                }
            }
            catch (Exception ex)
            {
                log.DBP("LoadHandEyeData Error:" + ex.Message);
            }
            return data;
        }

        /// <summary>
        /// 保存手眼标定原始数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SaveHandEyeData(List<HandEyeData> data)
        {
            // Overwrites the whole calibration file. I/O exceptions are not caught, so when this
            // returns it returns true.
            using (StreamWriter file = File.CreateText(HandEyeDataFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, data);
            }
            return true;
        }

        public bool SaveWpDefine(WPTypeDefine wpDefine)
        {
            // Writes the shared file that every device reads through LoadWPTypeDefine.
            using (StreamWriter file = File.CreateText(CommonParamFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, wpDefine);
            }
            return true;
        }

        public void refreshData()
        {
            // Rereads both files from disk, which discards unsaved in-memory changes. Dictionaries
            // that callers got earlier are no longer part of the new cache.
            ReadBasicPara();
            ReadWorkpieceParams();
        }


        /// <summary>
        /// Reads the workpiece file into _wpGroupParams. Every workpiece method calls it first
        /// while the cache is null.
        /// </summary>
        void ReadWorkpieceParams()
        {
            try
            {
                using (StreamReader sr = File.OpenText(WorkpieceParameterFile))
                {
                    JsonSerializer js = new JsonSerializer();
                    // Returns null for a file that holds JSON null. The foreach then throws, and
                    // the catch installs an empty list.
                    _wpGroupParams = (List<Dictionary<string, object>>)js.Deserialize(sr, typeof(List<Dictionary<string, object>>));

                    foreach (var groupParams in _wpGroupParams)
                    {
                        if (groupParams.ContainsKey("WP"))
                        {
                            // Turns the group's "WP" JArray into a typed list, so the casts in
                            // every lookup method work.
                            string wpStringdata = JsonConvert.SerializeObject(groupParams["WP"]);
                            List<Dictionary<string, object>> workpieceParam = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(wpStringdata);
                            groupParams["WP"] = workpieceParam;

                            foreach (var wp in workpieceParam)
                            {
                                // Each nested list of a workpiece gets the same JArray-to-list
                                // conversion. A key left unconverted would make the matching Load
                                // or Save cast throw InvalidCastException.
                                if (wp.ContainsKey("PathCP"))
                                {
                                    string data = JsonConvert.SerializeObject(wp["PathCP"]);
                                    List<Dictionary<string, object>> pathcps = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data);
                                    wp["PathCP"] = pathcps;
                                }
                                if (wp.ContainsKey("Pt"))
                                {
                                    string data = JsonConvert.SerializeObject(wp["Pt"]);
                                    List<Dictionary<string, object>> weldPoints = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data);
                                    wp["Pt"] = weldPoints;
                                }
                                if (wp.ContainsKey("Edge"))
                                {
                                    string data = JsonConvert.SerializeObject(wp["Edge"]);
                                    List<Dictionary<string, object>> edges = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data);
                                    wp["Edge"] = edges;
                                }
                                if (wp.ContainsKey("Path"))
                                {
                                    string data = JsonConvert.SerializeObject(wp["Path"]);
                                    List<Dictionary<string, object>> paths = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data);
                                    wp["Path"] = paths;
                                }
                                if (wp.ContainsKey("ScanNode"))
                                {
                                    string data = JsonConvert.SerializeObject(wp["ScanNode"]);
                                    List<Dictionary<string, object>> nodes = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data);
                                    // Scan nodes hold one more level, "RecogPts", which is
                                    // converted node by node before the list is stored back.
                                    foreach (var node in nodes)
                                    {
                                        if (node.ContainsKey("RecogPts"))
                                        {
                                            string data1 = JsonConvert.SerializeObject(node["RecogPts"]);
                                            List<Dictionary<string, object>> recogpoints = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data1);
                                            node["RecogPts"] = recogpoints;
                                        }
                                    }
                                    wp["ScanNode"] = nodes;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.DBP("没有找到参数文件，创建默认参数!");
                // On any read or parse failure the cache starts empty. The next save then writes a
                // file that holds only what was added after this point.
                _wpGroupParams = new List<Dictionary<string, object>>();
            }
        }

        /// <summary>
        /// 读取整体参数
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> LoadBasicParam()
        {
            // Loads the cache on first use. Later calls reuse it until refreshData.
            if (_workParams == null)
            {
                ReadBasicPara();
            }
            // Returns the first entry that has "HeadNo", as a live reference. Changes to it are
            // written by SaveBasicParam. Returns null when no entry has that key.
            foreach (var workPara in _workParams)
            {
                if (workPara.ContainsKey("HeadNo"))
                {
                    return workPara;
                }
            }
            return null;
        }

        /// <summary>
        /// 读取全部跟踪常数
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> LoadAllCPs(Int32 groupID, Int32 wpID)
        {
            // Loads the group tree on first use, the same lazy step every workpiece method starts
            // with.
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // Walks group, then workpiece, then key, and returns the first hit. Groups or
            // workpieces that share an ID are all searched until one has the key.
            foreach (var groupParams in _wpGroupParams)
            {
                // IDs are compared by parsing their text form, so a stored Int64 5, an Int32 5 or
                // the string "5" all match 5. A group without "WP" is skipped.
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if (wpParam.ContainsKey("PathCP"))
                            {
                                // Returns the live list. Adding to it or removing from it changes
                                // the cache, but the file is only rewritten by a later save.
                                return (List<Dictionary<string, object>>)wpParam["PathCP"];
                            }
                        }
                    }
                }
            }
            // Null covers a missing group, a missing workpiece and a missing "PathCP" key alike,
            // so the caller cannot tell which one was absent.
            return null;
        }

        /// <summary>
        /// 读取全部扫描节点
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> LoadAllScanNodes(Int32 groupID, Int32 wpID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // Same group and workpiece walk as LoadAllCPs, ending at the "ScanNode" list.
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if(wpParam.ContainsKey("ScanNode"))
                            {
                                return (List<Dictionary<string, object>>)wpParam["ScanNode"];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 读取全部焊点数据
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> LoadAllWeldPoints(Int32 groupID, Int32 wpID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // Same walk, ending at the "Pt" list, which is keyed by "PtID" in the point methods.
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if (wpParam.ContainsKey("Pt"))
                            {
                                return (List<Dictionary<string, object>>)wpParam["Pt"];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 读取全部焊缝段数据
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> LoadAllWeldEdges(Int32 groupID, Int32 wpID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // Same walk, ending at the "Edge" list. GetWPCube uses this list to find the
            // endpoints.
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if (wpParam.ContainsKey("Edge"))
                            {
                                return (List<Dictionary<string, object>>)wpParam["Edge"];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 读取全部焊缝数据
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> LoadAllWeldPaths(Int32 groupID, Int32 wpID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // Same walk, ending at the "Path" list, whose entries are keyed by "PathId".
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if(wpParam.ContainsKey("Path"))
                            {
                                return (List<Dictionary<string, object>>)wpParam["Path"];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 加载扫描点
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> LoadScanNode(Int32 groupID, Int32 workpieceNo, Int32 nodeID)
        {
            // Loads the cache on first use, then walks group, workpiece and scan node.
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == workpieceNo)
                        {
                            if (wpParam.ContainsKey("ScanNode"))
                            {
                                var scanNodes = (List<Dictionary<string, object>>)wpParam["ScanNode"];
                                foreach (var node in scanNodes)
                                {
                                    // Every node in the list must carry "ScanNodeID". A node
                                    // without it throws KeyNotFoundException before any later node
                                    // is checked.
                                    int pID = int.Parse(node["ScanNodeID"].ToString());
                                    if (pID == nodeID)
                                    {
                                        // Returns the live node dictionary. Edits to it reach the
                                        // file on the next save of the group tree.
                                        return node;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 保存扫描节点
        /// </summary>
        public bool SaveScanNode(Int32 groupID, Int32 workpieceNo, Dictionary<string, object> node)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // bworkGroup records that something is to be written. bWorkpiece records that the
            // node's ID already exists in the list.
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == workpieceNo)
                        {
                            if (wpParam.ContainsKey("ScanNode"))
                            {
                                var scanNode = (List<Dictionary<string, object>>)wpParam["ScanNode"];
                                foreach (var nde in scanNode)
                                {
                                    int pID = int.Parse(nde["ScanNodeID"].ToString());
                                    // The new node must carry "ScanNodeID". Both sides are parsed
                                    // from text, so Int64 and Int32 IDs compare equal.
                                    if (pID == int.Parse(node["ScanNodeID"].ToString()))
                                    {
                                        bworkGroup = true;
                                        bWorkpiece = true;
                                        break;
                                    }
                                }
                                // An existing node with the same ID is not replaced. The file is
                                // still rewritten below, which saves any changes already made in
                                // place to that node.
                                if (!bWorkpiece)
                                {
                                    scanNode.Add(node);
                                    bworkGroup = true;
                                }
                            }
                            else
                            {
                                // A workpiece with no scan nodes yet gets a new list that holds
                                // this node.
                                var scanNode = new List<Dictionary<string, object>>();
                                scanNode.Add(node);
                                wpParam["ScanNode"] = scanNode;
                                bworkGroup = true;
                            }
                        }
                    }
                }
            }
            // Rewrites the whole group file when a matching workpiece was found. Returns false,
            // without writing, when no group and workpiece matched.
            if (bworkGroup)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 在工件下删除扫描节点
        /// </summary>
        public bool DeleteScanNode(Int32 groupID, Int32 wpID, Int32 snodeID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if (wpParam.ContainsKey("ScanNode"))
                            {
                                var scanNodes = (List<Dictionary<string, object>>)wpParam["ScanNode"];
                                // Removing during foreach is only possible because of the break
                                // that follows. Going on after Remove would throw
                                // InvalidOperationException.
                                foreach (var node in scanNodes)
                                {
                                    int pID = int.Parse(node["ScanNodeID"].ToString());
                                    if (pID == snodeID)
                                    {
                                        bWorkpiece = true;
                                        bworkGroup = true;
                                        scanNodes.Remove(node);
                                        break;
                                    }
                                }
                                // A matching workpiece whose nodes do not include the ID ends the
                                // call with false, without writing anything.
                                if (!bWorkpiece)
                                {
                                    return false;
                                }
                            }
                            
                        }
                    }
                }
            }
            // Writes only when a node was actually removed. A workpiece without a "ScanNode" key
            // leaves the flag false.
            if (bworkGroup)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 加载焊点
        /// </summary>
        /// <param name="pointID"></param>
        /// <returns></returns>
        public Dictionary<string, object> LoadWeldPoint(Int32 groupID, Int32 wpID, Int32 pointID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if (wpParam.ContainsKey("Pt"))
                            {
                                // Points are matched by "PtID". GetWPCube calls this once for each
                                // edge endpoint.
                                var weldPoints = (List<Dictionary<string, object>>)wpParam["Pt"];
                                foreach (var point in weldPoints)
                                {
                                    // Every point in the list must have "PtID", or this throws
                                    // KeyNotFoundException.
                                    int pID = int.Parse(point["PtID"].ToString());
                                    if (pID == pointID)
                                    {
                                        return point;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 保存焊点
        /// </summary>
        public bool SaveWeldPoint(Int32 groupID, Int32 wpID, Dictionary<string, object> weldPoint)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // bWorkpiece marks that the point's ID is already present. bworkGroup marks that a
            // matching workpiece was found, so the file must be written.
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if (wpParam.ContainsKey("Pt"))
                            {
                                var points = (List<Dictionary<string, object>>)wpParam["Pt"];
                                foreach(var pt in points)
                                {
                                    int pID = int.Parse(pt["PtID"].ToString());
                                    // The incoming point must carry "PtID". Both sides are
                                    // compared as parsed integers.
                                    if (pID == int.Parse(weldPoint["PtID"].ToString()))
                                    {
                                        bWorkpiece = true;
                                        bworkGroup = true;
                                    }
                                }
                                // A point whose ID is already present is not added a second time,
                                // and the existing one is not replaced.
                                if (!bWorkpiece)
                                {
                                    points.Add(weldPoint);
                                    bworkGroup = true;
                                }
                            }
                            else
                            {
                                // A workpiece without points gets a new "Pt" list holding this
                                // point.
                                var weldPoints = new List<Dictionary<string, object>>();
                                weldPoints.Add(weldPoint);
                                wpParam["Pt"] = weldPoints;
                                bworkGroup = true;
                            }
                        }
                    }
                }
            }
            // Rewrites the group file. Returns false only when no matching workpiece was found.
            if (bworkGroup)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 在工件下删除焊点
        /// </summary>
        /// <param name="pointID"></param>
        public bool DeleteWeldPoint(Int32 groupID, Int32 wpID, Int32 pointID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        // Workpieces that have no "Pt" list are skipped by this test, and the call
                        // can then end with false.
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID && wpParam.ContainsKey("Pt"))
                        {

                            var weldPoints = (List<Dictionary<string, object>>)wpParam["Pt"];
                            foreach (var point in weldPoints)
                            {
                                int pID = int.Parse(point["PtID"].ToString());
                                if (pID == pointID)
                                {
                                    bWorkpiece = true;
                                    bworkGroup = true;
                                    // Remove followed right away by break, so the foreach never
                                    // steps past the changed list.
                                    weldPoints.Remove(point);
                                    break;
                                }
                            }
                            // A workpiece whose points lack the ID returns false, and nothing is
                            // written.
                            if (!bWorkpiece)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            if (bworkGroup)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 保存焊缝段
        /// </summary>
        public bool SaveWeldEdge(Int32 groupID, Int32 workpieceNo, Dictionary<string, object> edge)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == workpieceNo)
                        {
                            if (wpParam.ContainsKey("Edge"))
                            {
                                var edges = (List<Dictionary<string, object>>)wpParam["Edge"];
                                foreach (var e in edges)
                                {
                                    // Edge IDs are matched by their text form. A stored Int64 5
                                    // and a passed Int32 5 both give "5", but "05" and 5 do not
                                    // match.
                                    if (edge["EdgeID"].ToString() == e["EdgeID"].ToString())
                                    {
                                        bWorkpiece = true;
                                        bworkGroup = true;
                                        break;
                                    }
                                }
                                // An existing edge with the same ID is kept as it is, and the new
                                // dictionary is dropped.
                                if (!bWorkpiece)
                                {
                                    edges.Add(edge);
                                    bworkGroup = true;
                                }
                            }
                            else
                            {
                                // First edge of a workpiece: a new "Edge" list is created with
                                // this edge in it.
                                var edges = new List<Dictionary<string, object>>();
                                edges.Add(edge);
                                wpParam["Edge"] = edges;
                                bworkGroup = true;
                            }
                        }
                    }
                }
            }
            // Writes the group file whenever a matching workpiece was found, whether or not the
            // edge was added.
            if (bworkGroup)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 工件路径删除焊缝
        /// </summary>
        public bool DeleteWeldEdge(Int32 groupID, Int32 wpID, Int32 edgeID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            if (wpParam.ContainsKey("Edge"))
                            {
                                var edges = (List<Dictionary<string, object>>)wpParam["Edge"];
                                foreach (var edge in edges)
                                {
                                    // Every edge must have "EdgeID" in a form int.Parse accepts.
                                    int pID = int.Parse(edge["EdgeID"].ToString());
                                    if (pID == edgeID)
                                    {
                                        bWorkpiece = true;
                                        bworkGroup = true;
                                        // Only the first edge with the ID is removed. Duplicates
                                        // after it stay.
                                        edges.Remove(edge);
                                        break;
                                    }
                                }
                                // A workpiece with an "Edge" list that lacks this ID returns false
                                // without writing.
                                if (!bWorkpiece)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            if (bworkGroup)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 保存焊缝
        /// </summary>
        /// <returns></returns>
        public bool SaveWeldPath(Int32 groupID, Int32 workpieceNo, Dictionary<string, object> path)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // In this method the save below depends on bWorkpiece. It is set both when the path ID
            // is found and when the path is appended.
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == workpieceNo)
                        {
                            if (wpParam.ContainsKey("Path"))
                            {
                                var weldPaths = (List<Dictionary<string, object>>)wpParam["Path"];
                                foreach (var p in weldPaths)
                                {
                                    // Paths are keyed by "PathId" with a lower-case "d", the same
                                    // key used in the "PathCP" entries.
                                    int pID = int.Parse(p["PathId"].ToString());
                                    if (pID == int.Parse(path["PathId"].ToString()))
                                    {
                                        bWorkpiece = true;
                                        bworkGroup = true;
                                        break;
                                    }
                                }
                                // A path is appended only when no entry with its ID was found in
                                // this list, so existing paths are not replaced.
                                if (!bworkGroup)
                                {
                                    weldPaths.Add(path);
                                    bWorkpiece = true;
                                }
                            }
                            else
                            {
                                // A workpiece without paths gets a new "Path" list that holds this
                                // path.
                                var weldPaths = new List<Dictionary<string, object>>();
                                weldPaths.Add(path);
                                wpParam["Path"] = weldPaths;
                                bWorkpiece = true;
                            }
                        }
                    }
                }
            }
            // Rewrites the group file when a matching workpiece was found. Otherwise returns
            // false.
            if (bWorkpiece)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 焊接工件下删除路径
        /// </summary>
        public bool DeleteWeldPath(Int32 groupID, Int32 wpID, Int32 pathID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        // Workpieces without a "Path" list do not match, which leads to false with
                        // nothing written.
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID && wpParam.ContainsKey("Path"))
                        {

                            var paths = (List<Dictionary<string, object>>)wpParam["Path"];
                            foreach (var path in paths)
                            {
                                int pID = int.Parse(path["PathId"].ToString());
                                if (pID == pathID)
                                {
                                    bWorkpiece = true;
                                    bworkGroup = true;
                                    // Remove directly followed by break keeps the foreach from
                                    // touching the changed list.
                                    paths.Remove(path);
                                    break;
                                }
                            }
                            // An unknown path ID returns false without writing.
                            if (!bWorkpiece)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            if (bworkGroup)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 焊接工件下删除路径和跟踪常数
        /// </summary>
        public bool DeleteWeldPathAndCP(Int32 groupID, Int32 wpID, Int32 pathID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID && wpParam.ContainsKey("Path"))
                        {
                            // First removes the path with the given ID from the workpiece's "Path"
                            // list.
                            var paths = (List<Dictionary<string, object>>)wpParam["Path"];
                            foreach (var path in paths)
                            {
                                int pID = int.Parse(path["PathId"].ToString());
                                if (pID == pathID)
                                {
                                    bWorkpiece = true;
                                    bworkGroup = true;
                                    paths.Remove(path);
                                    break;
                                }
                            }
                            // When the path is not found, the call returns false and the tracking
                            // constants stay as they are.
                            if (!bWorkpiece)
                            {
                                return false;
                            }
                        // After the path is gone, the tracking constant with the same "PathId" is
                        // removed from "PathCP". Not finding one there does not change the result.
                        if (wpParam.ContainsKey("PathCP"))
                        {
                            var pathCP = (List<Dictionary<string, object>>)wpParam["PathCP"];
                            foreach (var path in pathCP)
                            {
                                int pID = int.Parse(path["PathId"].ToString());
                                if (pID == pathID)
                                {
                                    bWorkpiece = true;
                                    // Remove with an immediate break, as in the path loop above.
                                    pathCP.Remove(path);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no "PathCP" list this leaves the workpiece loop. The path
                            // removal is still saved, because bworkGroup is already set.
                            break;
                        }
                        }
                    }
                }
            }
            // Writes when a path was removed, whether or not a tracking constant was removed with
            // it.
            if (bworkGroup)
            {
                SaveWorkGroupParam();
                return true;
            }
            return false;
        }



        /// <summary>
        /// 加载焊缝段
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> LoadWeldEdge(Int32 groupID, Int32 workpieceNo, Int32 edgeID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        // The workpiece must have an "Edge" list to match. Otherwise the search
                        // moves on.
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == workpieceNo &&
                            wpParam.ContainsKey("Edge"))
                        {
                            var weldEdges = (List<Dictionary<string, object>>)wpParam["Edge"];
                            foreach (var edge in weldEdges)
                            {
                                // Compared as parsed integers here, while SaveWeldEdge compares
                                // the text forms.
                                int eID = int.Parse(edge["EdgeID"].ToString());
                                if (eID == edgeID)
                                {
                                    return edge;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 加载焊缝
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> LoadWeldPath(Int32 groupID, Int32 workpieceNo, Int32 pathID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        // The workpiece must have a "Path" list to match.
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == workpieceNo && wpParam.ContainsKey("Path"))
                        {
                            var weldPaths = (List<Dictionary<string, object>>)wpParam["Path"];
                            foreach (var path in weldPaths)
                            {
                                int pID = int.Parse(path["PathId"].ToString());
                                if (pID == pathID)
                                {
                                    // Returns the live path dictionary. Changes to it are written
                                    // by the next save of the group tree.
                                    return path;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 读取工件组
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> LoadWPGroup(Int32 groupID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            foreach (var groupParams in _wpGroupParams)
            {
                // Unlike the per-workpiece lookups, a group without a "WP" key still matches here.
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID)
                {
                    return groupParams;
                }
            }
            return null;
        }

        /// <summary>
        /// 读取全部工件
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> LoadAllWPs(Int32 groupID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    // Returns the live "WP" list of the first matching group that has one, or
                    // null.
                    return (List<Dictionary<string, object>>)groupParams["WP"];
                }
            }
            return null;
        }

        /// <summary>
        /// 读取全部工件组
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> LoadAllWorkGroups()
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // Returns the cached top-level list itself. Callers that change it must call
            // SaveWorkGroupParam to write the changes.
            return _wpGroupParams;
        }

        /// <summary>
        /// 获取第一个启用的工件
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="wp"></param>
        /// <returns></returns>
        public bool LoadFirstEnableWP(ref int groupID, ref Dictionary<string, object> wp)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // Groups are scanned in file order, and their "WpGroupEn" flag is not checked.
            foreach (var groupParams in _wpGroupParams)
            {              
                if (groupParams.ContainsKey("WP"))
                {
                    var wps = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var p in wps)
                    {
                        // Json.NET reads JSON true as a bool whose text form is "True", which
                        // bool.Parse accepts. A value such as 1 would make bool.Parse throw.
                        if (p.ContainsKey("WPEnable") && bool.Parse(p["WPEnable"].ToString()) == true)
                        {
                            // The group holding the enabled workpiece must have "WpGroupID", or
                            // this throws KeyNotFoundException.
                            groupID = int.Parse(groupParams["WpGroupID"].ToString());
                            // Both ref outputs change only on success. When false is returned they
                            // keep the caller's values.
                            wp = p;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取当前启动的工件组
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public bool GetEnableWorkGroup(out Int32 groupID)
        {
            // Set first because of the out parameter. It stays 0 when no group is enabled.
            groupID = 0;
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            //  找启用的工件组
            foreach (var groupParams in _wpGroupParams)
            {                
                // The first enabled group in file order wins, even when several are enabled.
                if (groupParams.ContainsKey("WpGroupEn") && bool.Parse(groupParams["WpGroupEn"].ToString()) == true)
                {
                    groupID = int.Parse(groupParams["WpGroupID"].ToString());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取工件的长方体
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="wpID"></param>
        /// <param name="cube"></param>
        /// <returns></returns>
        public bool GetWPCube(Int32 groupID, Int32 wpID, out Cube cube)
        {
            // Both bounds start at opposite extremes, so the first endpoint sets min and max on
            // every axis.
            cube = new Cube();               
            float minx = float.MaxValue;
            float miny = float.MaxValue;
            float minz = float.MaxValue;
            float maxx = float.MinValue;
            float maxy = float.MinValue;
            float maxz = float.MinValue;
            // A missing group, workpiece or "Edge" list returns false and leaves cube at its
            // default.
            var edges = LoadAllWeldEdges(groupID, wpID);
            if (edges == null)
                return false;
            foreach (var edge in edges)
            {
                // "sPtID" and "ePtID" refer to "PtID" values in the same workpiece's "Pt" list.
                int sID = int.Parse(edge["sPtID"].ToString());
                int eID = int.Parse(edge["ePtID"].ToString());
                // Each endpoint is looked up with a fresh walk of the tree. A missing point gives
                // null, and the indexing below then throws.
                Dictionary<string, object> sp = LoadWeldPoint(groupID, wpID, sID);
                Edge newedge = new Edge();
                newedge.id = int.Parse(edge["EdgeID"].ToString());
                newedge.startPt.id = sID;
                newedge.startPt.x = int.Parse(sp["PtX"].ToString());
                newedge.startPt.y = int.Parse(sp["PtY"].ToString());
                newedge.startPt.z = int.Parse(sp["PtZ"].ToString());
                if (newedge.startPt.x < minx)
                    minx = newedge.startPt.x;
                if (newedge.startPt.y < miny)
                    miny = newedge.startPt.y;
                if (newedge.startPt.z < minz)
                    minz = newedge.startPt.z;
                if (newedge.startPt.x > maxx)
                    maxx = newedge.startPt.x;
                if (newedge.startPt.y > maxy)
                    maxy = newedge.startPt.y;
                if (newedge.startPt.z > maxz)
                    maxz = newedge.startPt.z;
                Dictionary<string, object> ep = LoadWeldPoint(groupID, wpID, eID);
                newedge.endPt.id = eID;
                newedge.endPt.x = int.Parse(ep["PtX"].ToString());
                newedge.endPt.y = int.Parse(ep["PtY"].ToString());
                newedge.endPt.z = int.Parse(ep["PtZ"].ToString());
                if (newedge.endPt.x < minx)
                    minx = newedge.endPt.x;
                if (newedge.endPt.y < miny)
                    miny = newedge.endPt.y;
                if (newedge.endPt.z < minz)
                    minz = newedge.endPt.z;
                if (newedge.endPt.x > maxx)
                    maxx = newedge.endPt.x;
                if (newedge.endPt.y > maxy)
                    maxy = newedge.endPt.y;
                if (newedge.endPt.z > maxz)
                    maxz = newedge.endPt.z;
            }
            cube.minX = minx;
            cube.minY = miny;
            cube.minZ = minz;
            // Sizes are max minus min. Edge points with x between 10 and 60 give minX = 10 and
            // sizeX = 50.
            cube.sizeX = maxx - minx;
            cube.sizeY = maxy - miny;
            cube.sizeZ = maxz - minz;
            return true;
        }

        /// <summary>
        /// 读取加工参数
        /// </summary>
        /// <param name="wpID"></param>
        /// <returns></returns>
        public Dictionary<string, object> LoadWP(Int32 groupID, Int32 wpID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        // Returns the first workpiece with this "WPNo" as a live dictionary,
                        // whether or not it has nested lists.
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            return wpParam;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 读取机械手工位信息
        /// </summary>
        /// <returns></returns>
        public List<Dictionary<string, object>> LoadWorkPoses()
        {
            if (_workParams == null)
            {
                ReadBasicPara();
            }
            // Only the first entry is looked at, because both branches return. Its "WorkPose" list
            // is returned, or a new empty list is attached to it.
            foreach (var workPara in _workParams)
            {
                if (workPara.ContainsKey("WorkPose"))
                {
                    return (List<Dictionary<string, object>>)workPara["WorkPose"];
                }
                else
                {
                    var workposes = new List<Dictionary<string, object>>();
                    workPara["WorkPose"] = workposes;
                    return workposes;
                }
            }
            // When _workParams is empty, a new entry with an empty pose list is added in memory.
            // It is written only by a later save.
            var para = new Dictionary<string, object>();
            _workParams.Add(para);
            var ws = new List<Dictionary<string, object>>();
            para["WorkPose"] = ws;

            return ws;
        }

        /// <summary>
        /// 根据ID加载工位信息
        /// </summary>
        /// <param name="poseID"></param>
        /// <returns></returns>
        public Dictionary<string, object> LoadWorkPose(Int32 poseID)
        {
            if (_workParams == null)
            {
                ReadBasicPara();
            }
            // Unlike LoadWorkPoses, this searches the "WorkPose" lists of every entry, not just
            // the first.
            foreach (var workPara in _workParams)
            {
                if (workPara.ContainsKey("WorkPose"))
                {
                    var workposes = (List<Dictionary<string, object>>)workPara["WorkPose"];
                    foreach (var pose in workposes)
                    {
                        // Every pose must carry "WorkPoseID", or this throws KeyNotFoundException.
                        int pID = int.Parse(pose["WorkPoseID"].ToString());
                        if (pID == poseID)
                        {
                            return pose;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 保存工作参数
        /// </summary>
        public void SaveWorkPose(Dictionary<string, object> workPose)
        {
            if (_workParams == null)
            {
                ReadBasicPara();
            }
            // With no entries yet, a first entry is created whose pose list holds the new pose.
            if (_workParams.Count == 0)
            {
                var para = new Dictionary<string, object>();
                _workParams.Add(para);
                var workpose = new List<Dictionary<string, object>>();
                para["WorkPose"] = workpose;
                workpose.Add(workPose);
            }
            else
            {
                // Poses are always stored on entry 0, the same entry LoadWorkPoses reads.
                var para = _workParams[0];
                if (para.ContainsKey("WorkPose"))
                {
                    var workpose = (List<Dictionary<string, object>>)para["WorkPose"];
                    bool bHave = false;
                    foreach (var pose in workpose)
                    {
                        // IDs are compared as strings, so an Int64 3 read from file equals an
                        // Int32 3 from code.
                        if (string.Equals(Convert.ToString(pose["WorkPoseID"]), Convert.ToString(workPose["WorkPoseID"])))
                        {
                            bHave = true;
                            break;
                        }
                    }
                    // A pose with an existing ID is not replaced. The file is still rewritten,
                    // which keeps any changes already made to that pose in place.
                    if (!bHave)
                    {
                        workpose.Add(workPose);
                    }
                }
                else
                {
                    var workpose = new List<Dictionary<string, object>>();
                    para["WorkPose"] = workpose;
                    workpose.Add(workPose);
                }
            }
            // Rewrites the whole work-parameter file, including the "HeadNo" entry.
            using (StreamWriter file = File.CreateText(WorkParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _workParams);
            }
        }

        /// <summary>
        /// 删除工位
        /// </summary>
        /// <param name="workPoseID"></param>
        /// <returns></returns>
        public bool DeleteWorkPose(Int32 workPoseID)
        {
            if (_workParams == null)
            {
                ReadBasicPara();
            }
            // With no entries there is nothing to delete, so false is returned without writing.
            if (_workParams.Count == 0)
            {
                return false;
            }
            else
            {
                var para = _workParams[0];
                // When entry 0 has no "WorkPose" list, the removal is skipped. The file is still
                // rewritten and true is returned.
                if (para.ContainsKey("WorkPose"))
                {
                    var workpose = (List<Dictionary<string, object>>)para["WorkPose"];
                    bool bHave = false;
                    foreach (var pose in workpose)
                    {
                        if (int.Parse(pose["WorkPoseID"].ToString()) == workPoseID)
                        {
                            bHave = true;
                            // Remove is followed at once by break, so the foreach never goes on
                            // over the changed list.
                            workpose.Remove(pose);
                            break;
                        }
                    }
                    // An unknown pose ID returns false without writing.
                    if (!bHave)
                        return false;
                }
                using (StreamWriter file = File.CreateText(WorkParameterFile))
                {
                    JsonSerializer js = new JsonSerializer();
                    js.Serialize(file, _workParams);
                }
                return true;
            }
        }

        /// <summary>
        /// 保存工作参数
        /// </summary>
        public void SaveWorkPoses(List<Dictionary<string, object>> workPoses)
        {
            if (_workParams == null)
            {
                ReadBasicPara();
            }
            if (_workParams.Count == 0)
            {
                var para = new Dictionary<string, object>();
                _workParams.Add(para);
                // The caller's list object itself becomes the stored pose list. Later changes the
                // caller makes to it show up in the cache.
                para["WorkPose"] = workPoses;
            }
            else
            {
                var para = _workParams[0];
                // Replaces the whole pose list of entry 0. Poses not in the new list are lost from
                // memory and from the file.
                para["WorkPose"] = workPoses;
            }
            using (StreamWriter file = File.CreateText(WorkParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _workParams);
            }
        }

        public void SaveWorkGroupParam()
        {
            // Writes the cache as it is. Unlike the other writers it does not load the tree first,
            // so the tree should already have been loaded.
            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
        }

        public void SaveBasicParam()
        {
            // Writes _workParams without loading it first, so the cache should already hold the
            // parameters.
            using (StreamWriter file = File.CreateText(WorkParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _workParams);
                log.DBP("save work parameters");
            }
        }

        /// <summary>
        /// 保存总体工件参数
        /// </summary>
        /// <param name="workParam"></param>
        public void SaveBasicPara(Dictionary<string, object> workParam)
        {
            if (_workParams == null)
            {
                ReadBasicPara();
            }
            bool bHave = false;
            // With an empty cache the entry is added without checking "HeadNo".
            if (_workParams.Count == 0)
            {
                _workParams.Add(workParam);
            }
            else
            {
                foreach (var para in _workParams)
                {
                    // Once entries exist, workParam must carry "HeadNo", or this throws
                    // KeyNotFoundException.
                    if (para.ContainsKey("HeadNo") && int.Parse(para["HeadNo"].ToString()) == int.Parse(workParam["HeadNo"].ToString()))
                    {
                        bHave = true;
                        break;
                    }
                }
                // An entry with the same "HeadNo" is kept and the new one is dropped. The file is
                // rewritten either way.
                if (!bHave)
                {
                    _workParams.Add(workParam);
                }
            }
            using (StreamWriter file = File.CreateText(WorkParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _workParams);
            }
        }

        /// <summary>
        /// 保存工件组
        /// </summary>
        /// <param name="group"></param>
        public void SaveWorkGroup(Dictionary<string, object> group)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bHave = false;
            // The first group is added without an ID check.
            if (_wpGroupParams.Count == 0)
            {
                _wpGroupParams.Add(group);
            }
            else
            {
                foreach (var para in _wpGroupParams)
                {
                    // Once groups exist, the new group must carry "WpGroupID". Matching is by
                    // parsed integer.
                    if (para.ContainsKey("WpGroupID") && int.Parse(para["WpGroupID"].ToString()) == int.Parse(group["WpGroupID"].ToString()))
                    {
                        bHave = true;
                        break;
                    }
                }
                // A group whose ID is already present is not replaced. The file is still
                // rewritten.
                if (!bHave)
                {
                    _wpGroupParams.Add(group);
                }
            }
            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
        }

        /// <summary>
        /// 删除工件组
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public bool DeleteWorkGroup(Int32 groupID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bHave = false;
            foreach (var para in _wpGroupParams)
            {
                if (para.ContainsKey("WpGroupID") && int.Parse(para["WpGroupID"].ToString()) == groupID)
                {
                    bHave = true;
                    // Removing the first matching group is made safe by the break right after it.
                    // A later group with the same ID stays.
                    _wpGroupParams.Remove(para);
                    break;
                }
            }
            // An unknown group ID returns false without writing.
            if (!bHave)
                return false;

            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
            return true;
        }

        /// <summary>
        /// 保存工件组
        /// </summary>
        /// <param name="groups"></param>
        public void SaveWorkGroups(List<Dictionary<string, object>> groups)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            // The caller's list replaces the whole cache by reference. The file then holds exactly
            // these groups.
            _wpGroupParams = groups;
            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
        }

        /// <summary>
        /// 读取工件轨迹常数
        /// </summary>
        /// <param name="pathID"></param>
        /// <returns></returns>
        public Dictionary<string, object> LoadCP(Int32 groupID, Int32 wpID, Int32 pathID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            bool bweldPathNo = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID && groupParams.ContainsKey("WP"))
                {
                    bworkGroup = true;
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        // A workpiece without "PathCP" does not match, so the search goes on to
                        // the others.
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID && wpParam.ContainsKey("PathCP"))
                        {
                            bWorkpiece = true;
                            var weldCPs = (List<Dictionary<string, object>>)wpParam["PathCP"];
                            foreach (var p in weldCPs)
                            {
                                // Every tracking constant must carry "PathId", the same key used
                                // by the paths.
                                int pID = int.Parse(p["PathId"].ToString());
                                if (pID == pathID)
                                {
                                    bweldPathNo = true;
                                    return p;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 删除跟踪常数
        /// </summary>
        /// <param name="pathID"></param>
        /// <returns></returns>
        public bool DeleteCP(Int32 groupID, Int32 wpID, Int32 pathID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            bool bweldPath = false;
            foreach (var groupParams in _wpGroupParams)
            {
                // Matches the group by ID only. The group must then have a "WP" list, or the cast
                // below throws.
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID)
                {
                    bworkGroup = true;
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            bWorkpiece = true;
                            if (wpParam.ContainsKey("PathCP"))
                            {
                                var weldCPs = (List<Dictionary<string, object>>)wpParam["PathCP"];
                                foreach (var cp in weldCPs)
                                {
                                    if (int.Parse(cp["PathId"].ToString()) == pathID)
                                    {
                                        bweldPath = true;
                                        weldCPs.Remove(cp);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // A matching workpiece without tracking constants ends the call
                                // with false, without writing.
                                return false;
                            }
                        }
                    }
                    // A matching group without the workpiece returns false right away.
                    if (!bWorkpiece)
                        return false;
                }
            }

            if (!bworkGroup)
                return false;
            // Writes only when a constant was actually removed. Returns false when the ID was not
            // present.
            if (!bweldPath)
                return false;

            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }

            return true;
        }

        /// <summary>
        /// 保存工件轨迹常数
        /// </summary>
        /// <param name="pathID"></param>
        /// <returns></returns>
        public bool SaveCP(Int32 groupID, Int32 workpieceNo, Int32 pathID, Dictionary<string, object> pathCP)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            bool bweldPathNo = false;
            foreach (var groupParams in _wpGroupParams)
            {
                // The group must have a "WP" list, or the cast below throws KeyNotFoundException.
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID)
                {
                    bworkGroup = true;
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == workpieceNo)
                        {
                            bWorkpiece = true;
                            if (wpParam.ContainsKey("PathCP"))
                            {
                                var pathCPs = (List<Dictionary<string, object>>)wpParam["PathCP"];
                                foreach (var p in pathCPs)
                                {
                                    // Matching uses the pathID argument. The "PathId" inside the
                                    // passed dictionary is not compared.
                                    int pID = int.Parse(p["PathId"].ToString());
                                    if (pID == pathID)
                                    {
                                        bweldPathNo = true;
                                        break;
                                    }
                                }
                                // An existing constant with the same PathId is not replaced. The
                                // new one is added only when the ID is absent.
                                if (!bweldPathNo)
                                {
                                    pathCPs.Add(pathCP);
                                    log.DBP("Add new pathCP");
                                }
                            }
                            else
                            {
                                // First constant of this workpiece: a "PathCP" list is created
                                // that holds it.
                                var pathCPs = new List<Dictionary<string, object>>();
                                wpParam["PathCP"] = pathCPs;
                                pathCPs.Add(pathCP);
                                log.DBP("Add new pathCP");
                            }
                        }
                    }
                    // No workpiece with this number in the group, so a bare one is created that
                    // holds only "WPNo" and "PathCP".
                    if (!bWorkpiece)
                    {
                        var wpParam = new Dictionary<string, object>();
                        wp.Add(wpParam);
                        wpParam["WPNo"] = workpieceNo;
                        var pathCPs = new List<Dictionary<string, object>>();
                        wpParam["PathCP"] = pathCPs;
                        pathCPs.Add(pathCP);
                    }

                }
            }
            // No group with this ID, so a group is created with one bare workpiece that holds the
            // constant.
            if (!bworkGroup)
            {
                Dictionary<string, object> wg = new Dictionary<string, object>();
                wg["WpGroupID"] = groupID;
                _wpGroupParams.Add(wg);
                var wp = new List<Dictionary<string, object>>();
                wg["WP"] = wp;
                Dictionary<string, object> wpParam = new Dictionary<string, object>();
                wp.Add(wpParam);
                wpParam["WPNo"] = workpieceNo;
                var pathCPs = new List<Dictionary<string, object>>();
                wpParam["PathCP"] = pathCPs;
                pathCPs.Add(pathCP);
            }
            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
            // Always writes the file and returns true. Failures show up only as exceptions.
            return true;
        }

        /// <summary>
        /// 根据ID读取识别点
        /// </summary>
        /// <param name="recogPts"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public Dictionary<string, object> getRecogPointByID(List<Dictionary<string, object>> recogPts, Int32 ID)
        {
            // Works on any list of recognition points, such as a scan node's "RecogPts" from
            // LoadScanNode. Entries without "RecogPtID" are skipped, and null means no match.
            foreach (var recgpt in recogPts)
            {
                if (recgpt.ContainsKey("RecogPtID"))
                {
                    if (int.Parse(recgpt["RecogPtID"].ToString()) == ID)
                    {
                        return recgpt;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 保存工件参数
        /// </summary>
        public bool SaveWP(Int32 groupID, Dictionary<string, object> workpieceParam)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID)
                {
                    bworkGroup = true;
                    // The try block covers a group without "WP", where the indexer throws, and a
                    // "WP" value that is not a typed list, where the cast throws.
                    var wp = new List<Dictionary<string, object>>();
                    try
                    {
                        wp = (List<Dictionary<string, object>>)groupParams["WP"];
                        foreach (var wpParam in wp)
                        {
                            // Matches on "WPNo" parsed as an integer. A workpiece with that number
                            // already present stops the search.
                            if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == int.Parse(workpieceParam["WPNo"].ToString()))
                            {
                                bWorkpiece = true;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A fresh empty "WP" list is attached to the group, and the workpiece is
                        // added to it below.
                        wp = new List<Dictionary<string, object>>();
                        groupParams["WP"] = wp;
                        bWorkpiece = false;
                    }
                    if (!bWorkpiece)
                    {
                        // The passed dictionary is stored as is, not copied, and is only added
                        // when its number is absent. An existing workpiece is not replaced.
                        wp.Add(workpieceParam);
                    }
                }
            }
            if (!bworkGroup)
            {
                // No group with this ID, so a new group is created holding only this workpiece.
                Dictionary<string, object> wg = new Dictionary<string, object>();
                wg["WpGroupID"] = groupID;
                _wpGroupParams.Add(wg);
                var wp = new List<Dictionary<string, object>>();
                wg["WP"] = wp;
                wp.Add(workpieceParam);
            }
            // The file is written and true returned whether the workpiece was added or already
            // present.
            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
            return true;
        }

        public Dictionary<string, object> CopyWP(Dictionary<string, object> oldWorkpieceParam)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }

            // A JSON round trip gives a deep copy. The result shares no dictionaries or lists with
            // the original, and integers read back as Int64.
            string wpStringdata = JsonConvert.SerializeObject(oldWorkpieceParam);
            Dictionary<string, object> workpieceParam = JsonConvert.DeserializeObject<Dictionary<string, object>>(wpStringdata);

            // The nested lists come back as JArray after the round trip, so each one is converted
            // the same way ReadWorkpieceParams does. Otherwise the Load and Save casts would fail
            // on the copy.
            if (workpieceParam.ContainsKey("PathCP"))
            {
                string data1 = JsonConvert.SerializeObject(workpieceParam["PathCP"]);
                List<Dictionary<string, object>> pathcps = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data1);
                workpieceParam["PathCP"] = pathcps;
            }
            if (workpieceParam.ContainsKey("Pt"))
            {
                string data1 = JsonConvert.SerializeObject(workpieceParam["Pt"]);
                List<Dictionary<string, object>> weldPoints = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data1);
                workpieceParam["Pt"] = weldPoints;
            }
            if (workpieceParam.ContainsKey("Edge"))
            {
                string data1 = JsonConvert.SerializeObject(workpieceParam["Edge"]);
                List<Dictionary<string, object>> edges = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data1);
                workpieceParam["Edge"] = edges;
            }
            if (workpieceParam.ContainsKey("Path"))
            {
                string data1 = JsonConvert.SerializeObject(workpieceParam["Path"]);
                List<Dictionary<string, object>> paths = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data1);
                workpieceParam["Path"] = paths;
            }
            if (workpieceParam.ContainsKey("ScanNode"))
            {
                string data = JsonConvert.SerializeObject(workpieceParam["ScanNode"]);
                List<Dictionary<string, object>> nodes = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data);
                // Each scan node's "RecogPts" needs its own conversion, one level deeper than the
                // other lists.
                foreach (var node in nodes)
                {
                    if (node.ContainsKey("RecogPts"))
                    {
                        string data1 = JsonConvert.SerializeObject(node["RecogPts"]);
                        List<Dictionary<string, object>> recogpoints = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(data1);
                        node["RecogPts"] = recogpoints;
                    }
                }
                workpieceParam["ScanNode"] = nodes;
            }
            // The copy is not stored anywhere. Adding it to a group is left to a save such as
            // SaveWP.
            return workpieceParam;
        }

        public bool BatchSaveWP(Int32 groupID, List<Dictionary<string, object>> workpieceParams)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID)
                {
                    bworkGroup = true;
                    foreach (var p in workpieceParams)
                    {
                        // Reset for each item, so one item's match does not affect the next.
                        bool bWorkpiece = false;
                        var wp = new List<Dictionary<string, object>>();
                        try
                        {
                            // "WP" is read again for each item, so an item added earlier in this
                            // batch is seen. A second item with the same "WPNo" is then skipped.
                            wp = (List<Dictionary<string, object>>)groupParams["WP"];
                            foreach (var wpParam in wp)
                            {
                                if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == int.Parse(p["WPNo"].ToString()))
                                {
                                    bWorkpiece = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A group without a usable "WP" list gets a new one, and the item is
                            // added to it.
                            wp = new List<Dictionary<string, object>>();
                            groupParams["WP"] = wp;
                            bWorkpiece = false;
                        }
                        if (!bWorkpiece)
                        {
                            wp.Add(p);
                        }
                    }
                }
            }
            // A new group takes every item in the batch without a duplicate check, so repeated
            // numbers in the batch are all kept.
            if (!bworkGroup)
            {
                Dictionary<string, object> wg = new Dictionary<string, object>();
                wg["WpGroupID"] = groupID;
                _wpGroupParams.Add(wg);
                var wp = new List<Dictionary<string, object>>();
                wg["WP"] = wp;
                foreach (var p in workpieceParams)
                {
                    wp.Add(p);
                }
            }
            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
            // Always writes and returns true once the loops finish.
            return true;
        }

        /// <summary>
        /// 修改工件ID
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="oldWPID"></param>
        /// <param name="newWPID"></param>
        /// <returns></returns>
        public bool UpdateWP_ID(Int32 groupID, Int32 oldWPID, Int32 newWPID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID)
                {
                    bworkGroup = true;
                    // The group must have a "WP" list, or the cast throws.
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    // Checks every workpiece first and refuses a number that is already used.
                    // Passing the same old and new ID therefore returns false.
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == newWPID)
                        {
                            // 不允许重复
                            return false;
                        }
                    }
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == oldWPID)
                        {
                            bWorkpiece = true;
                            // Only "WPNo" changes. Paths, points, edges, scan nodes and tracking
                            // constants stay with the workpiece under its new number.
                            wpParam["WPNo"] = newWPID;
                            break;
                        }
                    }
                    // A missing old ID returns false before anything is written.
                    if (!bWorkpiece)
                    {
                        return false;
                    }
                }
            }
            // An unknown group ID also returns false without writing.
            if (!bworkGroup)
            {
                return false;
            }
            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
            return true;
        }

        /// <summary>
        /// 删除工件及工件信息
        /// </summary>
        /// <param name="wpID"></param>
        /// <returns></returns>
        public bool DeleteWP(Int32 groupID, Int32 wpID)
        {
            if (_wpGroupParams == null)
            {
                ReadWorkpieceParams();
            }
            bool bworkGroup = false;
            bool bWorkpiece = false;
            foreach (var groupParams in _wpGroupParams)
            {
                if (groupParams.ContainsKey("WpGroupID") && int.Parse(groupParams["WpGroupID"].ToString()) == groupID)
                {
                    bworkGroup = true;
                    // The group must have a "WP" list, or the cast throws.
                    var wp = (List<Dictionary<string, object>>)groupParams["WP"];
                    foreach (var wpParam in wp)
                    {
                        if (wpParam.ContainsKey("WPNo") && int.Parse(wpParam["WPNo"].ToString()) == wpID)
                        {
                            bWorkpiece = true;
                            // Removes the workpiece together with all its nested lists. The break
                            // right after keeps the foreach from going on over the changed list.
                            wp.Remove(wpParam);
                            break;
                        }
                    }
                    // A group without this workpiece returns false, and nothing is written.
                    if (!bWorkpiece)
                    {
                        return false;
                    }
                }
            }
            if (!bworkGroup)
            {
                return false;
            }
            using (StreamWriter file = File.CreateText(WorkpieceParameterFile))
            {
                JsonSerializer js = new JsonSerializer();
                js.Serialize(file, _wpGroupParams);
            }
            return true;
        }
    }
}

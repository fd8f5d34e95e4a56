/*
 * Checks the JSON parameter store that StorageFactory.getStorage returns for a device id. It
 * covers workpieces with their points, edges, scan nodes, paths and contact points, plus work
 * groups, work poses inside the basic parameters, hand-eye data and matrix, absent files, and
 * backup. Most tests save through one Storage, call refreshData, and then read back, so each read
 * follows a reload. D and V keep the test data compact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galrovo.ParaStorage;
using Galrovo.Platform;
using MathNet.Numerics.LinearAlgebra.Double;
using Xunit;

namespace GalrovoTests
{
    public class StorageTests
    {
        /// <summary>
        /// Arguments alternate key and value. A repeated key overwrites the earlier value, and an
        /// odd count throws on the missing last value.
        /// </summary>
        private static Dictionary<string, object> D(params object[] kv)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            for (int i = 0; i < kv.Length; i += 2)
            {
                d[(string)kv[i]] = kv[i + 1];
            }
            return d;
        }

        /// <summary>
        /// Comparing ToString output keeps the assertions independent of the numeric type a value
        /// comes back as.
        /// </summary>
        private static string V(Dictionary<string, object> d, string key)
        {
            return d[key].ToString();
        }

        [Fact]
        public void WorkpieceIsSavedLoadedRenumberedAndDeleted()
        {
            using (new TestDir())
            {
                Storage s = StorageFactory.getStorage(10);
                s.refreshData();
                Assert.True(s.SaveWP(0, D("WPNo", 3, "WPEnable", true)));
                s.SaveWeldPoint(0, 3, D("PtID", 1, "PtX", 0, "PtY", 0, "PtZ", 0));
                s.SaveWeldPoint(0, 3, D("PtID", 2, "PtX", 500, "PtY", 0, "PtZ", 0));
                // A second point with PtID 2 leaves the first one in place: after the reload there
                // are two points, and point 2 still has PtX 500.
                s.SaveWeldPoint(0, 3, D("PtID", 2, "PtX", 9, "PtY", 0, "PtZ", 0));
                s.SaveWeldEdge(0, 3, D("EdgeID", 1, "sPtID", 1, "ePtID", 2));
                s.SaveScanNode(0, 3, D("ScanNodeID", 1, "ScanPosX", 40, "PathType", 1, "RefID", 1));
                s.SaveWeldPath(0, 3, D("PathId", 1, "PathType", 1, "RefID", 1, "Speed", 10));
                s.SaveWeldPath(0, 3, D("PathId", 2, "PathType", 1, "RefID", 1, "Speed", 20));
                s.SaveCP(0, 3, 1, D("PathId", 1, "CpStartX", 0));
                s.SaveCP(0, 3, 2, D("PathId", 2, "CpStartX", 0));
                // Load, change and save back: SaveCP with an existing PathId replaces the entry,
                // so CpStartX reads 7 after the reload.
                Dictionary<string, object> cp = s.LoadCP(0, 3, 1);
                cp["CpStartX"] = 7;
                s.SaveCP(0, 3, 1, cp);

                s.refreshData();
                Assert.Equal(2, s.LoadAllWeldPoints(0, 3).Count);
                Assert.Equal("500", V(s.LoadWeldPoint(0, 3, 2), "PtX"));
                Assert.Equal("2", V(s.LoadWeldEdge(0, 3, 1), "ePtID"));
                Assert.Equal("40", V(s.LoadScanNode(0, 3, 1), "ScanPosX"));
                Assert.Equal("20", V(s.LoadWeldPath(0, 3, 2), "Speed"));
                Assert.Equal("7", V(s.LoadCP(0, 3, 1), "CpStartX"));

                s.SaveWP(0, D("WPNo", 5, "WPEnable", false));
                s.SaveCP(0, 5, 1, D("PathId", 1, "CpStartX", 5));
                // Renumbering fails onto an id already taken (5) and from an id that does not
                // exist (8); it succeeds from 3 to the free 4 and takes the points along.
                Assert.False(s.UpdateWP_ID(0, 3, 5));
                Assert.False(s.UpdateWP_ID(0, 8, 6));
                Assert.True(s.UpdateWP_ID(0, 3, 4));
                s.refreshData();
                Assert.Null(s.LoadWP(0, 3));
                Assert.Equal("500", V(s.LoadWeldPoint(0, 4, 2), "PtX"));

                // DeleteWeldPathAndCP removes path 1 together with its CP. DeleteWeldPath leaves
                // path 2's CP, which is removed separately, and a second delete of the same item
                // returns false.
                Assert.True(s.DeleteWeldPathAndCP(0, 4, 1));
                Assert.True(s.DeleteWeldPath(0, 4, 2));
                Assert.True(s.DeleteCP(0, 4, 2));
                Assert.False(s.DeleteCP(0, 4, 2));
                Assert.True(s.DeleteScanNode(0, 4, 1));
                Assert.True(s.DeleteWeldEdge(0, 4, 1));
                Assert.True(s.DeleteWeldPoint(0, 4, 1));
                Assert.False(s.DeleteWeldPoint(0, 4, 1));
                s.refreshData();
                Assert.Empty(s.LoadAllWeldPaths(0, 4));
                Assert.Empty(s.LoadAllCPs(0, 4));
                Assert.Empty(s.LoadAllScanNodes(0, 4));
                Assert.Empty(s.LoadAllWeldEdges(0, 4));
                Assert.Equal("2", V(s.LoadAllWeldPoints(0, 4).Single(), "PtID"));

                // Deleting workpiece 4 leaves only 5, whose CP saved earlier survives the
                // renumbering and deletions of the other workpiece.
                Assert.True(s.DeleteWP(0, 4));
                Assert.False(s.DeleteWP(0, 4));
                s.refreshData();
                Assert.Equal("5", V(s.LoadAllWPs(0).Single(), "WPNo"));
                Assert.Equal("5", V(s.LoadCP(0, 5, 1), "CpStartX"));
                Cube cube;
                // Workpiece 5 was saved with only WPNo and WPEnable, and GetWPCube reports false
                // for it.
                Assert.False(s.GetWPCube(0, 5, out cube));

                // a path of a workpiece without track constants, and track constants of a workpiece or group not there yet
                s.SaveWP(0, D("WPNo", 6, "WPEnable", false));
                s.SaveWeldPath(0, 6, D("PathId", 1, "PathType", 1, "RefID", 1));
                Assert.True(s.DeleteWeldPathAndCP(0, 6, 1));
                s.SaveCP(0, 8, 1, D("PathId", 1, "CpStartX", 8));
                s.SaveCP(2, 0, 1, D("PathId", 1, "CpStartX", 2));
                s.refreshData();
                Assert.Empty(s.LoadAllWeldPaths(0, 6));
                Assert.Equal("8", V(s.LoadCP(0, 8, 1), "CpStartX"));
                Assert.Equal("2", V(s.LoadCP(2, 0, 1), "CpStartX"));
            }
        }

        [Fact]
        public void WorkGroupsAreSavedAndTheFirstEnabledOneIsFound()
        {
            using (new TestDir())
            {
                // Device 11 starts with no groups, so GetEnableWorkGroup returns false.
                Storage s = StorageFactory.getStorage(11);
                s.refreshData();
                int groupId;
                Assert.False(s.GetEnableWorkGroup(out groupId));
                s.SaveWorkGroup(D("WpGroupID", 1, "WpGroupEn", false, "WP", new List<Dictionary<string, object>>()));
                s.SaveWorkGroup(D("WpGroupID", 2, "WpGroupEn", true, "WP", new List<Dictionary<string, object>>()));
                s.SaveWorkGroup(D("WpGroupID", 3, "WpGroupEn", true, "WP", new List<Dictionary<string, object>>()));
                // Saving group 2 again, now disabled, does not replace it: after the reload the
                // count stays 3 and group 2 is still the enabled one found.
                s.SaveWorkGroup(D("WpGroupID", 2, "WpGroupEn", false));

                s.refreshData();
                Assert.Equal(3, s.LoadAllWorkGroups().Count);
                // Groups 2 and 3 are both enabled, and 2 is returned, being both the first saved
                // and the lower id.
                Assert.True(s.GetEnableWorkGroup(out groupId));
                Assert.Equal(2, groupId);

                // Once 2 is deleted, the search moves on to 3.
                Assert.True(s.DeleteWorkGroup(2));
                Assert.False(s.DeleteWorkGroup(2));
                s.refreshData();
                Assert.Null(s.LoadWPGroup(2));
                Assert.True(s.GetEnableWorkGroup(out groupId));
                Assert.Equal(3, groupId);
            }
        }

        [Fact]
        public void WorkPosesAndBasicParametersAreSavedInTheFirstElement()
        {
            using (new TestDir())
            {
                // A minimal WorkParam file whose SpdPos 50 is overwritten through SaveBasicPara.
                File.WriteAllText("WorkParam12.json", "[{\"HeadNo\":0,\"SpdPos\":50}]");
                Storage s = StorageFactory.getStorage(12);
                s.refreshData();
                Dictionary<string, object> basic = s.LoadBasicParam();
                basic["SpdPos"] = 60;
                s.SaveBasicPara(basic);
                Assert.Empty(s.LoadWorkPoses());
                s.SaveWorkPose(D("WorkPoseID", 1, "ScanDir", 0));
                s.SaveWorkPose(D("WorkPoseID", 3, "ScanDir", 1));
                // A repeated WorkPoseID is not stored again: two poses remain, and pose 1 keeps
                // ScanDir 0.
                s.SaveWorkPose(D("WorkPoseID", 1, "ScanDir", 2));

                s.refreshData();
                Assert.Equal("60", V(s.LoadBasicParam(), "SpdPos"));
                Assert.Equal(2, s.LoadWorkPoses().Count);
                Assert.Equal("0", V(s.LoadWorkPose(1), "ScanDir"));
                // The highest id is 3 even though only two poses exist.
                Assert.Equal(3, s.GetCurrentMaxWorkPoseID());

                Assert.True(s.DeleteWorkPose(3));
                Assert.False(s.DeleteWorkPose(3));
                s.refreshData();
                Assert.Equal("1", V(s.LoadWorkPoses().Single(), "WorkPoseID"));
                // The poses list is the same object held under WorkPose in the basic parameters,
                // not a copy.
                Assert.Same(s.LoadBasicParam()["WorkPose"], s.LoadWorkPoses());

                // In a file with no WorkPose entry, SaveWorkPose still stores pose 2, and it reads
                // back after a reload.
                File.WriteAllText("WorkParam12.json", "[{\"HeadNo\":0}]");
                s.refreshData();
                s.SaveWorkPose(D("WorkPoseID", 2, "ScanDir", 1));
                s.refreshData();
                Assert.Equal("1", V(s.LoadWorkPose(2), "ScanDir"));
            }
        }

        [Fact]
        public void HandEyeDataAndMatrixAreSavedAndLoaded()
        {
            using (new TestDir())
            {
                // There is no refreshData here; the hand-eye data and matrix are saved and read
                // back through the same Storage.
                Storage s = StorageFactory.getStorage(13);
                s.SaveHandEyeData(new List<HandEyeData>
                {
                    new HandEyeData { No = 1, robotX = 1.5f, laserZ = -2f, tcpY = 3f },
                    new HandEyeData { No = 2, laserAngleEr = 0.25f },
                });
                List<HandEyeData> data = s.LoadHandEyeData();
                Assert.Equal(new[] { 1, 2 }, data.Select(d => d.No));
                Assert.Equal(new[] { 1.5f, -2f, 3f, 0.25f }, new[] { data[0].robotX, data[0].laserZ, data[0].tcpY, data[1].laserAngleEr });

                // ts is 3 x 1 and rs is 3 x 3; both must come back equal, along with the method
                // number and the items string.
                DenseMatrix ts = DenseMatrix.OfArray(new double[,] { { 10 }, { 11 }, { 12 } });
                DenseMatrix rs = DenseMatrix.OfArray(new double[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } });
                s.SaveHandEyeMatrix(ts, rs, 2, "1,2,3");
                DenseMatrix ts2 = null;
                DenseMatrix rs2 = null;
                int method = 0;
                string items = null;
                Assert.True(s.LoadHandEyeMatrix(ref ts2, ref rs2, ref method, ref items));
                Assert.Equal(ts, ts2);
                Assert.Equal(rs, rs2);
                Assert.Equal(2, method);
                Assert.Equal("1,2,3", items);
            }
        }

        [Fact]
        public void MissingFilesAreReadAsEmpty()
        {
            using (new TestDir())
            {
                // The console is captured only around refreshData, and it is restored in finally
                // even if that call throws.
                Storage s = StorageFactory.getStorage(7);
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                Console.SetOut(output);
                try
                {
                    s.refreshData();
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("没有找到参数文件", output.ToString());
                // Each loader answers an absent file with null or an empty collection rather than
                // an exception.
                Assert.Null(s.LoadBasicParam());
                Assert.Empty(s.LoadAllWorkGroups());
                Assert.Null(s.LoadWP(0, 0));
                Assert.Empty(s.LoadWorkPoses());
                Assert.Empty(s.LoadHandEyeData());
                Assert.Null(s.LoadWPTypeDefine());
                DenseMatrix ts = null;
                DenseMatrix rs = null;
                int method = 0;
                string items = null;
                // The matrix loader returns false but still sets ts and rs, to zero matrices of 3
                // x 1 and 3 x 3.
                Assert.False(s.LoadHandEyeMatrix(ref ts, ref rs, ref method, ref items));
                Assert.Equal(new DenseMatrix(3, 1), ts);
                Assert.Equal(new DenseMatrix(3, 3), rs);
            }
        }

        [Fact]
        public void BackupCopiesTheJsonFilesAndDropsOldBackups()
        {
            using (new TestDir())
            {
                File.WriteAllText("WorkParam15.json", "[{\"HeadNo\":0}]");
                // A non-JSON file, which must not be copied.
                File.WriteAllText("notes.txt", "x");
                Directory.CreateDirectory("ParamBK");
                // A backup file named in the pattern backup writes, made eight days old through
                // both its creation and write times.
                string old = "ParamBK/WorkParam15.json_200101000000.bak";
                File.WriteAllText(old, "");
                File.SetCreationTime(old, System.DateTime.Now.AddDays(-8));
                File.SetLastWriteTime(old, System.DateTime.Now.AddDays(-8));

                // A static call that works on the files in the current directory rather than on
                // one device's Storage.
                Storage.backup();

                // Exactly one file is left, the new copy of WorkParam15.json: the old backup is
                // gone and notes.txt was not copied.
                string bak = Directory.GetFiles("ParamBK").Single();
                Assert.StartsWith("WorkParam15.json_", Path.GetFileName(bak));
                Assert.EndsWith(".bak", bak);
                Assert.Equal("[{\"HeadNo\":0}]", File.ReadAllText(bak));
            }
        }
    }
}

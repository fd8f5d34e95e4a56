/*
 * Checks the platform helpers. Log writes text lines, CSV frames and transfer data into files
 * under Log/<device id>; FileClear trims that folder by age down to a requested count;
 * ToDescription turns an enum value into display text.
 */
using System;
using System.IO;
using System.Linq;
using Galrovo.Platform;
using Xunit;

namespace GalrovoTests
{
    public class PlatformTests
    {
        [Fact]
        public void LogWritesLinesFrameCsvAndTransferDataUnderItsDeviceFolder()
        {
            using (new TestDir())
            {
                Log log = new Log(7);
                log.CreateNewLogFile();
                log.TurnLogOn(true);
                log.DBP_Line("weld {0} done", 3);
                log.DBP_Data_CSV(new float[,] { { 1.5f, 2f }, { 3f, 4f } });
                // With count 2, both values reach the text log, each as a four-digit 1-based index
                // and a four-digit value: 7 becomes [0001]-0007 and 12 becomes [0002]-0012.
                log.DBP_TransferData(new ushort[] { 7, 12 }, 2);

                string[] files = Directory.GetFiles("Log/7");
                string text = File.ReadAllText(files.Single(f => f.EndsWith(".txt")));
                string csv = File.ReadAllText(files.Single(f => f.EndsWith("_data.csv")));
                Assert.Contains("weld 3 done", text);
                Assert.Contains("[0001]-0007, [0002]-0012", text);
                // The 2 x 2 array goes to the separate _data.csv file, one line per row including
                // the last.
                Assert.Equal("1.5,2" + Environment.NewLine + "3,4" + Environment.NewLine, csv);
            }
        }

        [Fact]
        public void FileClearKeepsTheNewestFilesItIsAskedFor()
        {
            using (new TestDir())
            {
                Directory.CreateDirectory("Log/7");
                DateTime t = new DateTime(2026, 1, 1);
                // Creates 103 empty files, each one minute newer than the one before, so f0 is the
                // oldest and f102 the newest.
                for (int i = 0; i < 103; i++)
                {
                    string name = "Log/7/f" + i + ".txt";
                    File.WriteAllText(name, "");
                    // Both creation and last-write times are set, so the age order holds whichever
                    // of the two FileClear reads.
                    File.SetCreationTime(name, t.AddMinutes(i));
                    File.SetLastWriteTime(name, t.AddMinutes(i));
                }

                // Keeping 100 of 103 removes exactly the three oldest, f0 to f2.
                new Log(7).FileClear(100);

                string[] left = Directory.GetFiles("Log/7").Select(Path.GetFileName).ToArray();
                Assert.Equal(100, left.Length);
                Assert.DoesNotContain("f0.txt", left);
                Assert.DoesNotContain("f2.txt", left);
                Assert.Contains("f3.txt", left);

                new Log(7).FileClear(97);
                Assert.Equal(97, Directory.GetFiles("Log/7").Length);
            }
        }

        [Fact]
        public void ToDescriptionGivesTheDescriptionOrTheName()
        {
            Assert.Equal("直线焊", WPType.STRAIGHT_LINE.ToDescription());
            Assert.Equal("加强杆", WPType.STIFF_BAR.ToDescription());
            // Hough's expected text is its member name, which is the fallback the test name gives.
            Assert.Equal("Hough", LineType.Hough.ToDescription());
        }
    }
}

/*
 * Drives whole welding cycles of Process objects through their virtual buttons and checks the
 * results in the console text. The constructor routes Console.Out into a synchronized StringWriter
 * and Dispose restores it, so the device lines and log lines the tests match all land in Out.
 * StartProcess copies device 0's shipped parameter files to a test id, optionally edits them, and
 * swaps in a motion device before Init and Start. Press and WaitFor poll Out until an expected
 * line appears, InOrder checks that lines follow one another, and State reads the private state
 * where no line shows it. Each test uses its own device id.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Galrovo.DevProcess;
using Galrovo.MotionMidware;
using Galrovo.Platform;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalrovoTests
{
    /// <summary>
    /// The welding process as the program runs it: device ids 0..6, one Process each, driven by its virtual buttons;
    /// what the stand-in devices were told and the program's log lines are read from the console.
    /// </summary>
    public class ProcessTests : IDisposable
    {
        /// <summary>
        /// Printed when a START press is detected; Press waits for it to know the cycle has begun.
        /// </summary>
        private const string Started = "检测到虚拟开始按键！";
        /// <summary>
        /// Four levels above the test binaries' folder, where the shipped WorkParam0.json,
        /// WorkpieceParam0.json and LaserFrames/0/frame1.csv are read.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        /// <summary>
        /// Kept so that Dispose can put the real console back.
        /// </summary>
        private readonly TextWriter myConsole = Console.Out;
        private readonly StringWriter myText = new StringWriter();
        /// <summary>
        /// The wrapper serialises writes from the process threads on itself, and Out locks the same
        /// object, so a read never overlaps a write.
        /// </summary>
        private readonly TextWriter myOut;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with empty captured text.
        /// </summary>
        public ProcessTests()
        {
            myOut = TextWriter.Synchronized(myText);
            Console.SetOut(myOut);
        }

        public void Dispose()
        {
            Console.SetOut(myConsole);
        }

        private string Out
        {
            get
            {
                lock (myOut)
                {
                    return myText.ToString();
                }
            }
        }

        /// <summary>
        /// Device id gets the shipped parameter files of device 0 (edited by edit: WorkParam element, workpiece) and, if frame, its laser frame.
        /// </summary>
        private static Process StartProcess(int id, bool frame, Action<JToken, JToken> edit, ExeDevProduct device = null)
        {
            // Only the first WorkParam element and the first WP of the first workpiece entry are
            // passed to edit. edit may be null, which leaves the files as shipped.
            JArray work = JArray.Parse(File.ReadAllText(Path.Combine(Root, "WorkParam0.json")));
            JArray wp = JArray.Parse(File.ReadAllText(Path.Combine(Root, "WorkpieceParam0.json")));
            edit?.Invoke(work[0], wp[0]["WP"][0]);
            // The copies are named with the test id, so each Process works from its own files.
            File.WriteAllText("WorkParam" + id + ".json", work.ToString());
            File.WriteAllText("WorkpieceParam" + id + ".json", wp.ToString());
            // Without frame the device gets no laser frame folder, which the no-frame recognition
            // test relies on to make the scan fail.
            if (frame)
            {
                Directory.CreateDirectory("LaserFrames/" + id);
                File.Copy(Path.Combine(Root, "LaserFrames/0/frame1.csv"), "LaserFrames/" + id + "/frame1.csv");
            }
            Process process = new Process(id);
            // The device is swapped after construction and before Init, so Init and the whole
            // cycle go to the replacement; a null device keeps the one Process made.
            process.mySharePara.myExeDev = device ?? process.mySharePara.myExeDev;
            // A false Init fails the test here, instead of showing up later as a WaitFor timeout.
            Assert.True(process.Init());
            process.Start();
            return process;
        }

        private void WaitFor(Func<bool> done)
        {
            // Each wait allows ten seconds; on timeout, the assertion message carries the whole
            // output to show where the cycle stopped.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out, output:\n" + Out);
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Presses a button and waits until the output after the press shows its immediate effect; returns that output.
        /// A press the process clears as it enters idle (Finish) is pressed again after a second.
        /// </summary>
        private string Press(int id, VIRTUAL_BTN btn, string effect)
        {
            // Only output after this point counts, so an effect printed by an earlier press is not
            // taken for this one's.
            int from = Out.Length;
            // MinValue makes the first poll press at once; each press then pushes the next one a
            // second later.
            DateTime again = DateTime.MinValue;
            WaitFor(() =>
            {
                // The effect is checked before pressing, so once it appears no further press is
                // sent.
                if (Out.Substring(from).Contains(effect))
                {
                    return true;
                }
                if (DateTime.Now > again)
                {
                    Process.SetVirtualBtn(id, btn);
                    again = DateTime.Now.AddSeconds(1);
                }
                return false;
            });
            return Out.Substring(from);
        }

        /// <summary>
        /// No output marks a weld pause once it has begun (the lines before it are printed before the pause), so the state is read.
        /// </summary>
        private static SYS_STA State(Process process)
        {
            // Reads the private field mySta by reflection; renaming or retyping that field breaks
            // every test that waits on State.
            return (SYS_STA)typeof(Process).GetField("mySta", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(process);
        }

        /// <summary>
        /// A robot that rejects its first Y jog, as a busy controller does.
        /// </summary>
        private class FirstYJogRejected : MotionDeviceStandIn
        {
            /// <summary>
            /// Set by the first Y jog only; later Y jogs and all jogs on other axes go to the base
            /// device.
            /// </summary>
            private bool myRejected = false;

            public FirstYJogRejected() : base("ABB robot")
            {
            }

            public override bool Jog(AxisType axis, int dis, int spd)
            {
                if (axis == AxisType.Y && !myRejected)
                {
                    myRejected = true;
                    // The rejected call returns false without reaching base, so it prints no Jog Y
                    // line; the Jog Y 30 line the node test expects comes from a later call.
                    return false;
                }
                return base.Jog(axis, dis, spd);
            }
        }

        /// <summary>
        /// Each search starts just past the previous match, so the lines must occur in the given
        /// order without overlapping, and a line listed twice needs two occurrences. Ordinal
        /// comparison keeps culture rules out of the match.
        /// </summary>
        private static void InOrder(string text, params string[] lines)
        {
            int at = 0;
            foreach (string line in lines)
            {
                int found = text.IndexOf(line, at, StringComparison.Ordinal);
                Assert.True(found >= 0, "'" + line + "' missing or out of order in:\n" + text);
                at = found + line.Length;
            }
        }

        /// <summary>
        /// One full cycle with frame1.csv in place: scan at 2500, recognition, shield off,
        /// approach, gun down, weld with fire on, fire off and lift, then the end-of-list line,
        /// cleaning and the reset.
        /// </summary>
        [Fact]
        public void StartScansRecognisesWeldsTheSeamFinishesAndReturnsToIdle()
        {
            using (new TestDir())
            {
                StartProcess(0, true, null);

                Press(0, VIRTUAL_BTN.START, Started);
                // reset done... marks the end of the cycle, so the order check below sees the
                // complete output.
                WaitFor(() => Out.Contains("reset done..."));

                InOrder(Out, "[ABB robot] WorkingStaOn True", "[ABB robot] SensorShieldOn True",
                    "[ABB robot] Mov TCP (2500,0,0,0,0,0)", "Recongnition Done!", "[ABB robot] SensorShieldOn False",
                    "[ABB robot] Mov RELAT (0,50,0,0,0,0), speed 50", "[ABB robot] Jog Z -2500, speed 40",
                    "[ABB robot] FireOn True", "[ABB robot] Mov RELAT_WITH_CP (5000,50,0,0,0,0), speed 100",
                    "[ABB robot] FireOn False", "[ABB robot] Jog Z 500, speed 40", "wp1 is null or not enabled...",
                    "[ABB robot] Clean station (1000,2000,500)", "[ABB robot] Reset speed 50", "reset done...");
                // Recognition leaves exactly one bitmap under Log/0 whose name ends in _1.bmp.
                Assert.Single(Directory.GetFiles("Log/0", "RecImg_*_1.bmp"));
                // RESET brings the process back to idle before the second cycle is configured.
                Press(0, VIRTUAL_BTN.RESET, "[ABB robot] Reset speed 0");

                // two corner scans, the first one positioning: the second starts shifted by the first one's distance from its edge start
                JArray file = JArray.Parse(File.ReadAllText("WorkpieceParam0.json"));
                // Scan 1 has ScanType 0 at x 2500 and scan 2 has ScanType 1 at x 3000; the
                // expected second move to 5500 is 3000 plus 2500.
                file[0]["WP"][0]["ScanNode"] = JArray.Parse("[{ 'ScanNodeID': 1, 'ScanPosX': 2500, 'ScanPosY': 0, 'ScanPosZ': 0, 'WorkPoseID': 1, 'ScanType': 0, 'GrooveType': 2, 'PathType': 1, 'RefID': 1 },"
                    + "{ 'ScanNodeID': 2, 'ScanPosX': 3000, 'ScanPosY': 0, 'ScanPosZ': 0, 'WorkPoseID': 1, 'ScanType': 1, 'GrooveType': 2, 'PathType': 1, 'RefID': 1 }]");
                File.WriteAllText("WorkpieceParam0.json", file.ToString());
                // Writes a V profile of 601 samples from x = -30 to 30 in steps of 0.1, with
                // height 50 - |x| peaking at x = 0. The invariant culture keeps the decimal
                // separator a dot.
                File.WriteAllLines("LaserFrames/0/frame1.csv", Enumerable.Range(-300, 601).Select(i => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},0", i / 10.0, 50 - Math.Abs(i / 10.0))));
                // The checks after this look only at the second cycle's output.
                int from = Out.Length;
                Press(0, VIRTUAL_BTN.START, Started);
                WaitFor(() => Out.Substring(from).Contains("reset done..."));

                InOrder(Out.Substring(from), "[ABB robot] Mov TCP (2500,0,0,0,0,0)", "[ABB robot] Mov TCP (5500,0,0,0,0,0)", "Recongnition Done!");
                Press(0, VIRTUAL_BTN.RESET, "[ABB robot] Reset speed 0");
            }
        }

        /// <summary>
        /// With retryTimes 2 on the first scan node, the same failure path is taken both for a
        /// missing frame and for a frame without a seam.
        /// </summary>
        [Fact]
        public void RecognitionWithoutFrameOrSeamRetriesThenStopsTheLine()
        {
            using (new TestDir())
            {
                StartProcess(1, false, (work, wp) => wp["ScanNode"][0]["retryTimes"] = 2);

                Press(1, VIRTUAL_BTN.START, Started);
                WaitFor(() => Out.Contains("scan has retried 2 times"));
                Press(1, VIRTUAL_BTN.RESET, "[ABB robot] Reset speed 0");
                // noFrame holds everything up to and including the first RESET; the second run is
                // the text after it.
                string noFrame = Out;
                Directory.CreateDirectory("LaserFrames/1");
                // A flat line of 801 samples from x = -40 to 40 at constant height 95: a frame is
                // read, but no lap is found.
                File.WriteAllLines("LaserFrames/1/flat.csv", Enumerable.Range(-400, 801).Select(i => (i / 10.0).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",95,0"));
                Press(1, VIRTUAL_BTN.START, Started);
                WaitFor(() => Out.Substring(noFrame.Length).Contains("scan has retried 2 times"));
                Press(1, VIRTUAL_BTN.RESET, "[ABB robot] Reset speed 0");
                string noSeam = Out.Substring(noFrame.Length);

                // Splitting on a phrase and subtracting one counts its occurrences, here two
                // failures for retryTimes 2.
                Assert.Equal(2, noFrame.Split(new[] { "get data failed" }, StringSplitOptions.None).Length - 1);
                Assert.Equal(2, noSeam.Split(new[] { "can not find lap" }, StringSplitOptions.None).Length - 1);
                // Both runs must end the scan with the shield off, and neither may reach the weld
                // move or the cycle reset.
                foreach (string run in new[] { noFrame, noSeam })
                {
                    InOrder(run, "scan has retried 2 times", "[ABB robot] SensorShieldOn False");
                    Assert.DoesNotContain("Mov RELAT", run);
                    Assert.DoesNotContain("reset done", run);
                }
            }
        }

        [Fact]
        public void StopDuringTheCycleStopsAxesFireAndShieldAndReturnsToIdle()
        {
            using (new TestDir())
            {
                // A thousand retries with no frame keep the cycle in recognition long enough for
                // STOP to land mid-cycle.
                StartProcess(2, false, (work, wp) => wp["ScanNode"][0]["retryTimes"] = 1000);
                Press(2, VIRTUAL_BTN.START, Started);
                WaitFor(() => Out.Contains("retry"));

                // Press returns only the output after the stop press, so the order check covers
                // just the stop's effects.
                string stop = Press(2, VIRTUAL_BTN.STOP, "检测到虚拟停止按键！");

                InOrder(stop, "[ABB robot] Stop ALL", "[ABB robot] SensorShieldOn False", "[ABB robot] FireOn False");
                Press(2, VIRTUAL_BTN.RESET, "[ABB robot] Reset speed 0");
            }
        }

        [Fact]
        public void GunAdjustPausesAfterGunDownSavesTheJoggedContactPointAndResumes()
        {
            using (new TestDir())
            {
                // GunAdjust true makes the cycle pause after lowering the gun and before the weld
                // move.
                Process process = StartProcess(3, true, (work, wp) => work["GunAdjust"] = true);
                Press(3, VIRTUAL_BTN.START, Started);
                WaitFor(() => State(process) == SYS_STA.WELDING_PAUSE);
                Assert.Contains("gun down done...", Out);
                Assert.DoesNotContain("RELAT_WITH_CP", Out);

                // While paused, X_FWD and Y_REV each jog 10 at speed 4; Z is left alone.
                Press(3, VIRTUAL_BTN.X_FWD, "[ABB robot] Jog X 10, speed 4");
                Press(3, VIRTUAL_BTN.Y_REV, "[ABB robot] Jog Y -10, speed 4");
                // START in this pause begins the contact point update and goes on to the weld
                // move; the pause after that move is closed by the next START.
                Press(3, VIRTUAL_BTN.START, "start cp update...");
                WaitFor(() => Out.Contains("[ABB robot] Mov RELAT_WITH_CP (5000,50,0,0,0,0), speed 100"));
                WaitFor(() => State(process) == SYS_STA.WELDING_PAUSE);
                Press(3, VIRTUAL_BTN.START, "end cp update...");
                WaitFor(() => Out.Contains("reset done..."));
                Press(3, VIRTUAL_BTN.RESET, "[ABB robot] Reset speed 0");

                JToken cp = JArray.Parse(File.ReadAllText("WorkpieceParam3.json"))[0]["WP"][0]["PathCP"].Single(c => (int)c["PathId"] == 1);
                // The saved start offset equals the summed jogs: X +10, Y -10 and no Z give (10,
                // -10, 0).
                Assert.Equal(new[] { 10, -10, 0 }, new[] { (int)cp["CpStartX"], (int)cp["CpStartY"], (int)cp["CpStartZ"] });
            }
        }

        [Fact]
        public void NodeModeWeldsTheNodesThenSeeksTheNextWorkpiece()
        {
            using (new TestDir())
            {
                // Point 3 at (5000, 2000, 0) and edge 2 from point 2 to it add a second edge; the
                // ScanNode and Path entries are cloned with id 2 and RefID 2 for it.
                Process process = StartProcess(4, true, (work, wp) =>
                {
                    ((JArray)wp["Pt"]).Add(JObject.Parse("{ 'PtID': 3, 'PtX': 5000, 'PtY': 2000, 'PtZ': 0 }"));
                    ((JArray)wp["Edge"]).Add(JObject.Parse("{ 'EdgeID': 2, 'sPtID': 2, 'ePtID': 3 }"));
                    ((JArray)wp["PathCP"]).Add(JObject.Parse("{ 'PathId': 2, 'CpStartX': 0, 'CpStartY': 0, 'CpStartZ': 0, 'CpEndX': 0, 'CpEndY': 0, 'CpEndZ': 0 }"));
                    // A PathCP with PathId 0 and start (20, 30, 40); the first cycle is expected
                    // to jog X 20, Y 30 and Z 40 at speed 300, the same three numbers.
                    wp["PathCP"][1] = JObject.Parse("{ 'PathId': 0, 'CpStartX': 20, 'CpStartY': 30, 'CpStartZ': 40 }");
                    foreach (string list in new[] { "ScanNode", "Path" })
                    {
                        JToken second = wp[list][0].DeepClone();
                        second[list == "Path" ? "PathId" : "ScanNodeID"] = 2;
                        second["RefID"] = 2;
                        ((JArray)wp[list]).Add(second);
                    }
                }, new FirstYJogRejected());
                // Node mode is set before START; the cycle then moves with WELD_NODE instead of
                // relative moves.
                process.SetWeldUnderNodeMode(true);
                Press(4, VIRTUAL_BTN.START, Started);
                WaitFor(() => State(process) == SYS_STA.WELDING_PAUSE);
                // The first node stops in a pause after cp run done!, and Jog Y 30 can only follow
                // the device's rejected first Y jog.
                InOrder(Out, "Recongnition Done!", "[ABB robot] Mov WELD_NODE (0,50,0,0,0,0), speed 300",
                    "[ABB robot] Jog Z -3000, speed 200", "[ABB robot] Jog X 20, speed 300", "[ABB robot] Jog Y 30, speed 300",
                    "[ABB robot] Jog Z 40, speed 300", "cp run done!");
                // Jog X 20 appears exactly once: the rejected Y jog does not make the X jog
                // repeat.
                Assert.Single(Out.Split(new[] { "Jog X 20" }, StringSplitOptions.None).Skip(1));

                int from = Out.Length;
                // In a pause, the START press prints a different line from Started, so Press waits
                // for that line.
                Press(4, VIRTUAL_BTN.START, "检测到虚拟继续按键！");
                WaitFor(() => Out.Contains("reset done..."));

                // The second node is at x 5000 at speed 100, followed by the end of the weld list
                // and the reset.
                InOrder(Out.Substring(from), "[ABB robot] Mov WELD_NODE (5000,50,0,0,0,0), speed 100",
                    "All weld is done!", "wp1 is null or not enabled...", "[ABB robot] Reset speed 50");
                // No RELAT move appears anywhere in the output of node mode.
                Assert.DoesNotContain("RELAT", Out);
                Press(4, VIRTUAL_BTN.RESET, "[ABB robot] Reset speed 0");

                // a break line without edges: generating its weld nodes fails, so the nodes left from the last cycle must not be welded
                JArray file = JArray.Parse(File.ReadAllText("WorkpieceParam4.json"));
                file[0]["WP"][0]["WPType"] = (int)WPType.BREAK_LINE;
                file[0]["WP"][0]["Edge"] = new JArray();
                File.WriteAllText("WorkpieceParam4.json", file.ToString());
                from = Out.Length;
                Press(4, VIRTUAL_BTN.START, Started);
                WaitFor(() => Out.Substring(from).Contains("reset done..."));

                InOrder(Out.Substring(from), "Recongnition Done!", "Generate weld path failed", "wp1 is null or not enabled...", "reset done...");
                Assert.DoesNotContain("WELD_NODE", Out.Substring(from));
                Press(4, VIRTUAL_BTN.RESET, "[ABB robot] Reset speed 0");
            }
        }

        /// <summary>
        /// Device 6 has no parameter files and is started without Init; the handler records any
        /// exception left unhandled on any thread during the half second the test waits.
        /// </summary>
        [Fact]
        public void StartOnAProcessWhoseParameterFilesCannotBeLoadedRunsNothing()
        {
            using (new TestDir())
            {
                object crash = null;
                UnhandledExceptionEventHandler onCrash = (sender, e) => crash = e.ExceptionObject;
                AppDomain.CurrentDomain.UnhandledException += onCrash;
                new Process(6).Start();
                Thread.Sleep(500);
                // The handler is removed before the assertions, so it cannot outlive the test.
                AppDomain.CurrentDomain.UnhandledException -= onCrash;

                Assert.Contains("Cannot load basic param!", Out);
                Assert.Null(crash);
            }
        }

        /// <summary>
        /// DeviceType 1 selects the device printed as 3-axis step motor. Every axis parameter gets
        /// a distinct number, so the SetPara lines show which setting went where.
        /// </summary>
        [Fact]
        public void StepMotorInitSetsTheAxesAndManualButtonsInIdleReachTheDevice()
        {
            // stems are WorkParam key stems, each completed by X, Y or Z; names are the parameter
            // names the device prints, in the same order.
            string[] stems = { "SglCirPus", "SglCirDis", "ResetDir", "ResetDirFwd", "TotalDis", "ResetPos", "JogSpd", "AwyLmtStp", "ResetSpd" };
            string[] names = { "singleCirclePulseNum", "singleCirceDis", "resetDir", "resetDirIsForward", "totalDis", "resetPosCoord", "jogSpeed", "leaveLmtStepDis", "resetSpeed" };
            // Seventeen TRM settings are given 1 to 17 in this order, so each number in the CLEAN
            // line names its source.
            string[] trm = { "TrmTpX", "TrmTpY", "TrmTpZ", "TrmClnXOfs", "TrmClnYOfs", "TrmClnDownDis", "TrmCutXOfs", "TrmCutYOfs", "TrmCutDownDis",
                "TrmSprXOfs", "TrmSprYOfs", "TrmSprDownDis", "TrmMovSpd", "TrmGunDownSpd", "TrmFeedTime", "TrmOilTime", "TrmClnTime" };
            using (new TestDir())
            {
                StartProcess(5, false, (work, wp) =>
                {
                    work["DeviceType"] = 1;
                    // X values are 100 + j, Y values 200 + j and Z values 300 + j for stem index
                    // j.
                    for (int j = 0; j < stems.Length; j++)
                    {
                        work[stems[j] + "X"] = 100 + j;
                        work[stems[j] + "Y"] = 200 + j;
                        work[stems[j] + "Z"] = 300 + j;
                    }
                    for (int j = 0; j < trm.Length; j++)
                    {
                        work[trm[j]] = j + 1;
                    }
                });
                for (int axis = 0; axis < 3; axis++)
                {
                    // The expected value for axis a and index j is 100 * (a + 1) + j; for example,
                    // axis 1 and resetDir (j = 2) give resetDir=202.
                    Assert.Contains("[3-axis step motor] SetPara axis " + axis + ", " + string.Join(" ", names.Select((n, j) => n + "=" + (100 * (axis + 1) + j))), Out);
                }

                // RESET in idle clears the working state before resetting at speed 0.
                InOrder(Press(5, VIRTUAL_BTN.RESET, "[3-axis step motor] Reset speed 0"), "[3-axis step motor] WorkingStaOn False", "Reset speed 0");
                string[][] presses =
                {
                    new[] { "X_FWD", "Jog X 1000, speed 1000" }, new[] { "X_RELEASE", "Stop X" }, new[] { "X_REV", "Jog X -1000, speed 1000" },
                    new[] { "Y_FWD", "Jog Y 1000, speed 1000" }, new[] { "Y_RELEASE", "Stop Y" }, new[] { "Y_REV", "Jog Y -1000, speed 1000" },
                    new[] { "Z_FWD", "Jog Z 1000, speed 100" }, new[] { "Z_RELEASE", "Stop Z" }, new[] { "Z_REV", "Jog Z -100, speed 100" },
                    new[] { "FIRE_ON", "FireOn True" }, new[] { "FIRE_OFF", "FireOn False" },
                    new[] { "SHIELD_ON", "SensorShieldOn True" }, new[] { "SHIELD_OFF", "SensorShieldOn False" },
                    new[] { "PRESSOR_ON", "PressingOn True" }, new[] { "PRESSOR_OFF", "PressingOn False" },
                    new[] { "CLEAN", "Clean station (1,2,3), speed 13, gun down speed 14, clean (4,5,6), cut (7,8,9), spray (10,11,12), feed 15, oil 16, clean 17" },
                    new[] { "CLEAR_WORKING_STA", "WorkingStaOn False" },
                };
                // Each press is checked against its own output. In the CLEAN line, station (1,2,3)
                // comes from TrmTpX, TrmTpY and TrmTpZ, while speed 13 and gun down speed 14 come
                // from TrmMovSpd and TrmGunDownSpd.
                foreach (string[] press in presses)
                {
                    Press(5, (VIRTUAL_BTN)Enum.Parse(typeof(VIRTUAL_BTN), press[0]), "[3-axis step motor] " + press[1]);
                }
            }
        }
    }
}

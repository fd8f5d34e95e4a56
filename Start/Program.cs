/*
 * Console entry point. It builds a Process for a device ID, subscribes message printers,
 * initializes and starts it, then turns each typed line into a virtual button press, a group ID or
 * a node mode. This continues until "quit" or end of input.
 */
using System;
using System.Linq;
using Galrovo.DevProcess;
using Galrovo.Platform;

namespace Galrovo
{
    /// <summary>
    /// 程序入口：创建并启动焊接流程，从控制台读取按键命令
    /// </summary>
    public class Program
    {
        static void PrintMessage(object sender, MessageEventArgs e)
        {
            Console.WriteLine("[message {0}] {1}", e.type, e.Message);
        }

        public static void Main(string[] args)
        {
            // int.Parse throws FormatException on a non-numeric first argument. With no argument,
            // device 0 is used.
            int devId = (args.Length > 0) ? int.Parse(args[0]) : 0;
            Process process = new Process(devId);
            process.MessageSend += PrintMessage;
            // Short-circuit evaluation means Init is skipped when myRecog is null, and the later
            // subscription to myRecog only runs after both checks pass.
            if (process.myRecog == null || !process.Init())
            {
                Console.WriteLine("Init failed");
                Environment.Exit(1);
            }
            process.myRecog.MessageSend += PrintMessage;
            process.myWeldMotion.myPathMode.MessageSend += PrintMessage;
            Console.WriteLine("Ready: " + process.IsReady());
            process.Start();

            string[] btnNames = Enum.GetNames(typeof(VIRTUAL_BTN));
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Only single-word lines match, compared case-insensitively against the enum
                // names. Any other line leaves btnName null.
                string btnName = btnNames.FirstOrDefault(n => words.Length == 1 && n.Equals(words[0], StringComparison.OrdinalIgnoreCase));
                int groupId;
                if (btnName != null)
                {
                    // SetVirtualBtn is static and keyed by devId rather than being called on the
                    // process instance.
                    Process.SetVirtualBtn(devId, (VIRTUAL_BTN)Enum.Parse(typeof(VIRTUAL_BTN), btnName));
                }
                else if (words.Length == 2 && words[0] == "group" && int.TryParse(words[1], out groupId))
                {
                    process.SetGroupId(groupId);
                }
                else if (words.Length == 2 && words[0] == "node" && (words[1] == "on" || words[1] == "off"))
                {
                    process.SetWeldUnderNodeMode(words[1] == "on");
                }
                else
                {
                    // Skip(1) omits the first enum name from the help text, though typing it still
                    // matches at 147.
                    Console.WriteLine("Type a button (" + string.Join(", ", btnNames.Skip(1)) + "), group N, node on, node off or quit");
                }
            }
            // Reached on "quit" or when ReadLine returns null at end of input, ending the process
            // with exit code 0.
            Environment.Exit(0);
        }
    }
}

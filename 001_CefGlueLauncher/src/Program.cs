/*
 * Ends one running process with a fixed name, then starts the WinForms browser executable from the
 * startup folder. It passes the caller's arguments plus two switches that load the bundled Pepper
 * Flash plugin out of process, and shows any exception in a message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CefGlue.Launcher
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Process[] processes = Process.GetProcessesByName("qpyun");
                foreach (Process process in processes)
                {
                    if (process.ProcessName.Equals("qpyun"))
                    {
                        // Only the first matching process is killed, and it is waited on so it has
                        // exited before the browser starts.
                        process.Kill();
                        process.WaitForExit();
                        break;
                    }
                }

                string plugin = Path.Combine(Application.StartupPath, "PepperFlash", "pepflashplayer.dll");
                string[] newArgs = new string[args.Length + 2];
                for (int i = 0; i < args.Length; i++)
                {
                    // Arguments containing spaces are quoted so the joined command line keeps each
                    // one whole; for example, a b becomes "a b".
                    newArgs[i] = args[i].Contains(" ") ? '"' + args[i] + '"' : args[i];
                }
                newArgs[args.Length] = "--ppapi-out-of-process";
                // The plugin path and MIME type are joined by a semicolon and quoted together,
                // since the startup path may contain spaces.
                newArgs[args.Length + 1] = "--register-pepper-plugins=" + '"' + plugin + ";application/x-shockwave-flash" + '"';
                // Each argument is followed by one space, so the string ends with a trailing
                // space.
                var arguments = newArgs.Aggregate(string.Empty, (current, newArg) => current + newArg + " ");
                var startInfo = new ProcessStartInfo { FileName = System.IO.Path.Combine(Application.StartupPath, "Xilium.CefGlue.Demo.WinForms.exe"), Arguments = arguments };
                Process.Start(startInfo);

                Application.Exit();
            }
            catch (Exception exp)
            {
                // Failures in the lookup, kill or start steps all land here.
                MessageBox.Show(exp.Message, "系统提示", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Information);   
            }
        }
    }
}

/*
 * Runs the CefGlueLauncher program under mono and checks two effects. A running process named
 * qpyun must be ended. The browser program must start with the caller's arguments plus the Pepper
 * Flash switches, which that program prints one per line. Parallel test runs are turned off for
 * the whole assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void StartEndsQpyunAndPassesArgumentsToTheBrowser()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var qpyunPath = Path.Combine(folder, "qpyun");
            // A copy of sleep renamed qpyun gives a live process with that name, which would
            // otherwise run for 60 seconds.
            File.Copy("/bin/sleep", qpyunPath);
            Process.Start("chmod", "+x " + qpyunPath).WaitForExit();
            var qpyun = Process.Start(qpyunPath, "60");

            var launcherFolder = AppDomain.CurrentDomain.BaseDirectory;
            var launcher = Process.Start(new ProcessStartInfo("mono", Path.Combine(launcherFolder, "CefGlueLauncher.exe") + " first second")
                                         {
                                             UseShellExecute = false,
                                             RedirectStandardOutput = true
                                         });
            var output = launcher.StandardOutput.ReadToEnd();
            launcher.WaitForExit();

            // Waiting at most 5 seconds for a 60-second sleep shows that the launcher ended it.
            Assert.True(qpyun.WaitForExit(5000));
            var plugin = Path.Combine(launcherFolder, "PepperFlash", "pepflashplayer.dll");
            Assert.Equal(new[]
                         {
                             "first", "second", "--ppapi-out-of-process",
                             "--register-pepper-plugins=" + plugin + ";application/x-shockwave-flash"
                         },
                         output.TrimEnd('\n').Split('\n'));
            Directory.Delete(folder, true);
        }
    }
}

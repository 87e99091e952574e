/*
 * Runs the program's Main method in-process against the file-backed catalog stub. The tests then
 * check the catalog file, the processes and the daily log file it leaves behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using K3DCOMManageStop;
using Xunit;

namespace K3DCOMManageStop.Tests
{
    /// <summary>
    /// 同一个类：各测试共用工作目录和环境变量，按顺序执行
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        private string RunMain(string catalogFile)
        {
            // The working directory and environment variable are process-wide, so both are set
            // right before each call.
            Environment.CurrentDirectory = folder;
            Environment.SetEnvironmentVariable("COMADMIN_CATALOG", catalogFile);
            typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            // The log name uses the current date in yyyyMMdd form, matching the file Main writes
            // to.
            return File.ReadAllText(Environment.CurrentDirectory + "\\Log_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        [Fact]
        public void MainKillsK3ProcessesDisablesAllApplicationsAndLogs()
        {
            // A copy of sleep named kdmain gives Main a live process with that name to kill.
            string sleep = Path.Combine(folder, "kdmain");
            File.Copy("/bin/sleep", sleep);
            Process k3 = Process.Start(sleep, "60");
            string catalogFile = Path.Combine(folder, "catalog.txt");
            File.WriteAllLines(catalogFile, new[] { "K3Server=True", "K3Report=True" });

            string log = RunMain(catalogFile);

            // Sleep would run 60 seconds, so exiting within 5 seconds shows Main killed it.
            Assert.True(k3.WaitForExit(5000));
            Assert.Equal(new[] { "K3Server=False", "K3Report=False" }, File.ReadAllLines(catalogFile));
            Assert.Contains("K3DCOMManageStop End", log);
        }

        [Fact]
        public void MainLogsErrorWhenCatalogIsMissing()
        {
            // With no catalog file, File.ReadAllLines in Populate throws, and Main should log the
            // error.
            string log = RunMain(Path.Combine(folder, "missing.txt"));

            Assert.Contains("K3DCOMManageStop Error", log);
        }

        [Fact]
        public void WriteLineAppendsTimedLineToNamedFile()
        {
            string logFile = Path.Combine(folder, "named.log");
            File.WriteAllText(logFile, "old\r\n");

            LogHelper.WriteLine(logFile, "text");

            // The old content stays, and one CRLF-terminated line is appended with a bracketed
            // timestamp.
            Assert.Matches(@"^old\r\n\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\] text\r\n$", File.ReadAllText(logFile));
        }
    }
}

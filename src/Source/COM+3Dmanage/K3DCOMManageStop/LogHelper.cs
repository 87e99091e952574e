/*
 * Appends timestamped lines to a UTF-8 log file, opening and closing the file on each call. An
 * empty file name selects a per-day file in the current working directory.
 */
using System;
using System.IO;
using System.Text;

namespace K3DCOMManageStop
{
    public class LogHelper
    {
        // 构造函数中初始化文件名
        private string logFile = "";

        public LogHelper()
        {
        }

        public LogHelper(string logFile)
        {
            this.logFile = logFile;
        }

        /// <summary>    
        /// 写入日志到文件    
        /// </summary>    
        /// <param name="logFile">日志文件名称:当logFile=""时，日志文件按日期自动分割</param>    
        /// <param name="text">日志文本</param>    
        public static void WriteLine(string logFile, string text)
        {
            // Only the exact empty string selects the daily file; a null name is not replaced.
            if (logFile == "")
            {
                logFile = GetFileName();
            }
            text += "\r\n";
            // The append flag keeps earlier entries, and the using block flushes and releases the
            // file before the method returns.
            using (StreamWriter sw = new StreamWriter(logFile, true, Encoding.UTF8))
            {
                sw.Write(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ") + text);
            }
        }

        private static string GetFileName()
        {
            // The name has the form Log_yyyyMMdd.log, so a new file starts each day; the path
            // comes from the process working directory, not the executable's folder.
            return System.Environment.CurrentDirectory + "\\Log_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
        }
    }
}

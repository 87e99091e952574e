/*
 * Stops every running instance of a fixed list of process names, then turns off every COM+
 * application in the local catalog, logging each stage to LogHelper's daily file. Main runs the
 * kill step inside its own try, so a failure there still lets the disable step run. An outer try
 * catches failures from the catalog work so the End lines are still reached, and neither exception
 * is rethrown.
 */
using System;
using System.Diagnostics;
using COMAdmin;

namespace K3DCOMManageStop
{
    public partial class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("K3DCOMManageStop start");
            bool isSuccess = false;
            LogHelper.WriteLine("", "K3DCOMManageStop start");

            try
            {
                try
                {
                    //调用结束进程方法
                    LogHelper.WriteLine("", "K3DCOMManageStop KillProcess Begin");
                    KillProcess();
                    LogHelper.WriteLine("", "K3DCOMManageStop KillProcess End");
                }
                catch (Exception)
                {
                    LogHelper.WriteLine("", "K3DCOMManageStop KillProcess error");
                }

                //调用禁用方法
                LogHelper.WriteLine("", "K3DCOMManageStop SetCOMPackageEnableAll Begin");
                // Passing false sets IsEnabled to false on each application; the method returns
                // true whenever it finishes, and catalog failures arrive as exceptions caught
                // below.
                isSuccess = SetCOMPackageEnableAll(false);
                isSuccess = SetCOMPackageEnableAll(false);
                LogHelper.WriteLine("", "K3DCOMManageStop SetCOMPackageEnableAll End");
            }
            catch (Exception)
            {
                LogHelper.WriteLine("", "K3DCOMManageStop Error");
            }

            LogHelper.WriteLine("", "K3DCOMManageStop End");
            Console.WriteLine("K3DCOMManageStop End");
        }

        /// <summary>
        /// kill 进程
        /// </summary>
        /// <returns></returns>
        private static bool KillProcess()
        {
            LogHelper.WriteLine("", "K3DCOMManageStop KillProcess  start !");
            // Names are matched without the .exe extension, as GetProcessesByName expects, and
            // each name may match several running instances.
            string[] processnameList = new string[] { "kdmain", "k3main", "kdmainnet", "k3mainnet", "kdactmgr" };
            string processname = "";
            for (int j = 0; j < processnameList.Length; j++)
            {
                processname = processnameList[j];
                Process[] process = Process.GetProcessesByName(processname);
                for (int i = 0; i < process.Length; i++)
                {
                    Process p = process[i];
                    try
                    {
                        // WaitForExit blocks until the instance has ended; a failure on one
                        // instance, such as one that already exited, is logged with its name and
                        // the loop continues with the next.
                        p.Kill();
                        p.WaitForExit();
                    }
                    catch (Exception)
                    {
                        LogHelper.WriteLine("", "K3DCOMManageStop KillProcess  " + processname + " Error !");
                    }
                }
            }
            LogHelper.WriteLine("", "K3DCOMManageStop KillProcess  end !");
            // Per-process failures are only recorded in the log, so the result is true in every
            // case that returns.
            return true;
        }

        /// <summary>
        /// 启用或禁用所有 COM+ 包
        /// </summary>
        /// <param name="enable">true 启用，false 禁用</param>
        /// <returns></returns>
        private static bool SetCOMPackageEnableAll(bool enable)
        {
            LogHelper.WriteLine("", "K3DCOMManageStop SetCOMPackageEnableAll  start !");
            COMAdminCatalog catalog = new COMAdminCatalog();
            // Populate must run before enumeration, or the collection holds no applications.
            COMAdminCatalogCollection applications = (COMAdminCatalogCollection)catalog.GetCollection("Applications");
            applications.Populate();
            foreach (COMAdminCatalogObject application in applications)
            {
                // set_Value only changes the in-memory object; nothing reaches the catalog until
                // SaveChanges, so an exception before it leaves the catalog unchanged.
                application.set_Value("IsEnabled", enable);
                LogHelper.WriteLine("", "K3DCOMManageStop SetCOMPackageEnableAll  " + application.Name + " " + enable + " !");
            }
            // Commits all queued IsEnabled changes in one call.
            applications.SaveChanges();
            LogHelper.WriteLine("", "K3DCOMManageStop SetCOMPackageEnableAll  end !");
            return true;
        }
    }
}

// Stand-in for the native log engine's entry point CoreEngineer. The real core is a mixed-mode
// Windows assembly; this one works on the SQL Server stand-in described in README.
using System;
using System.Diagnostics;
using SelsaRen.Common.Logging;

namespace SelsaRen
{
    public static partial class CoreEngineer
    {
        public static bool Initialized { get; private set; }

        public static string Version => typeof(CoreEngineer).Assembly.GetName().Version.ToString();

        public static void Initialize()
        {
            Initialized = true;
            Logger.Info("Log engine {0} initialized", Version);
        }

        /// <summary>
        /// Handle duplication inside SQL Server's process needs Windows; the stand-in finds the
        /// process and reports it. Returns 0 on success, -1 when no such process runs.
        /// </summary>
        public static int RunHandleDuplicator(string processId)
        {
            int pid;
            if (!int.TryParse(processId, out pid))
            {
                Logger.Error("Invalid process id '{0}'", processId);
                return -1;
            }
            try
            {
                using (Process process = Process.GetProcessById(pid))
                    Logger.Info("Duplicating handles of process {0} ({1})", process.ProcessName, pid);
                return 0;
            }
            catch (ArgumentException)
            {
                Logger.Error("Process {0} is not running", pid);
                return -1;
            }
        }
    }
}

/*
 * Entry point that picks a mode from the command line: with no arguments it configures logging and
 * runs the engine agent until its message loop ends; with --findhandle it configures logging,
 * optionally to a custom file, and passes a process id to CoreEngineer's handle duplicator. The
 * exit code is 0 on success or for --uninstall, -2 for an unknown first argument, -1 for an
 * exception, or the duplicator's own result.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using SelsaRen.Common.Logging;
using System.ServiceModel;
using SelsaRen.Activation;
using SelsaRen.Log;
using System.ServiceModel.Description;
using System.Windows.Forms;

namespace SelsaRen.Engine.Agent
{
    class Program
    {
        /// <summary>
        /// Sets up assembly resolution before Main runs, so types from other assemblies load
        /// through the resolver.
        /// </summary>
        static Program()
        {
            AssemblyResolver.SetupAssemblyResolver();
        }

        private const string LOG_FILENAME = @"SelsaRenEngine.log";
        private const string LOG_FOLDER = @"Log";

        private static void ConfigureEngine(string customLogPath = null)
        {
            Logger.Level = LoggingLevel.DebugMessages;
            // 10 * 1024 * 1024 is 10,485,760 bytes, the largest size set for the log.
            Logger.MaxLogSize = 10 * 1024 * 1024;
            
            if(String.IsNullOrEmpty(customLogPath))
            {
                // Default log is Log\SelsaRenEngine.log in the folder holding this executable.
                Logger.LogFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), LOG_FOLDER);

                Logger.LogFileName = LOG_FILENAME;
            }
            else
            {
                // A custom path is split into its folder and file name, e.g. D:\logs\agent.log
                // gives D:\logs and agent.log.
                Logger.LogFolder = Path.GetDirectoryName(customLogPath);
                Logger.LogFileName = Path.GetFileName(customLogPath);
            }

            Logger.Header = "AGENT";

            CoreEngineer.Initialize();
        }

        static int Main(string[] args)
        {
            try
            {
                if (args.Length == 0)
                {
                    ConfigureEngine();
                    RunAgent();
                }
                else if (args[0] == "--uninstall")
                {
                    // Returns success without doing any work.
                    return 0;
                }
                else if (args[0] == "--findhandle")
                {
                    return RunHandleDuplicator(args);
                }
                else
                {
                    return -2;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Expects --findhandle &lt;processId&gt;, optionally followed by --customlog &lt;path&gt;;
        /// with fewer than two arguments it returns -1 before logging is configured.
        /// </summary>
        private static int RunHandleDuplicator(string[] args)
        {
            if (args.Length < 2)
                return -1;

            string processIdString = args[1];

            if (args.Length >= 4 && args[2] == "--customlog")
            {
                ConfigureEngine(args[3]);
            }
            else
            {
                ConfigureEngine();
            }

            var version = Assembly.GetEntryAssembly().GetName().Version;
            Logger.Info(string.Format("SelsaRen Engine Agent {0}.{1}.{2} - Duplicating Handle", version.Major, version.Minor, version.Revision));
            return CoreEngineer.RunHandleDuplicator(processIdString);
        }

        private static void RunAgent()
        {
            EngineAgent.Instance.Run();
            // Run returns once the listener is open; this message loop then blocks the main thread
            // until Application.Exit is called by the exit request or the ping timeout.
            Application.Run();
        }
    }
}

/*
 * Entry point of the recovery application. It sets up assembly resolution, logging into a folder
 * it creates, the engine and the saved options, in that order. It then reads an optional restart
 * argument and runs the main window until it closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelsaRen.Common.Logging;
using SelsaRen.Log;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Forms;

namespace SelsaRen.Recover
{
    static class Program
    {
        /// <summary>
        /// Opens the main window; "/uac:&lt;RecoverType&gt;" (an elevated restart) opens it on that
        /// recovery.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            AssemblyResolver.SetupAssemblyResolver();
            // CreateDirectory also returns an existing folder, so the log folder is set either
            // way.
            Logger.LogFolder = Directory.CreateDirectory(RecoverCommon.DrasaNiaLogFolder).FullName;
            Logger.LogFileName = "SelsaRenRecover.log";
            Logger.Header = "RECOVER";
            SelsaRen.Log.Engine.Initialize();
            RecoverCommon.LoadOptions();

            RecoverType parsed;
            // The prefix match ignores case, and only the first matching argument counts.
            string restart = args.FirstOrDefault(a => a.StartsWith(RecoverCommon.UAC_ARGUMENT, StringComparison.OrdinalIgnoreCase));
            // Enum.TryParse here is case-sensitive and also accepts numbers: "/uac:DataDrop" gives
            // DataDrop, "/uac:3" gives LostBlobs, and "/uac:datadrop" or an empty suffix gives
            // null.
            RecoverType? recoverType = restart != null && Enum.TryParse(restart.Substring(RecoverCommon.UAC_ARGUMENT.Length), out parsed) ? parsed : (RecoverType?)null;

            Application.EnableVisualStyles();
            Application.Run(new MainForm(recoverType));
        }
    }
}

/*
 * Installs, updates and starts the remote engine agent on a SQL Server's machine. A single lazily
 * created instance builds the agent description once: its file list, install folder and
 * executable. Each public check builds a fresh AgentInstaller for the target machine address. That
 * installer is wired to an AgentHelper that stops the running engine or asks it whether an update
 * is needed. Local servers skip all of this and report success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SelsaRen.Recover.Classes
{
    public class SscInstaller
    {
        public const string AGENT_FOLDER = "SelsaRenEngine";
        private const string AGENT_EXE = "SelsaRen.Engine.Agent.exe";
        private const string AGENT_ACTIVATION_DLL = "SelsaRen.Activation.dll";
        private const string AGENT_LOGGING_DLL = "SelsaRen.Common.Logging.dll";
        private const string AGENT_COMMUNICATION_DLL = "SelsaRen.Engine.Communication.dll";
        private const string AGENT_BASE_DLL = "SelsaRen.Base.dll";
        private const string AGENT_ENGINE_DLL = "SelsaRen.Engine.dll";
        private const string AGENT_HANDLE64_EXE = "HandleDuplicatorx64.exe";
        private const string AGENT_HANDLE86_EXE = "HandleDuplicatorx86.exe";
        private const string AGENT_CORE64_DLL = "SelsaRen.LogCorex64.dll";
        private const string AGENT_CORE86_DLL = "SelsaRen.LogCorex86.dll";
        private const string VC_REDIST_64_FILENAME = "vcredist_x64.exe";
        private const string VC_REDIST_32_FILENAME = "vcredist_x86.exe";
        private const string VC_REDIST_ARGS = "/install /quiet /norestart";

        private SelsaRen.Ssc.Installer.RemoteAgent m_agent;

        /// <summary>
        /// Private, so the only instance comes from Instance.
        /// </summary>
        private SscInstaller()
        {
            List<SelsaRen.Ssc.Installer.RemoteFile> files = new List<SelsaRen.Ssc.Installer.RemoteFile>();
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_EXE));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_ACTIVATION_DLL));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_LOGGING_DLL));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_COMMUNICATION_DLL));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_BASE_DLL));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_ENGINE_DLL));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_HANDLE86_EXE));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_HANDLE64_EXE));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_CORE64_DLL));
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(AGENT_CORE86_DLL));
            // The x86 and x64 runtime installers both run with silent install arguments. Errors
            // from running the x64 one are ignored, while errors from the x86 one are not.
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(VC_REDIST_32_FILENAME) { Parameters = VC_REDIST_ARGS });
            files.Add(new SelsaRen.Ssc.Installer.RemoteFile(VC_REDIST_64_FILENAME) { Parameters = VC_REDIST_ARGS, IgnoreExecutionErrors = true });

            var appConf = new SelsaRen.Ssc.Communication.ApplicationConfiguration(
                SelsaRen.Ssc.Communication.ProductType.Engine,
                AGENT_FOLDER,
                AGENT_EXE);
            m_agent = new SelsaRen.Ssc.Installer.RemoteAgent(appConf, files);
        }

        /// <summary>
        /// Lazy in its default mode builds the instance once, on the first Instance access, even
        /// when the first calls are concurrent.
        /// </summary>
        private static readonly Lazy<SscInstaller> m_instance = new Lazy<SscInstaller>(() => new SscInstaller());
        public static SscInstaller Instance { get { return m_instance.Value; } }

        /// <summary>
        /// Callbacks for one machine address, attached to an AgentInstaller's events.
        /// </summary>
        private class AgentHelper
        {
            private string m_machineAddress;

            public AgentHelper(string machineAddress)
            {
                m_machineAddress = machineAddress;
            }

            public void StopAgent()
            {
                // Any failure, for example when no engine is reachable, is swallowed, so a failed
                // stop is not reported to the installer.
                try
                {
                    new SelsaRen.Engine.Communication.EngineController(m_machineAddress).ExitEngine();
                }
                catch { }
            }

            public bool UpdateNeeded()
            {
                try
                {
                    // Any error counts as needing an update, so an engine that cannot be reached
                    // or asked is treated as outdated.
                    return new SelsaRen.Engine.Communication.EngineController(m_machineAddress).UpdateNeeded();
                }
                catch
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Only starts an existing agent, without installing it. A null database returns false
        /// here, whereas CheckAndInstallSsc returns true for null; a local server returns true.
        /// </summary>
        public bool CheckAndStartSsc(SelsaRen.Log.Database database)
        {
            if (database == null)
                return false;

            if (database.IsServerLocal)
                return true;

            return CreateAgentInstaller(database.ServerNetBiosName).CheckAndStartAgent();
        }

        public bool CheckAndInstallSsc(SelsaRen.Log.Database database, IWin32Window parent)
        {
            if (database == null)
                return true;

            return CheckAndInstallSsc(new SelsaRen.Engine.Communication.SqlServerName(
                database.ServerInstanceName,
                database.ServerNetBiosName), parent);
        }

        /// <summary>
        /// Runs the installer inside a progress form and returns true only for DialogResult.OK;
        /// forceInstall is handed to the installer as ForceInstall.
        /// </summary>
        public bool CheckAndInstallSsc(SelsaRen.Engine.Communication.SqlServerName sqlServerName, IWin32Window parent, bool forceInstall = false)
        {
            if (sqlServerName.IsLocalServer)
                return true;

            var installer = CreateAgentInstaller(sqlServerName.MachineNetBiosAddress);
            installer.ForceInstall = forceInstall;

            return SelsaRen.Common.UI.Forms.ProgressForm.ShowProgress(
                parent,
                installer,
                false) == DialogResult.OK;
        }

        /// <summary>
        /// The host check runs before the agent is started, and the return value is the start
        /// result alone; for a local server both values are true.
        /// </summary>
        public bool CheckSsc(SelsaRen.Engine.Communication.SqlServerName sqlServerName, out bool sscHostInstalled)
        {
            if (sqlServerName.IsLocalServer)
            {
                sscHostInstalled = true;
                return true;
            }

            var installer = CreateAgentInstaller(sqlServerName.MachineNetBiosAddress);
            sscHostInstalled = installer.IsSscHostInstalled();
            return installer.CheckAndStartAgent();
        }

        /// <summary>
        /// Every call makes a new installer and helper for the address, and all of them share the
        /// one agent description.
        /// </summary>
        private SelsaRen.Ssc.Installer.AgentInstaller CreateAgentInstaller(string machineAddress)
        {
            var installer = new SelsaRen.Ssc.Installer.AgentInstaller(machineAddress, m_agent);

            var helper = new AgentHelper(machineAddress);
            installer.OnAgentUpdateNeeded += helper.UpdateNeeded;
            installer.OnStopAgent += helper.StopAgent;

            return installer;
        }
    }
}

// Stand-in for the maker's SelsaRen.Ssc remote agent installer, which copies the engine agent to a
// remote server over its admin shares and starts it there. No remote host can be reached here: the
// stand-in only asks an agent already running on the machine whether it is current.
using System;
using System.Collections.Generic;
using SelsaRen.Common.Logging;

namespace SelsaRen.Ssc.Communication
{
    public enum ProductType
    {
        Engine
    }

    public class ApplicationConfiguration
    {
        public ApplicationConfiguration(ProductType product, string agentFolder, string agentExe)
        {
            Product = product;
            AgentFolder = agentFolder;
            AgentExe = agentExe;
        }

        public ProductType Product { get; private set; }
        public string AgentFolder { get; private set; }
        public string AgentExe { get; private set; }
    }
}

namespace SelsaRen.Ssc.Installer
{
    using SelsaRen.Ssc.Communication;

    public class RemoteFile
    {
        public RemoteFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
        public string Parameters { get; set; }
        public bool IgnoreExecutionErrors { get; set; }
    }

    public class RemoteAgent
    {
        public RemoteAgent(ApplicationConfiguration configuration, List<RemoteFile> files)
        {
            Configuration = configuration;
            Files = files;
        }

        public ApplicationConfiguration Configuration { get; private set; }
        public List<RemoteFile> Files { get; private set; }
    }

    public class AgentInstaller
    {
        private readonly string m_machineAddress;
        private readonly RemoteAgent m_agent;

        public AgentInstaller(string machineAddress, RemoteAgent agent)
        {
            m_machineAddress = machineAddress;
            m_agent = agent;
        }

        public bool ForceInstall { get; set; }

        public event Func<bool> OnAgentUpdateNeeded;
        public event Action OnStopAgent;

        /// <summary>
        /// The SSC host service cannot be installed from here.
        /// </summary>
        public bool IsSscHostInstalled()
        {
            return false;
        }

        /// <summary>
        /// True when a current agent answers on the machine; installing or updating one would
        /// need the remote host, so then the agent is stopped and false is returned.
        /// </summary>
        public bool CheckAndStartAgent()
        {
            if (!ForceInstall && OnAgentUpdateNeeded != null && !OnAgentUpdateNeeded())
                return true;
            OnStopAgent?.Invoke();
            Logger.Error("{0} cannot be installed in {1} on {2}: remote installation is not available.", m_agent.Configuration.AgentExe, m_agent.Configuration.AgentFolder, m_machineAddress);
            return false;
        }
    }
}

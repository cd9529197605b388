/*
 * Client-side helpers for reaching the engine agent on another machine and for working out which
 * machine a SQL Server instance lives on. EngineController builds a new WCF client for each call
 * from EngineServer's shared binding and URI, and disposes it when the call returns. SqlServerName
 * takes the machine from an explicit NetBIOS name or from the instance name, and checks whether
 * that machine is this one.
 */
namespace SelsaRen.Engine.Communication
{
    using System.ServiceModel;
    using SelsaRen.Engine.Communication.EngineServerService;

    /// <summary>
    /// Client side of the engine agent running on the given machine.
    /// </summary>
    public class EngineController
    {
        /// <summary>
        /// Host name or address that EngineServer.GetUri puts into the net.tcp URI; it is not
        /// checked here.
        /// </summary>
        private readonly string m_machineAddress;

        public EngineController(string machineAddress)
        {
            m_machineAddress = machineAddress;
        }

        public void ExitEngine()
        {
            // A client is opened for this one call and disposed at the end of the using block,
            // which closes its channel.
            using (var client = CreateClient())
                client.ExitEngine();
        }

        /// <summary>
        /// The agent needs an update when its version differs from this one.
        /// </summary>
        public bool UpdateNeeded()
        {
            using (var client = CreateClient())
                return client.ServiceVersion() != typeof(EngineController).Assembly.GetName().Version.ToString();
        }

        private EngineServerClient CreateClient()
        {
            // Uses the same binding as the agent, so the 64 MiB quotas match on both ends.
            return new EngineServerClient(EngineServer.GetTcpBinding(), new EndpointAddress(EngineServer.GetUri(m_machineAddress)));
        }
    }

    /// <summary>
    /// A SQL Server instance name ("machine\instance") with the NetBIOS name of its machine.
    /// </summary>
    public class SqlServerName
    {
        private readonly string m_serverInstanceName;
        /// <summary>
        /// May be null or empty, and then the machine is read from the instance name.
        /// </summary>
        private readonly string m_serverNetBiosName;

        public SqlServerName(string serverInstanceName, string serverNetBiosName)
        {
            m_serverInstanceName = serverInstanceName;
            m_serverNetBiosName = serverNetBiosName;
        }

        public string MachineNetBiosAddress
        {
            get
            {
                // An explicit NetBIOS name takes precedence over the one parsed from the instance
                // name.
                if (!string.IsNullOrEmpty(m_serverNetBiosName))
                    return m_serverNetBiosName;
                // Takes the text before the first backslash: "SRV01\SQL2019" gives "SRV01", a
                // default instance "SRV01" gives itself, and null gives "".
                return (m_serverInstanceName ?? "").Split('\\')[0];
            }
        }

        public bool IsLocalServer
        {
            get
            {
                string machine = MachineNetBiosAddress;
                // "", "." and "(local)" are compared exactly, while "localhost" and this machine's
                // name ignore case, so "(LOCAL)" is not treated as local.
                return machine == "" || machine == "." || machine == "(local)" || machine.Equals("localhost", System.StringComparison.OrdinalIgnoreCase)
                    || machine.Equals(System.Environment.MachineName, System.StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}

// Stand-in for the engine's licence client, which asks the licence state of a server's instance
// (through the engine agent for remote servers). The licence server it stands for always refuses
// (see SelsaRen.Activation), so the state is evaluation.
using SelsaRen.Activation;
using SelsaRen.Engine.Communication;

namespace SelsaRen.Engine
{
    public class EngineActivationManager : ActivationManager
    {
        private EngineActivationManager(string instanceName) : base(SelsaRenProducts.Recover2018.ToString(), instanceName) { }

        /// <summary>
        /// The manager of the server's instance, or of this machine when serverName is null.
        /// </summary>
        public static EngineActivationManager CreateRecoverActivationManager(SqlServerName serverName)
        {
            return new EngineActivationManager(serverName == null ? System.Environment.MachineName : serverName.MachineNetBiosAddress);
        }
    }
}

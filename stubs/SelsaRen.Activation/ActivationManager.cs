// Stand-in for the maker's licensing library SelsaRen.Activation. It stands for a licence server
// that always refuses: no key exists, nothing written makes a licence valid, and the state is
// never Registered, so every product runs in evaluation (trial) mode.
using System;
using System.Collections.Concurrent;
using SelsaRen.Common.Logging;

namespace SelsaRen.Activation
{
    public enum ActivationState
    {
        Evaluation,
        Registered
    }

    [Serializable]
    public class ActivationInfo
    {
        public string Product { get; set; }
        public string InstanceName { get; set; }
        public ActivationState State { get; set; }
    }

    public abstract class ActivationManager
    {
        private readonly ActivationInfo m_info;

        protected ActivationManager(string product, string instanceName)
        {
            m_info = new ActivationInfo { Product = product, InstanceName = instanceName, State = ActivationState.Evaluation };
        }

        public ActivationState State => m_info.State;

        public bool LicenseIsValid => State == ActivationState.Registered;

        /// <summary>
        /// Evaluation mode runs with its limits in force.
        /// </summary>
        public bool IsRunnable => true;

        public ActivationInfo GetActivationInfo()
        {
            return new ActivationInfo { Product = m_info.Product, InstanceName = m_info.InstanceName, State = m_info.State };
        }

        /// <summary>
        /// The licence server refuses every activation: nothing is stored.
        /// </summary>
        public void WriteActivationInformation(string data)
        {
            Logger.Warning("Activation of {0} on '{1}' refused: the licence server accepts no key.", m_info.Product, m_info.InstanceName);
        }
    }

    public class Log2018ActivationManager : ActivationManager
    {
        private static readonly ConcurrentDictionary<string, Log2018ActivationManager> m_instances = new ConcurrentDictionary<string, Log2018ActivationManager>(StringComparer.OrdinalIgnoreCase);

        private Log2018ActivationManager(string instanceName) : base("Log2018", instanceName) { }

        public static Log2018ActivationManager Instance(string instanceName)
        {
            return m_instances.GetOrAdd(instanceName ?? "", n => new Log2018ActivationManager(n));
        }
    }

    public class Recover2018ActivationManager : ActivationManager
    {
        private static readonly ConcurrentDictionary<string, Recover2018ActivationManager> m_instances = new ConcurrentDictionary<string, Recover2018ActivationManager>(StringComparer.OrdinalIgnoreCase);

        private Recover2018ActivationManager(string instanceName) : base("Recover2018", instanceName) { }

        public static Recover2018ActivationManager Instance(string instanceName)
        {
            return m_instances.GetOrAdd(instanceName ?? "", n => new Recover2018ActivationManager(n));
        }
    }
}

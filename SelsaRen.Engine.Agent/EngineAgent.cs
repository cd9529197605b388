/*
 * Hosts a WCF service on this machine through which a client opens, reads and closes files and
 * reads or writes activation data for two products, and ends the process when asked or when no
 * ping arrives for five minutes. EngineAgent is a lazily created singleton: Run opens the
 * listener, which binds every EngineServer event to a private handler, and then starts the
 * watchdog timer. The file handlers share one dictionary of LocalReader objects, created on first
 * open or read and removed on close. The activation handlers pick a manager by product and
 * instance name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Timers;
using SelsaRen.Engine.Communication;
using SelsaRen.Activation;
using SelsaRen.Common.Logging;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.ServiceModel.Description;

namespace SelsaRen.Engine.Agent
{
    public class EngineAgent
    {
        /// <summary>
        /// Lazy&lt;T&gt; builds the single agent on first access to Instance, so the private
        /// constructor runs at most once.
        /// </summary>
        private static readonly Lazy<EngineAgent> m_instance = new Lazy<EngineAgent>(() => new EngineAgent());

        private EngineServer m_agentService;
        private ServiceHost m_serviceHost;
        /// <summary>
        /// Watchdog timer: pings restart it, and if it elapses the application exits.
        /// </summary>
        private System.Timers.Timer m_timer;
        /// <summary>
        /// One reader per distinct key; open and read add entries on demand and only close removes
        /// them.
        /// </summary>
        private Dictionary<LocalReaderKey, LocalReader> m_localReaders = new Dictionary<LocalReaderKey, LocalReader>();

        private EngineAgent() { }

        public static EngineAgent Instance => m_instance.Value;

        public void Run()
        {
            // Logs Major.Minor.Revision; the Build part of the version is left out.
            Logger.Info("SelsaRen Engine Agent {0}.{1}.{2} starting", Assembly.GetEntryAssembly().GetName().Version.Major, Assembly.GetEntryAssembly().GetName().Version.Minor, Assembly.GetEntryAssembly().GetName().Version.Revision);

            m_timer = new System.Timers.Timer();
            // 5 minutes is 300,000 ms, the longest a client may go without a ping before the agent
            // shuts down.
            m_timer.Interval = TimeSpan.FromMinutes(5).TotalMilliseconds;
            m_timer.Elapsed += m_timer_Elapsed;

            StartListener();

            Logger.Info("SelsaRen Engine Agent started successfully.");

            // Started only after the listener has opened, so the five-minute window counts from
            // when clients can first connect.
            m_timer.Start();

        }

        /// <summary>
        /// Maps a product to its activation manager for the given instance; any product other than
        /// Log2018 or Recover2018 yields null, which both activation handlers check for.
        /// </summary>
        ActivationManager GetActivationManager(SelsaRenProducts productId, string instanceName)
        {
    
         switch (productId)
           {
         case SelsaRenProducts.Log2018:
             return Log2018ActivationManager.Instance(instanceName);
         case SelsaRenProducts.Recover2018:
             return Recover2018ActivationManager.Instance(instanceName);
            }
            return null;
            
        }

        /// <summary>
        /// Returns the manager's ActivationInfo as BinaryFormatter bytes, or an empty array when no
        /// manager exists; exceptions from the manager or the serializer are not caught here.
        /// </summary>
        private byte[] m_agentService_OnActivationRead(SelsaRenProducts productId, string instanceName)
        {
            ActivationManager activationManager = GetActivationManager(productId, instanceName);

            if (activationManager == null)
            {
                Logger.Fatal("Couldn't create activation manager.");
                return new byte[0];
            }

            ActivationInfo info = activationManager.GetActivationInfo();

            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, info);

            return ms.ToArray();
        }

        private bool m_agentService_OnActivationWrite(SelsaRenProducts productId, string instanceName, string data)
        {
            try
            {
                ActivationManager activationManager = GetActivationManager(productId, instanceName);
                if (activationManager == null)
                {
                    Logger.Fatal("Couldn't create activation manager.");
                    return false;
                }

                activationManager.WriteActivationInformation(data);
                // The result is the license state after the write, so a write that completes but
                // leaves the license invalid still returns false.
                return activationManager.LicenseIsValid;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// Closing an unknown key does nothing. If CloseFile throws, the Remove below is skipped
        /// and the entry stays in the dictionary.
        /// </summary>
        private void m_agentService_OnCloseFile(uint sqlProcessId, short dbId, short fileId, string fileName)
        {
            try
            {
                var key = new LocalReaderKey(sqlProcessId, dbId, fileId, fileName);
                if (m_localReaders.ContainsKey(key))
                {
                    m_localReaders[key].CloseFile();
                    m_localReaders.Remove(key);
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        private void m_agentService_OnExitEngine()
        {
            Application.Exit();
        }

        /// <summary>
        /// The reader is stored before OpenFile is called, so a failed open still leaves it cached
        /// for the next open or read with the same key.
        /// </summary>
        private bool m_agentService_OnOpenFile(uint sqlProcessId, short dbId, short fileId, string fileName)
        {
            try
            {
                var key = new LocalReaderKey(sqlProcessId, dbId, fileId, fileName);
                LocalReader localReader = null;
                if (!m_localReaders.ContainsKey(key))
                {
                    localReader = new LocalReader(sqlProcessId, dbId, fileId, fileName);
                    m_localReaders.Add(key, localReader);
                }
                else
                {
                    localReader = m_localReaders[key];
                }

                return localReader.OpenFile();
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// Stop followed by Start restarts the full five-minute interval, which keeps the agent
        /// alive while the client keeps pinging.
        /// </summary>
        private void m_agentService_OnPing() 
        {
            m_timer.Stop();
            m_timer.Start();
        }
        
        /// <summary>
        /// Creates the reader when none exists for the key, so a read can arrive without an earlier
        /// open; on an exception the out values are set to null and 0 and false is returned.
        /// </summary>
        private bool m_agentService_OnReadFile(uint sqlProcessId, short dbId, short fileId, string fileName, ulong offset, uint length, out byte[] buffer, out uint readBytes)
        {
            try
            {
                var key = new LocalReaderKey(sqlProcessId, dbId, fileId, fileName);
                LocalReader localReader = null;
                if (!m_localReaders.ContainsKey(key))
                {
                    localReader = new LocalReader(sqlProcessId, dbId, fileId, fileName);
                    m_localReaders.Add(key, localReader);
                }
                else
                {
                    localReader = m_localReaders[key];
                }

                return localReader.ReadFile(offset, length, out buffer, out readBytes);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                buffer = null;
                readBytes = 0;
                return false;
            }
        }

        /// <summary>
        /// Fires once the timer has gone a full interval with no ping to restart it.
        /// </summary>
        private void m_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Exit();
        }

        private void StartListener()
        {
            // Closes a previous host first, so calling this again replaces the listener instead of
            // opening a second one on the same address.
            if (m_serviceHost != null)
                m_serviceHost.Close();

            m_agentService = new EngineServer();

            // All handlers are attached before the host opens, so no request can reach the service
            // object before its events are wired.
            m_agentService.OnPing += m_agentService_OnPing;
            m_agentService.OnExitEngine += m_agentService_OnExitEngine;

            m_agentService.OnOpenFile += m_agentService_OnOpenFile;
            m_agentService.OnCloseFile += m_agentService_OnCloseFile;
            m_agentService.OnReadFile += m_agentService_OnReadFile;

            m_agentService.OnActivationRead += m_agentService_OnActivationRead;
            m_agentService.OnActivationWrite += m_agentService_OnActivationWrite;

            NetTcpBinding serviceBinding = EngineServer.GetTcpBinding();

            string uri = EngineServer.GetUri(Environment.MachineName);

            // The host is given this one service object, so every client call goes through the
            // same EngineServer and the same reader dictionary.
            m_serviceHost = new ServiceHost(m_agentService, new Uri(uri));
            // The same machine-specific URI serves as both base address and endpoint address.
            m_serviceHost.AddServiceEndpoint(typeof(IEngineServer), serviceBinding, uri);
            m_serviceHost.Description.Behaviors.Add(new ErrorHandler());
            // A faulted host is only logged here, not reopened.
            m_serviceHost.Faulted += WcfFaulted;
            m_serviceHost.Open();
        }

        private void WcfFaulted(object sender, EventArgs e)
        {
            Logger.Fatal("Communication has faulted");
        }
    }

    /// <summary>
    /// Dictionary key for readers: equal when process id, database id and file id match and the
    /// file names match ignoring case under the invariant culture.
    /// </summary>
    internal class LocalReaderKey
    {
        public LocalReaderKey(uint sqlProcessId, short dbId, short fileId, string fileName)
        {
            this.SqlProcessId = sqlProcessId;
            this.DbId = dbId;
            this.FileId = fileId;
            this.FileName = fileName;
        }

        public short DbId { get; set; }
        public short FileId { get; set; }
        public string FileName { get; set; }
        public uint SqlProcessId { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as LocalReaderKey;
            if (other == null)
                return false;

            // For example, (10, 5, 1, "C:\Data\A.mdf") and (10, 5, 1, "c:\data\a.mdf") are the
            // same key and share one reader.
            return this.SqlProcessId == other.SqlProcessId && this.DbId == other.DbId && this.FileId == other.FileId && string.Equals(this.FileName, other.FileName, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Hashes the name with the same case-insensitive comparer Equals uses, so equal keys
            // always hash alike. The properties are settable, but changing one on a key already in
            // the dictionary would leave it unfindable.
            return this.SqlProcessId.GetHashCode() ^ this.DbId.GetHashCode() ^ this.FileId.GetHashCode() ^ (this.FileName == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.FileName));
        }
    }
}

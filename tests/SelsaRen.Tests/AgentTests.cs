/*
 * Starts the agent executable under mono as a child process and checks it over its WCF TCP client:
 * ping and exit, chunked file reads, missing files, activation reads and writes, the service
 * version, and command-line exit codes. The Agent helper's constructor starts the process and
 * retries a fresh client's Ping until the service answers, so Client is usable as soon as
 * construction returns. Dispose asks the engine to exit through EngineController and waits before
 * releasing the process. The command-line tests use RunToEnd instead and never build a client.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using SelsaRen.Activation;
using SelsaRen.Engine.Communication;
using SelsaRen.Engine.Communication.EngineServerService;
using Xunit;

namespace SelsaRen.Tests
{
    /// <summary>
    /// Runs SelsaRen.Engine.Agent.exe as a separate process, as the GUI's installer does.
    /// </summary>
    sealed class Agent : IDisposable
    {
        /// <summary>
        /// Looked up beside the test assembly, so the agent must be in the test output folder.
        /// </summary>
        public static readonly string Exe = Path.Combine(Path.GetDirectoryName(typeof(Agent).Assembly.Location), "SelsaRen.Engine.Agent.exe");
        public readonly Process Process;
        public readonly EngineServerClient Client;

        public Agent()
        {
            Process = Run();
            // Tries i = 0 to 100, sleeping 200 ms after each failure (about 20 seconds in all);
            // the filter stops matching at i = 100, so that last failure leaves the constructor.
            for (int i = 0; ; i++)
            {
                // Built anew on every try because a failed call can leave a WCF client faulted.
                Client = new EngineServerClient(EngineServer.GetTcpBinding(), new EndpointAddress(EngineServer.GetUri(Environment.MachineName)));
                try { Client.Ping(); break; }
                catch (Exception) when (i < 100) { System.Threading.Thread.Sleep(200); }
            }
        }

        public static Process Run(params string[] args)
        {
            // Arguments are joined with single spaces and not quoted, so an argument holding a
            // space would arrive as several.
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { Exe }.Concat(args))) { UseShellExecute = false };
            return Process.Start(info);
        }

        public static int RunToEnd(params string[] args)
        {
            using (var p = Run(args))
            {
                // Waits with no time limit.
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public void Dispose()
        {
            // Skipped when the agent has already exited, as it has after the exit test.
            if (!Process.HasExited)
            {
                // A CommunicationException from the exit request is swallowed so the wait and
                // Dispose still run; the wait is capped at 30 seconds.
                try { new EngineController(Environment.MachineName).ExitEngine(); } catch (CommunicationException) { }
                Process.WaitForExit(30000);
            }
            Process.Dispose();
        }
    }

    [Collection("agent")]
    public class AgentTests
    {
        [Fact]
        public void PingAnswersAndExitEngineEndsTheAgent()
        {
            using (var agent = new Agent())
            {
                agent.Client.Ping();
                new EngineController(Environment.MachineName).ExitEngine();
                // A separate controller's ExitEngine must end the process within 30 seconds with
                // exit code 0.
                Assert.True(agent.Process.WaitForExit(30000));
                Assert.Equal(0, agent.Process.ExitCode);
            }
        }

        [Fact]
        public void ReadFileInChunksReturnsTheFileUnchanged()
        {
            string file = Path.GetTempFileName();
            // 307,217 bytes: four full 64 KiB reads and a short fifth of 45,073 bytes, which ends
            // the loop; the fixed seed makes the content the same on every run.
            var data = new byte[300 * 1024 + 17];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(file, data);
            using (var agent = new Agent())
            {
                // The same three leading arguments and path are passed to open, read and close.
                Assert.True(agent.Client.OpenFile(42, 5, 1, file));
                var read = new MemoryStream();
                byte[] buffer;
                uint readBytes;
                do
                {
                    // The offset is the byte count gathered so far; a read shorter than 64 KiB
                    // ends the loop.
                    Assert.True(agent.Client.ReadFile(42, 5, 1, file, (ulong)read.Length, 64 * 1024, out buffer, out readBytes));
                    read.Write(buffer, 0, (int)readBytes);
                } while (readBytes == 64 * 1024);
                agent.Client.CloseFile(42, 5, 1, file);
                Assert.Equal(data, read.ToArray());
            }
            File.Delete(file);
        }

        [Fact]
        public void MissingFileCannotBeOpenedOrRead()
        {
            // A GUID name in the temp folder that is never created.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mdf");
            using (var agent = new Agent())
            {
                byte[] buffer;
                uint readBytes;
                Assert.False(agent.Client.OpenFile(1, 1, 1, file));
                Assert.False(agent.Client.ReadFile(1, 1, 1, file, 0, 100, out buffer, out readBytes));
                // A failed read leaves buffer null and readBytes 0.
                Assert.Null(buffer);
                Assert.Equal(0u, readBytes);
            }
        }

        [Fact]
        public void ActivationIsReadButNeverAccepted()
        {
            using (var agent = new Agent())
            {
                // The read result is BinaryFormatter bytes of an ActivationInfo for the named
                // instance.
                var info = (ActivationInfo)new BinaryFormatter().Deserialize(new MemoryStream(agent.Client.ActivationRead(SelsaRenProducts.Recover2018, "SQL01")));
                Assert.Equal("SQL01", info.InstanceName);
                Assert.NotEqual(ActivationState.Registered, info.State);
                Assert.False(agent.Client.ActivationWrite(SelsaRenProducts.Recover2018, "SQL01", "any key"));
                Assert.False(agent.Client.ActivationWrite(SelsaRenProducts.Log2018, "SQL01", "any key"));
                // For this product the read returns an empty array instead.
                Assert.Empty(agent.Client.ActivationRead(SelsaRenProducts.Audit2016, "SQL01"));
            }
        }

        [Fact]
        public void ServiceVersionMatchesTheClient()
        {
            using (var agent = new Agent())
            {
                Assert.Equal(typeof(EngineServer).Assembly.GetName().Version.ToString(), agent.Client.ServiceVersion());
                // The client and the service report the same assembly version, so no update is
                // wanted.
                Assert.False(new EngineController(Environment.MachineName).UpdateNeeded());
            }
        }

        [Fact]
        public void CommandLineModes()
        {
            // Exit codes: 0 for --uninstall, 254 for an unknown option, 255 for --findhandle with
            // no process id.
            Assert.Equal(0, Agent.RunToEnd("--uninstall"));
            Assert.Equal(254, Agent.RunToEnd("--bogus"));
            Assert.Equal(255, Agent.RunToEnd("--findhandle"));
        }

        [Fact]
        public void FindHandleLogsToTheCustomLog()
        {
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            Assert.Equal(0, Agent.RunToEnd("--findhandle", Process.GetCurrentProcess().Id.ToString(), "--customlog", log));
            Assert.Contains("Duplicating Handle", File.ReadAllText(log));
            // A process id that is not running makes --findhandle end with 255 and log that fact.
            Assert.Equal(255, Agent.RunToEnd("--findhandle", "999999999", "--customlog", log));
            Assert.Contains("is not running", File.ReadAllText(log));
        }
    }
}

// Part of the SQL Server stand-in (README, "SQL Server stand-in"): a folder per instance under
// the root that SELSAREN_SQLSERVER_ROOT names, a folder per database inside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelsaRen.Common.Db
{
    /// <summary>
    /// Raised where SQL Server would refuse the connection or the statement.
    /// </summary>
    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message) { }
    }

    public sealed class SqlServerInstance
    {
        public const string ROOT_VARIABLE = "SELSAREN_SQLSERVER_ROOT";
        public const string MASTER = "master";
        private readonly Dictionary<string, string> m_settings;

        private SqlServerInstance(string name, string folder)
        {
            Name = name;
            Folder = folder;
            m_settings = ReadSettings(Path.Combine(folder, "instance.ini"));
        }

        public static string Root
        {
            get
            {
                return Environment.GetEnvironmentVariable(ROOT_VARIABLE) ??
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelsaRen", "SqlServer");
            }
        }

        public string Name { get; private set; }
        public string Folder { get; private set; }

        public Version Version
        {
            get
            {
                string version;
                return new Version(m_settings.TryGetValue("version", out version) ? version : "13.0.1601.5");
            }
        }

        public bool IsAzure
        {
            get
            {
                string azure;
                return m_settings.TryGetValue("azure", out azure) && bool.Parse(azure);
            }
        }

        public IEnumerable<string> Databases
        {
            get { return new[] { MASTER }.Concat(Directory.GetDirectories(Folder).Select(Path.GetFileName).Where(n => !n.Equals(MASTER, StringComparison.OrdinalIgnoreCase))); }
        }

        /// <summary>
        /// The instance of the given server name ("machine" or "machine\instance", '\' stored as '_').
        /// </summary>
        public static SqlServerInstance Find(string serverName)
        {
            string folder = string.IsNullOrEmpty(serverName) || !Directory.Exists(Root) ? null :
                Directory.GetDirectories(Root).FirstOrDefault(d => Path.GetFileName(d).Equals(serverName.Replace('\\', '_'), StringComparison.OrdinalIgnoreCase));
            if (folder == null)
                throw new DatabaseException(string.Format("A network-related or instance-specific error occurred while establishing a connection to SQL Server '{0}'. The server was not found or was not accessible.", serverName));
            return new SqlServerInstance(serverName, folder);
        }

        /// <summary>
        /// Windows authentication is always accepted; a SQL login needs a "login=user:password" line.
        /// </summary>
        public void Login(bool trusted, string user, string password)
        {
            if (!trusted && !File.ReadAllLines(Path.Combine(Folder, "instance.ini")).Any(l => l.Trim() == "login=" + user + ":" + password))
                throw new DatabaseException(string.Format("Login failed for user '{0}'.", user));
        }

        public string DatabaseFolder(string database)
        {
            if (string.IsNullOrEmpty(database) || database.Equals(MASTER, StringComparison.OrdinalIgnoreCase))
                return Directory.CreateDirectory(Path.Combine(Folder, MASTER)).FullName;
            string folder = Directory.GetDirectories(Folder).FirstOrDefault(d => Path.GetFileName(d).Equals(database, StringComparison.OrdinalIgnoreCase));
            if (folder == null)
                throw new DatabaseException(string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database));
            return folder;
        }

        public static Dictionary<string, string> ReadSettings(string file)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                        settings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            return settings;
        }
    }
}

// Stand-in for the maker's SelsaRen.Common.Db client, working against the SQL Server stand-in
// (SqlServerInstance): connections, versions, the database catalog, and batches, which the
// stand-in records in the database's batches.sql.
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace SelsaRen.Common.Db
{
    public interface IDatabaseInfo
    {
        string ServerName { get; }
        bool TrustedConnection { get; }
        string Login { get; }
        string Password { get; }
        string DatabaseName { get; }
    }

    public class CurrentSession : IDatabaseInfo
    {
        public CurrentSession()
        {
            TrustedConnection = true;
            StoreEncryptedPassword = true;
        }

        public CurrentSession(IDatabaseInfo info) : this()
        {
            Clone(info);
        }

        public string ServerName { get; set; }
        public bool TrustedConnection { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string DatabaseName { get; set; }
        public bool StoreEncryptedPassword { get; set; }

        public void Clone(IDatabaseInfo info)
        {
            ServerName = info.ServerName;
            TrustedConnection = info.TrustedConnection;
            Login = info.Login;
            Password = info.Password;
            DatabaseName = info.DatabaseName;
        }
    }

    public class Database
    {
        private static readonly Regex s_catalogQuery = new Regex(@"^\s*select\s+name(?:\s+as\s+(\w+))?\s+from\s+master\.\.sysdatabases\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex s_createDatabase = new Regex(@"^\s*CREATE\s+DATABASE\s+\[((?:[^\]]|\]\])+)\]\s*;?\s*$", RegexOptions.IgnoreCase);
        private readonly IDatabaseInfo m_info;
        private SqlServerInstance m_instance;
        private string m_folder;

        public Database(IDatabaseInfo info)
        {
            m_info = info;
        }

        public int DBVersion { get { return Connected.Version.Major * 10; } }

        public Version ServerVersion { get { return Connected.Version; } }

        public bool IsSQLAzure { get { return Connected.IsAzure; } }

        private SqlServerInstance Connected
        {
            get
            {
                if (m_instance == null)
                    throw new InvalidOperationException("The connection is closed.");
                return m_instance;
            }
        }

        public void Connect()
        {
            var instance = SqlServerInstance.Find(m_info.ServerName);
            instance.Login(m_info.TrustedConnection, m_info.Login, m_info.Password);
            m_folder = instance.DatabaseFolder(m_info.DatabaseName);
            m_instance = instance;
        }

        public void CloseConnection()
        {
            m_instance = null;
        }

        /// <summary>
        /// Runs one batch. The stand-in answers the catalog query and CREATE DATABASE, and records
        /// every other batch in the database's batches.sql.
        /// </summary>
        public DataTable ExecuteQuery(string query)
        {
            if (m_instance == null)
                Connect();
            if (!Directory.Exists(m_folder))
                throw new DatabaseException(string.Format("Database '{0}' does not exist.", m_info.DatabaseName));

            var result = new DataTable();
            Match match = s_catalogQuery.Match(query);
            if (match.Success)
            {
                result.Columns.Add(match.Groups[1].Success ? match.Groups[1].Value : "name", typeof(string));
                foreach (string name in m_instance.Databases)
                    result.Rows.Add(name);
                return result;
            }

            match = s_createDatabase.Match(query);
            if (match.Success)
            {
                string name = match.Groups[1].Value.Replace("]]", "]");
                string folder = Path.Combine(m_instance.Folder, name);
                if (Directory.Exists(folder))
                    throw new DatabaseException(string.Format("Database '{0}' already exists. Choose a different database name.", name));
                Directory.CreateDirectory(folder);
            }

            File.AppendAllText(Path.Combine(m_folder, "batches.sql"), query + Environment.NewLine + "GO" + Environment.NewLine);
            return result;
        }
    }
}

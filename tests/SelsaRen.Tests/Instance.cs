/*
 * Builds, once per test process, a folder tree under the temp folder that SqlServerInstance reads
 * as an instance named after this machine, and adds shop databases to it as tab-separated text
 * files. The static constructor creates the instance folder with its instance.ini and points
 * SqlServerInstance.ROOT_VARIABLE at the root, so the first use of any member of this class sets
 * everything up. CreateShop adds a database folder with a data file, a log file and a backup file,
 * all built on the Orders table records.
 */
using System;
using System.IO;
using SelsaRen.Common.Db;

namespace SelsaRen.Tests
{
    /// <summary>
    /// A SQL Server stand-in instance named after this machine, in a folder of the test run.
    /// </summary>
    static class Instance
    {
        /// <summary>
        /// The process id keeps test runs running side by side out of each other's folders.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "selsaren-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);
        public static readonly string Server = Environment.MachineName;
        public static readonly string Folder = Path.Combine(Root, Server);

        static Instance()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(Path.Combine(Folder, "instance.ini"), new[] { "version=13.0.4001.0", "login=sa:Secret1" });
            // Set in this process's environment, so agent processes started afterwards inherit it.
            Environment.SetEnvironmentVariable(SqlServerInstance.ROOT_VARIABLE, Root);
        }

        /// <summary>
        /// One table record for table 1 and a column record for each of its five columns, in order
        /// Id, Customer, Note, Paid, Stamp; Row in the export tests fills them by this position.
        /// </summary>
        public const string Orders = "table\t1\tdbo\tOrders\ncolumn\t1\tId\tint\tidentity\tpk\ncolumn\t1\tCustomer\tnvarchar(50)\tnull\tcollate=Latin1_General_CI_AS\ncolumn\t1\tNote\tnvarchar(max)\tnull\ncolumn\t1\tPaid\tbit\ncolumn\t1\tStamp\ttimestamp\n";

        /// <summary>
        /// Orders (live, deleted, truncated rows, blobs), sales.Notes, a dropped dbo.Old; a log with
        /// two deletes and a drop; a backup with a full and a log set.
        /// </summary>
        public static string CreateShop(string name)
        {
            string folder = Path.Combine(Folder, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "database.ini"), "recovery=Full\n");
            // In C# source \\N and \\t are two characters each, a backslash and a letter, not a
            // tab.
            File.WriteAllText(Path.Combine(folder, name + ".mdf"), Orders +
                "row\t1\t1\tAnn\t\\N\t1\t0x01\n" +
                "deleted\t1\t2\tBob's\tlong\\ttext\t0\t0x02\n" +
                "truncated\t1\t3\tCy\t\\N\t1\t0x03\n" +
                "blob\t1\t0x414243\ndeletedblob\t1\t0x444546\n" +
                "table\t2\tsales\tNotes\ncolumn\t2\tText\tvarchar(20)\tnull\n" +
                "deleted\t2\tnote\ntruncated\t2\tgone\n" +
                "table\t3\tdbo\tOld\tdropped\ncolumn\t3\tCode\tchar(3)\ncolumn\t3\tAt\tdatetime\nrow\t3\tabc\t2026-11-30T08:30:15.250\n");
            // The records are not in time order: the third line's time falls between those of the
            // first two.
            File.WriteAllText(Path.Combine(folder, name + "_log.ldf"),
                "delete\t2026-12-01T10:00:00\t1\t5\tEve\t\\N\t1\t0x05\n" +
                "delete\t2026-12-05T10:00:00\t1\t6\tFay\t\\N\t0\t0x06\n" +
                "delete\t2026-12-01T11:00:00\t2\tlogged note\n" +
                "drop\t2026-12-03T09:00:00\t3\n");
            // Two backup sets, a database set carrying Orders with one row and a log set with one
            // delete; each header names this database and this server.
            File.WriteAllText(Path.Combine(folder, name + ".bak"),
                "backup\t1\tDatabase\t" + name + "\t" + Server + "\t2026-12-02T00:00:00\n" + Orders + "row\t1\t9\tZoe\t\\N\t1\t0x09\n" +
                "backup\t2\tTransactionLog\t" + name + "\t" + Server + "\t2026-12-06T00:00:00\n" +
                "delete\t2026-12-04T10:00:00\t1\t7\tGus\t\\N\t1\t0x07\n");
            return folder;
        }
    }
}

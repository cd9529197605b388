/*
 * Tests the recovery engine without the window, mostly by running one recovery into a script and
 * checking its text. Most tests go through Script, which makes or reuses a Shop database, opens a
 * RecoverVisitor writing recovered.sql and opens a RecoveryWizard on the database. It then runs
 * the test's callback with both, disposes the wizard, closes the visitor and returns the decoded
 * file. Other tests drive the blob and database visitors, the trial mode and stop requests
 * directly, and check that bad connections and wrong or damaged source files are refused with
 * exceptions.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using SelsaRen.Engine;
using SelsaRen.Log;
using SelsaRen.Recover;
using SelsaRen.Recover.Exports;
using Xunit;

namespace SelsaRen.Tests
{
    public class RecoveryTests
    {
        /// <summary>
        /// Start and end of the time range passed to the log-based recoveries.
        /// </summary>
        private static readonly DateTime December1 = new DateTime(2026, 12, 1), December4Noon = new DateTime(2026, 12, 4, 12, 0, 0);

        private static SelsaRen.Log.Database Connect(string database)
        {
            // Connects to the test server with Windows authentication.
            return SelsaRen.Log.Engine.CreateDatabase(new SelsaRen.Log.Database.ConnectionProperties { server = Instance.Server, ntAuthentication = true, database = database });
        }

        private static ReadOnlyCollection<T> List<T>(params T[] items)
        {
            // Wraps the arguments in the read-only collections the recovery methods take.
            return items.ToList().AsReadOnly();
        }

        /// <summary>
        /// Runs a recovery on a new copy of the Shop database into a script, which it returns.
        /// </summary>
        private static string Script(Action<RecoveryWizard, RecoverVisitor, string> run, bool trial = false, string name = null)
        {
            // A folder the caller has already prepared under this name is reused, as the
            // evaluation test does; otherwise a new Shop database is made.
            name = name ?? "Shop" + Guid.NewGuid().ToString("N");
            string folder = Directory.Exists(Path.Combine(Instance.Folder, name)) ? Path.Combine(Instance.Folder, name) : Instance.CreateShop(name);
            string script = Path.Combine(folder, "recovered.sql");
            // The fifth argument is false for a script here and true in the blob test, where the
            // path is a folder.
            var visitor = new RecoverVisitor(Instance.Server, name, script, trial, false, SqlServerVersion.Sql2016);
            // The visitor is opened before the run and closed after the wizard is disposed, and
            // the file is read only after Close.
            visitor.Open();
            using (RecoveryWizard wizard = SelsaRen.Log.Engine.CreateRecoveryWizard(Connect(name)))
                run(wizard, visitor, folder);
            visitor.Close();
            byte[] bytes = System.IO.File.ReadAllBytes(script);
            // The file must start with the UTF-16 little-endian byte-order mark FF FE; the text is
            // decoded from the bytes after it.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes.Take(2));
            return Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
        }

        private static string Lines(params string[] lines)
        {
            // Ends with a newline too, so a block of whole lines can be matched: Lines("a", "b")
            // gives a, newline, b, newline.
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        private static string File(string folder, string pattern)
        {
            // Single throws unless exactly one file matches, such as the one *.ldf of a Shop
            // database.
            return Directory.GetFiles(folder, pattern).Single();
        }

        [Fact]
        public void DeletedRowsWithLogDataAreTheDeletesOfTheSelectedTablesInTheRange()
        {
            // Both the online log and the backup are sources; only table ID 1 is selected, over
            // the range above.
            string script = Script((wizard, visitor, folder) => wizard.RecoverDeletedRowsWithLogData(
                List(new SourceProperties(SourceType.OnlineTransactionLog, File(folder, "*.ldf")), new SourceProperties(SourceType.BackupFile, File(folder, "*.bak"))),
                December1, December4Noon, List(1), visitor));
            Assert.StartsWith("--\tCreated with SelsaRen Recover", script);
            // The rows of one table are wrapped in IDENTITY_INSERT ON and OFF, and the block ends
            // with a comment giving the row count.
            Assert.Contains(Lines("--\tRECOVERED ROWS FROM [dbo].[Orders], ID = 1", "SET IDENTITY_INSERT [dbo].[Orders] ON", "INSERT INTO [dbo].[Orders] ([Id], [Customer], [Note], [Paid]) VALUES (5, N'Eve', NULL, 1)"), script);
            Assert.Contains(Lines("VALUES (7, N'Gus', NULL, 1)", "SET IDENTITY_INSERT [dbo].[Orders] OFF", "--\tRECOVERED 2 ROWS."), script);
            Assert.DoesNotContain("Fay", script);
            Assert.DoesNotContain("logged note", script);
            Assert.Contains("PRINT 'FINISHED RUNNING RECOVERY SCRIPT'", script);
            // A visitor made without the trial flag writes no evaluation warning.
            Assert.DoesNotContain("evaluation", script);
        }

        [Fact]
        public void DeletedRowsWithNoLogDataAreTheDeletedRowsOfTheDataFile()
        {
            // Tables are chosen by object ID, here 1 and 2.
            string script = Script((wizard, visitor, folder) => wizard.RecoverDeletedRowsWithNoLogData(List(1, 2), visitor));
            // Checks escaping: a quote inside a value is doubled, and text holding a tab is
            // wrapped and given its column's collation.
            Assert.Contains("VALUES (2, N'Bob''s', (N'long\ttext') COLLATE SQL_Latin1_General_CP1_CI_AS, 0)", script);
            Assert.Contains("INSERT INTO [sales].[Notes] ([Text]) VALUES ('note')", script);
            Assert.DoesNotContain("Ann", script);
        }

        [Fact]
        public void TruncatedRowsOfTheSelectedTables()
        {
            string script = Script((wizard, visitor, folder) => wizard.RecoverTruncatedRows(List(2), visitor));
            Assert.Contains("INSERT INTO [sales].[Notes] ([Text]) VALUES ('gone')", script);
            Assert.DoesNotContain("Cy", script);
        }

        [Fact]
        public void DroppedTablesWithAndWithoutLogData()
        {
            // The exact text expected for the dropped table, with CRLF line breaks and tabs,
            // guarded by an existence check that prints a message when the table is already there.
            const string create = "IF EXISTS(SELECT * FROM sysobjects WHERE id = OBJECT_ID(N'[dbo].[Old]') AND OBJECTPROPERTY(id, N'IsTable') = 1)\r\n\tPRINT 'Table [dbo].[Old] already exists.'\r\nELSE\r\n\tCREATE TABLE [dbo].[Old] /* ID = 3 */\r\n\t(\r\n\t\t[Code] char(3) COLLATE SQL_Latin1_General_CP1_CI_AS NOT NULL,\r\n\t\t[At] datetime NOT NULL\r\n\t)";
            Func<string, ReadOnlyCollection<SourceProperties>> log = folder => List(new SourceProperties(SourceType.OnlineTransactionLog, File(folder, "*.ldf")));
            string inRange = Script((wizard, visitor, folder) => wizard.RecoverDroppedObjectsAndDataWithLogData(log(folder), December1, December4Noon, visitor, true, true));
            Assert.Contains(create, inRange);
            Assert.Contains("INSERT INTO [dbo].[Old] ([Code], [At]) VALUES ('abc', '2026-11-30T08:30:15.250')", inRange);

            // A range that starts at the end of the first one must leave the dropped table out.
            string outOfRange = Script((wizard, visitor, folder) => wizard.RecoverDroppedObjectsAndDataWithLogData(log(folder), December4Noon, DateTime.MaxValue, visitor, true, true));
            Assert.DoesNotContain("[dbo].[Old]", outOfRange);

            // Without log data, structure true and data false must give the CREATE and no INSERT.
            string structure = Script((wizard, visitor, folder) => wizard.RecoverDroppedObjectsAndDataWithNoLogData(visitor, true, false));
            Assert.Contains(create, structure);
            Assert.DoesNotContain("INSERT", structure);
        }

        [Fact]
        public void BlobsAndDeletedBlobsBecomeFiles()
        {
            string name = "Shop" + Guid.NewGuid().ToString("N");
            string folder = Instance.CreateShop(name);
            // Live blobs run first, then deleted ones, each into its own folder that already holds
            // a longer file of the same name; the check shows the recovered blob replaces that
            // file's whole content.
            foreach (bool deleted in new[] { false, true })
            {
                string blobs = Path.Combine(folder, deleted ? "deleted" : "live");
                System.IO.File.WriteAllText(Path.Combine(Directory.CreateDirectory(blobs).FullName, "Blob_Orders_0.blob"), "an older and longer file");
                var visitor = new RecoverVisitor(Instance.Server, name, blobs, false, true, SqlServerVersion.Sql2016);
                using (RecoveryWizard wizard = SelsaRen.Log.Engine.CreateRecoveryWizard(Connect(name)))
                {
                    if (deleted)
                        wizard.RecoverDeletedBlobs(visitor);
                    else
                        wizard.RecoverBlobs(visitor);
                }
                Assert.Equal(1u, visitor.RowsRecovered);
                Assert.Equal(deleted ? "DEF" : "ABC", System.IO.File.ReadAllText(Path.Combine(blobs, "Blob_Orders_0.blob")));
            }
            // An empty output path is refused by the constructor.
            Assert.Throws<ArgumentException>(() => new RecoverVisitor(Instance.Server, name, "", false, true, SqlServerVersion.Sql2016));
        }

        [Fact]
        public void BackupDataIsReadThroughAnOfflineDatabase()
        {
            OfflineDatabase offline = null;
            string script = Script((wizard, visitor, folder) =>
            {
                var backup = new SourceProperties(SourceType.BackupFile, File(folder, "*.bak"));
                backup.BackupSetPositions.Add(1);
                // offline is kept outside the callback so its table list can be checked after
                // Script returns.
                offline = SelsaRen.Log.Engine.CreateOfflineDatabase(List(backup));
                wizard.ReadBackupData(offline, List(1), visitor, true, true);
            });
            Assert.Equal("[dbo].[Orders]", offline.Tables.Single().FullName);
            // The column definitions come from the backup, including the identity column and its
            // collation.
            Assert.Contains("\tCREATE TABLE [dbo].[Orders] /* ID = 1 */\r\n\t(\r\n\t\t[Id] int NOT NULL IDENTITY,\r\n\t\t[Customer] nvarchar(50) COLLATE Latin1_General_CI_AS NULL,", script);
            Assert.Contains("VALUES (9, N'Zoe', NULL, 1)", script);
        }

        [Fact]
        public void LostDataIsReadFromDetachedDataFiles()
        {
            string script = Script((wizard, visitor, folder) =>
                wizard.RecoverLostData(List(new SourceProperties(SourceType.DetachedDataFile, File(folder, "*.mdf"))), SqlServerVersion.Sql2016, visitor));
            Assert.Contains("CREATE TABLE [sales].[Notes]", script);
            Assert.Contains("VALUES (1, N'Ann', NULL, 1)", script);
            // The dropped table is not among the detached file's tables.
            Assert.DoesNotContain("[dbo].[Old]", script);
        }

        [Fact]
        public void EvaluationRecoversEveryTenthRowAndSaysSo()
        {
            string name = "Many" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(Instance.Folder, name));
            // Builds a data file by hand, the Shop orders followed by 25 deleted rows numbered 1
            // to 25, then passes trial and this name to Script.
            System.IO.File.WriteAllText(Path.Combine(Instance.Folder, name, "data.mdf"), Instance.Orders +
                string.Concat(Enumerable.Range(1, 25).Select(i => "deleted\t1\t" + i + "\tC" + i + "\t\\N\t1\t0x01\n")));
            string script = Script((wizard, visitor, folder) => wizard.RecoverDeletedRowsWithNoLogData(null, visitor), true, name);
            Assert.Contains("PRINT 'WARNING: SelsaRen Recover is under evaluation on this server and only every 10th row has been recovered.'", script);
            // With 25 deleted rows and every tenth kept, rows 1, 11 and 21 remain, three in all;
            // splitting an INSERT line at commas puts the customer value at index 4.
            Assert.Equal(new[] { "N'C1'", "N'C11'", "N'C21'" }, script.Split('\n').Where(l => l.StartsWith("INSERT")).Select(l => l.Split(',')[4].Trim()));
            Assert.Contains("--\tRECOVERED 3 ROWS.", script);
        }

        [Fact]
        public void RowsOfAnUnknownTableBecomeAnErrorComment()
        {
            string script = Script((wizard, visitor, folder) =>
            {
                // A row with a null table and one field on the orders' first column is fed
                // straight to the visitor, which writes an error comment in place of an INSERT.
                ITable orders = SelsaRen.Log.Engine.CreateOfflineDatabase(List(new SourceProperties(SourceType.DetachedDataFile, File(folder, "*.mdf")))).Tables.First();
                ((IRowVisitor)visitor).Visit(new Row(null, new[] { new Field((Column)orders.Columns[0], 4) }));
            });
            Assert.Contains("--\tCOULD NOT RETRIEVE TABLE INFORMATION: ON UNKNOWN", script);
        }

        [Fact]
        public void StopRequestEndsTheRun()
        {
            int rows = 0;
            string script = Script((wizard, visitor, folder) =>
            {
                // Progress records the rows recovered so far, and the stop check asks to stop once
                // one row is counted, so the script holds exactly one INSERT.
                wizard.OnRecoveryProgress += (done, recovered, objects, next) => rows = (int)recovered;
                wizard.OnCheckRecoveryStop += w => rows == 1;
                wizard.RecoverDeletedRowsWithNoLogData(null, visitor);
            });
            Assert.Equal(1, rows);
            Assert.Single(script.Split('\n'), l => l.StartsWith("INSERT"));
        }

        [Fact]
        public void RecoverDatabaseVisitorSendsItsBatchesAndReportsErrors()
        {
            string name = "Shop" + Guid.NewGuid().ToString("N");
            string folder = Instance.CreateShop(name);
            var master = new SelsaRen.Common.Db.Database(new SelsaRen.Common.Db.CurrentSession { ServerName = Instance.Server, DatabaseName = "master" });
            // Creating the target twice must fail the second time, and the new database must then
            // be listed in sysdatabases.
            master.ExecuteQuery("CREATE DATABASE [" + name + "_new]");
            Assert.Throws<SelsaRen.Common.Db.DatabaseException>(() => master.ExecuteQuery("CREATE DATABASE [" + name + "_new]"));
            Assert.Contains(name + "_new", master.ExecuteQuery("select name as name from master..sysdatabases ").Rows.Cast<System.Data.DataRow>().Select(r => (string)r["name"]));

            // First the target exists; then its folder is moved away after connecting, so the
            // batches fail, HasExecutionErrors is set and the errors file is written.
            foreach (bool targetExists in new[] { true, false })
            {
                string target = targetExists ? name + "_new" : name + "_missing";
                var database = new SelsaRen.Common.Db.Database(new SelsaRen.Common.Db.CurrentSession { ServerName = Instance.Server, DatabaseName = name + "_new" });
                database.Connect();
                if (!targetExists)
                    Directory.Move(Path.Combine(Instance.Folder, name + "_new"), Path.Combine(Instance.Folder, target));
                string errors = Path.Combine(folder, "errors.txt");
                var visitor = new RecoverDatabaseVisitor(Instance.Server, name, database, false, errors, SqlServerVersion.Sql2016);
                visitor.Open();
                using (RecoveryWizard wizard = SelsaRen.Log.Engine.CreateRecoveryWizard(Connect(name)))
                    wizard.RecoverDroppedObjectsAndDataWithNoLogData(visitor, true, true);
                visitor.Close();
                Assert.Equal(!targetExists, visitor.HasExecutionErrors);
                Assert.Equal(!targetExists, new FileInfo(errors).Length > 0);
                if (targetExists)
                    Assert.Contains("CREATE TABLE [dbo].[Old]", System.IO.File.ReadAllText(Path.Combine(Instance.Folder, target, "batches.sql")));
            }
        }

        [Fact]
        public void ConnectionsTheServerDoesNotHoldFail()
        {
            string name = "Shop" + Guid.NewGuid().ToString("N");
            Instance.CreateShop(name);
            // sa with the right password connects; the wrong password, an unknown database and an
            // unknown server each throw LogException.
            var sa = new SelsaRen.Log.Database.ConnectionProperties { server = Instance.Server, user = "sa", password = "Secret1", database = name };
            Assert.NotNull(SelsaRen.Log.Engine.CreateDatabase(sa));
            sa.password = "wrong";
            Assert.Throws<LogException>(() => SelsaRen.Log.Engine.CreateDatabase(sa));
            Assert.Throws<LogException>(() => Connect("NoSuchDatabase"));
            Assert.Throws<LogException>(() => SelsaRen.Log.Engine.CreateDatabase(new SelsaRen.Log.Database.ConnectionProperties { server = "NoSuchServer", ntAuthentication = true }));
        }

        [Fact]
        public void SourcesOfTheWrongKindOrDamagedAreRefused()
        {
            string folder = Instance.CreateShop("Shop" + Guid.NewGuid().ToString("N"));
            string log = File(folder, "*.ldf"), backup = File(folder, "*.bak"), other = Path.Combine(folder, "readme.txt");
            System.IO.File.WriteAllText(other, "not a database file");
            // A real backup passes the check, while the log file checked as a backup and a text
            // file opened as a backup are refused as unknown formats.
            Utility.CheckSource(null, SourceType.BackupFile, backup);
            Assert.Throws<UnknownFileFormatException>(() => Utility.CheckSource(null, SourceType.BackupFile, log));
            Assert.Throws<UnknownFileFormatException>(() => SelsaRen.Log.Engine.CreateOfflineDatabase(List(new SourceProperties(SourceType.BackupFile, other))));

            var logSetOnly = new SourceProperties(SourceType.BackupFile, backup);
            // Position 2 alone gives no full set to build an offline database from.
            logSetOnly.BackupSetPositions.Add(2);
            Assert.Throws<LogException>(() => SelsaRen.Log.Engine.CreateOfflineDatabase(List(logSetOnly)));

            // A line appended with a field that is not a number makes loading the backup source
            // fail.
            System.IO.File.AppendAllText(backup, "row\t1\tnot a number\n");
            Assert.Throws<LogException>(() => SelsaRen.Log.Engine.CreateBackupSource(backup));
        }
    }
}

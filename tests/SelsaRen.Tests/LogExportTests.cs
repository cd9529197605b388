/*
 * Drives each export visitor over fixed log operations and checks what it writes: CSV, SQL, bulk
 * data files, XML, HTML, undo and redo scripts, and batches sent into a database. Table writes a
 * detached data file in the test's own folder and opens it through CreateOfflineDatabase to get an
 * ITable, whose columns Row fills by position. In stamps each operation with an LSN, transaction
 * id and committed transaction. Export calls Open and OutputHeader, feeds an ExportVisitorWorker
 * in the order ForwardVisiting asks for, waits for it, writes the footer and reads the file back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SelsaRen.Common.DdlAuditing.Operations;
using SelsaRen.Engine;
using SelsaRen.Engine.Exports;
using Xunit;

namespace SelsaRen.Tests
{
    public class LogExportTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder
        /// and file names like log.sql never clash; being under Instance.Folder, it also runs
        /// Instance's setup first.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Instance.Folder, "Export" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly ITable m_orders;

        public LogExportTests()
        {
            // The five-column Orders table, used by Row and by every operation built here.
            m_orders = Table("orders.mdf", Instance.Orders);
        }

        /// <summary>
        /// The one table of a detached data file with these records.
        /// </summary>
        private ITable Table(string file, string records)
        {
            string data = Path.Combine(m_folder, file);
            File.WriteAllText(data, records);
            // Single throws unless the data file yields exactly one table.
            return SelsaRen.Log.Engine.CreateOfflineDatabase(new[] { new SourceProperties(SourceType.DetachedDataFile, data) }.ToList().AsReadOnly()).Tables.Single();
        }

        private Row Row(params object[] values)
        {
            // Values go to columns by index, so Row(3, "Cy", null, true, bytes) fills Id,
            // Customer, Note, Paid and Stamp.
            return new Row(m_orders, values.Select((v, i) => new Field((Column)m_orders.Columns[i], v)));
        }

        private static T In<T>(T operation, ulong transaction, uint block, ITable table) where T : LogOperation
        {
            // The block becomes the LSN's middle part, which the expected strings show in hex:
            // block 100 is 00000064 and file 42 is 0000002a.
            operation.Lsn = new Lsn(42, block, 1);
            operation.TransId = new TransactionId(transaction);
            // The user name is built from the transaction number, so transaction 1 exports as
            // user1.
            operation.Transaction = new Transaction { UserName = "user" + transaction, State = TransactionState.Committed, BeginTime = new DateTime(2026, 12, 1, 9, 0, 0), EndTime = new DateTime(2026, 12, 1, 9, 0, 2) };
            // Only DML operations get a table; the DDL operation is passed null.
            if (operation is DmlLogOperation)
                ((DmlLogOperation)(object)operation).Table = table;
            return operation;
        }

        /// <summary>
        /// An insert in one transaction; an update, a delete and a DDL operation in another.
        /// </summary>
        private ILogOperation[] Operations()
        {
            // Blocks 100 to 103; the insert is transaction 1 and the other three share transaction
            // 2.
            return new ILogOperation[]
            {
                In(new InsertRowOperation(Row(3, "Cy", null, true, new byte[] { 0xAB, 0x01 })), 1, 100, m_orders),
                In(new UpdateRowOperation(Row(1, "Ann", null, true, new byte[] { 1 }), Row(1, "Ann O'Neil", null, true, new byte[] { 1 })), 2, 101, m_orders),
                In(new DeleteRowOperation(Row(2, "Bob", "note", false, new byte[] { 2 })), 2, 102, m_orders),
                In(new DdlLogOperation { Name = "ALTER TABLE", AffectedObjectSchema = "dbo", AffectedObjectName = "Orders", PreviousStateScript = "CREATE TABLE a", SubsequentStateScript = "CREATE TABLE b", RedoScript = "ALTER TABLE [dbo].[Orders] ADD [X] int NULL", UndoScript = "ALTER TABLE [dbo].[Orders] DROP COLUMN [X]" }, 2, 103, null)
            };
        }

        /// <summary>
        /// Feeds the operations through ExportVisitorWorker, in the order the visitor asks for, and
        /// returns the text of the file.
        /// </summary>
        private string Export(LogExportVisitor visitor, string file, IEnumerable<ILogOperation> operations = null, string database = "Shop")
        {
            operations = operations ?? Operations();
            visitor.ServerName = Instance.Server;
            visitor.DatabaseName = database;
            visitor.Open();
            visitor.OutputHeader();
            using (var worker = new ExportVisitorWorker(visitor))
            {
                // Backward visitors get the list reversed, which is why undo writes the DDL at
                // block 103 before the delete at block 102.
                foreach (ILogOperation operation in visitor.ForwardVisiting ? operations : operations.Reverse())
                    worker.EnqueueOperation(operation);
                // EnqueueEnd marks the end of input and WaitUntilFinished blocks until the worker
                // has visited it all, so the footer follows every operation.
                worker.EnqueueEnd();
                worker.WaitUntilFinished();
                visitor.OutputFooter();
            }
            // A null file name is for exports to a stream, which have no file to read.
            return file == null ? null : Text(file);
        }

        private string Text(string file)
        {
            byte[] bytes = File.ReadAllBytes(Path.Combine(m_folder, file));
            // A leading FF FE byte order mark means UTF-16 little-endian, and the two mark bytes
            // are skipped; any other content is read as UTF-8.
            return bytes.Length > 1 && bytes[0] == 0xFF && bytes[1] == 0xFE ? Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2) : Encoding.UTF8.GetString(bytes);
        }

        private string FilePath(string file)
        {
            return System.IO.Path.Combine(m_folder, file);
        }

        private SelsaRen.Common.Db.Database NewDatabase()
        {
            // Named after this test's folder plus _db and created in the instance folder, so each
            // test's database is its own.
            string name = System.IO.Path.GetFileName(m_folder) + "_db";
            Directory.CreateDirectory(System.IO.Path.Combine(Instance.Folder, name));
            return new SelsaRen.Common.Db.Database(new SelsaRen.Common.Db.CurrentSession { ServerName = Instance.Server, DatabaseName = name });
        }

        private string Batches()
        {
            // The tests find what the exports sent to the database in batches.sql in that folder.
            return File.ReadAllText(System.IO.Path.Combine(Instance.Folder, System.IO.Path.GetFileName(m_folder) + "_db", "batches.sql"));
        }

        [Fact]
        public void Csv()
        {
            // Lines are split on Environment.NewLine; lines[1] is the row the column index is
            // taken from.
            string[] lines = Export(new CsvExportVisitor(FilePath("log.csv"), false, "SelsaRen Log", new ExportVisitorColumns()), "log.csv").Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            string inserted = lines.Single(l => l.Contains("\"INSERTED\""));
            // The operation type must sit in the column headed Operation/Script.
            Assert.Equal(Array.IndexOf(lines[1].Split(','), "\"Operation/Script\""), Array.IndexOf(inserted.Split(','), "\"INSERTED\""));
            // A null value is written as NULL and the bytes AB 01 as 0xAB01.
            Assert.EndsWith("\"INSERTED\",\"3\",\"Cy\",\"NULL\",\"1\",\"0xAB01\"", inserted);
            Assert.Contains("\"UPDATED TO\",\"Ann O'Neil\"", lines.Single(l => l.Contains("UPDATED TO")));
            Assert.Contains("\"POST-OPERATION\",\"CREATE TABLE b\"", string.Join("\n", lines));
        }

        [Fact]
        public void Sql()
        {
            string sql = Export(new SqlExportVisitor(FilePath("log.sql"), false, "SelsaRen Log", null), "log.sql");
            Assert.Contains("CREATE TABLE SelsaRen_LOG_OPERATION (", sql);
            // Block 100 is the insert, in transaction 1 and so by user1.
            Assert.Contains("INSERT INTO SelsaRen_LOG_OPERATION VALUES(N'0000002a:00000064:0001', N'INSERT', N'Orders', N'user1',", sql);
            // The quote in O'Neil is doubled inside the N'' literal.
            Assert.Contains("INSERT INTO SelsaRen_LOG_OPERATION_DETAIL VALUES(N'0000002a:00000065:0001', 1, N'Customer', N'nvarchar(50)', N'Ann', N'Ann O''Neil')", sql);
            Assert.Contains("INSERT INTO SelsaRen_LOG_OPERATION_DETAIL VALUES(N'0000002a:00000064:0001', 3, N'Note', N'nvarchar(max)', NULL, NULL)", sql);
            Assert.Contains("VALUES(N'0000002a:00000067:0001', N'ALTER TABLE', N'Orders'", sql);
        }

        [Fact]
        public void SqlAndBeforeAfterIntoADatabase()
        {
            var database = NewDatabase();
            // Both visitors write into the same database; the errors files must both be empty.
            Export(new SqlDatabaseExportVisitor(database, FilePath("errors.txt"), false, "SelsaRen Log", null), "errors.txt");
            Export(new BeforeAfterDatabaseExportVisitor(database, "SelsaRen Log", FilePath("errors2.txt"), false), "errors2.txt");
            Assert.Equal("", Text("errors.txt") + Text("errors2.txt"));
            string batches = Batches();
            Assert.Contains("INSERT INTO SelsaRen_LOG_OPERATION VALUES(N'0000002a:00000066:0001', N'DELETE'", batches);
            Assert.Contains("INSERT INTO SelsaRen_BEFORE_AFTER_OPERATION VALUES(N'0000002a:00000066:0001',", batches);
        }

        [Fact]
        public void BeforeAfterSql()
        {
            string sql = Export(new BeforeAfterSqlExportVisitor(FilePath("ba.sql"), false, "SelsaRen Log"), "ba.sql");
            Assert.Contains("CREATE TABLE SelsaRen_BEFORE_AFTER_DETAIL (", sql);
            Assert.Contains(", 1, 1, 0, N'Customer', N'Ann', N'Ann O''Neil');", sql);
            Assert.DoesNotContain("ALTER TABLE", sql);
            // Takes the first value after _BEFORE_AFTER_DATABASE VALUES(; exporting database Sales
            // instead of Shop must give a different one.
            Func<string, string> id = text => text.Split(new[] { "_BEFORE_AFTER_DATABASE VALUES(" }, StringSplitOptions.None)[1].Split(',')[0];
            string other = Export(new BeforeAfterSqlExportVisitor(FilePath("ba2.sql"), false, "SelsaRen Log"), "ba2.sql", null, "Sales");
            Assert.NotEqual(id(sql), id(other));
        }

        [Fact]
        public void BulkAndBeforeAfterBulk()
        {
            string script = Export(new BulkExportVisitor(FilePath("bulk.sql"), false, "SelsaRen Log", null), "bulk.sql");
            // The script names the data file written beside it in this test's folder.
            Assert.Contains("BULK INSERT SelsaRen_LOG_OPERATION\r\n\tFROM '" + FilePath("bulkOperations.dat") + "'", script);
            string[] operations = Text("bulkOperations.dat").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // Four operation lines of 24 tab-separated fields each.
            Assert.Equal(4, operations.Length);
            Assert.Equal(24, operations[0].Split('\t').Length);
            Assert.Contains("Ann O'Neil", Text("bulkDetails.dat"));

            Export(new BeforeAfterSqlBulkExportVisitor(FilePath("babulk.sql"), false, "SelsaRen Log", null), "babulk.sql");
            // The before-after bulk data files take their names from the script name babulk.
            Assert.NotEmpty(Directory.GetFiles(m_folder, "babulk*.dat"));
            Assert.Contains("Ann O'Neil", string.Concat(Directory.GetFiles(m_folder, "babulk*.dat").Select(f => Text(System.IO.Path.GetFileName(f)))));
        }

        [Fact]
        public void XmlAndHtmlAreWellFormed()
        {
            XDocument xml = XDocument.Parse(Export(new XmlExportVisitor(FilePath("log.xml"), false, "SelsaRen Log", null), "log.xml"));
            // Operations appear in forward order, the DDL one by its own name.
            Assert.Equal(new[] { "INSERT", "UPDATE", "DELETE", "ALTER TABLE" }, xml.Root.Elements("operation").Select(o => (string)o.Attribute("type")));
            // The null Note of the insert is marked null="1".
            Assert.Equal("1", (string)xml.Root.Elements("operation").First().Elements("column").Single(c => (string)c.Attribute("name") == "Note").Attribute("null"));

            XDocument html = XDocument.Parse(Export(new HtmlExportVisitor(FilePath("log.html"), false, "SelsaRen Log", null), "log.html"));
            Assert.Equal(5, html.Descendants("tr").Count());
            // No temporary XML file is left beside the HTML.
            Assert.False(File.Exists(FilePath("log.html.tmp.xml")));
        }

        [Fact]
        public void UndoAndRedoReverseTheOperations()
        {
            string undo = Export(new UndoSqlExportVisitor(FilePath("undo.sql"), false, "SelsaRen Log"), "undo.sql");
            Assert.Contains("DELETE FROM [dbo].[Orders] WHERE [Id] = 3", undo);
            Assert.Contains("UPDATE [dbo].[Orders] SET [Customer] = N'Ann' WHERE [Id] = 1", undo);
            // The Stamp column is never in the column list.
            Assert.Contains("INSERT INTO [dbo].[Orders] ([Id], [Customer], [Note], [Paid]) VALUES (2, N'Bob', (N'note') COLLATE SQL_Latin1_General_CP1_CI_AS, 0)", undo);
            // Reverse order puts the DDL's undo ahead of the insert's undo.
            Assert.True(undo.IndexOf("DROP COLUMN [X]") < undo.IndexOf("DELETE FROM"));

            var redoVisitor = new RedoSqlExportVisitor(FilePath("redo.sql"), false, "SelsaRen Log");
            string redo = Export(redoVisitor, "redo.sql");
            // False when every operation could be turned into redo SQL.
            Assert.False(redoVisitor.SomeOperationsNotProcessed);
            Assert.Contains("INSERT INTO [dbo].[Orders] ([Id], [Customer], [Note], [Paid]) VALUES (3, N'Cy', NULL, 1)", redo);
            Assert.Contains("UPDATE [dbo].[Orders] SET [Customer] = N'Ann O''Neil' WHERE [Id] = 1", redo);
            Assert.Contains("DELETE FROM [dbo].[Orders] WHERE [Id] = 2", redo);
        }

        [Fact]
        public void UndoAndRedoDdlOnlyTakeDdl()
        {
            string undo = Export(new UndoDdlSqlExportVisitor(FilePath("undo.sql"), false, "SelsaRen Log"), "undo.sql");
            string redo = Export(new RedoDdlSqlExportVisitor(FilePath("redo.sql"), false, "SelsaRen Log"), "redo.sql");
            Assert.Contains("ALTER TABLE [dbo].[Orders] DROP COLUMN [X]", undo);
            Assert.Contains("ALTER TABLE [dbo].[Orders] ADD [X] int NULL", redo);
            // Neither script holds a row operation.
            Assert.DoesNotContain("[Id] = ", undo + redo);
        }

        [Fact]
        public void EvaluationExportsEveryTenthOperationAndSaysSo()
        {
            // Twelve inserts at blocks 1 to 12, each in its own transaction.
            var inserts = Enumerable.Range(1, 12).Select(i => In(new InsertRowOperation(Row(i, "C" + i, null, true, new byte[0])), (ulong)i, (uint)i, m_orders)).ToList();
            string sql = Export(new SqlExportVisitor(FilePath("trial.sql"), true, "SelsaRen Log", null), "trial.sql", inserts);
            Assert.Contains("only every 10th operation has been exported", sql);
            // In evaluation mode the twelve inserts give two operation rows, and C11's row is one
            // of them.
            Assert.Equal(2, sql.Split('\n').Count(l => l.StartsWith("INSERT INTO SelsaRen_LOG_OPERATION VALUES")));
            Assert.Contains("N'C11'", sql);
        }

        [Fact]
        public void RowsThatCouldNotBeReconstructedAndMissingTables()
        {
            // A delete whose row has no fields, an update with no rows, and an insert with no
            // table.
            var operations = new ILogOperation[]
            {
                In(new DeleteRowOperation(new Row(m_orders, new Field[0], false)), 1, 1, m_orders),
                In(new UpdateRowOperation(null, null), 1, 2, m_orders),
                In(new InsertRowOperation(Row(9, "Gone", null, true, new byte[0])), 1, 3, null)
            };
            // The XML export gets only the first two, without the table-less insert.
            XDocument xml = XDocument.Parse(Export(new XmlExportVisitor(FilePath("bad.xml"), false, "SelsaRen Log", null), "bad.xml", operations.Take(2)));
            Assert.Equal("0", (string)xml.Root.Elements("operation").First().Attribute("reconstructed"));

            var redoVisitor = new RedoSqlExportVisitor(FilePath("bad.sql"), false, "SelsaRen Log");
            string redo = Export(redoVisitor, "bad.sql", operations);
            Assert.True(redoVisitor.SomeOperationsNotProcessed);
            Assert.Contains("ROW COULD NOT BE RECONSTRUCTED", redo);
            Assert.Contains("RECORD CHANGE HISTORY COULD NOT BE RECONSTRUCTED", redo);
            Assert.Contains("UNDO/REDO CANNOT BE GENERATED FOR OPERATIONS ON NONEXISTENT TABLES", redo);

            // Fed with the update first; its message carries LSN block 2 and is followed by GO.
            string beforeAfter = Export(new BeforeAfterSqlExportVisitor(FilePath("bad2.sql"), false, "SelsaRen Log"), "bad2.sql", new[] { operations[1], operations[0] });
            Assert.Contains("RECONSTRUCTED FOR 0000002a:00000002:0001'" + Environment.NewLine + "GO", beforeAfter);
            // The second operation is an update with a before row and no after row, at block 5;
            // its detail rows are still written, starting with Id.
            Export(new BulkExportVisitor(FilePath("bulk.sql"), false, "SelsaRen Log", null), "bulk.sql", Operations().Take(1).Concat(new[] { In(new UpdateRowOperation(Row(1, "Ann", null, true, new byte[0]), null), 1, 5, m_orders) }));
            Assert.Contains("0000002a:00000005:0001\t1\tId\t", Text("bulkDetails.dat"));
        }

        [Fact]
        public void AnAbortedExportTakesTheRestWithoutVisitingIt()
        {
            var visitor = new SqlExportVisitor(FilePath("abort.sql"), false, "SelsaRen Log", null);
            visitor.Open();
            using (var worker = new ExportVisitorWorker(visitor))
            {
                // Aborted before any operation is queued; the 2,500 operations must still be taken
                // and WaitUntilFinished must return.
                worker.Abort();
                var producer = new System.Threading.Thread(() =>
                {
                    foreach (ILogOperation operation in Enumerable.Repeat(Operations()[0], 2500))
                        worker.EnqueueOperation(operation);
                    worker.EnqueueEnd();
                    worker.WaitUntilFinished();
                }) { IsBackground = true };
                producer.Start();
                Assert.True(producer.Join(TimeSpan.FromSeconds(30)));
            }
        }

        [Fact]
        public void LargeValuesWrittenToMemoryEndWithTheContinuationMarker()
        {
            ITable files = Table("files.mdf", "table\t6\tdbo\tFiles\ncolumn\t6\tId\tint\tpk\ncolumn\t6\tBody\tvarbinary(max)\tnull\n");
            // A five-million-byte value, all 0xAB, for the varbinary(max) column.
            var row = new Row(files, new[] { new Field((Column)files.Columns[0], 1), new Field((Column)files.Columns[1], Enumerable.Repeat((byte)0xAB, 5000000).ToArray()) });
            var memory = new MemoryStream();
            // This visitor writes to the memory stream, so no file name is passed.
            Export(new RedoSqlExportVisitor(memory, false, "SelsaRen Log"), null, new[] { In(new InsertRowOperation(row), 1, 1, files) });
            string redo = Encoding.Unicode.GetString(memory.ToArray());
            // The three characters right after the last ABAB must be the continuation marker.
            int end = redo.LastIndexOf("ABAB", StringComparison.OrdinalIgnoreCase) + 4;
            Assert.Equal("...", redo.Substring(end, 3));
        }

        [Fact]
        public void XmlValuesKeepEveryNode()
        {
            ITable docs = Table("docs.mdf", "table\t5\tdbo\tDocs\ncolumn\t5\tId\tint\tpk\ncolumn\t5\tBody\txml\tnull\n");
            var row = new Row(docs, new[] { new Field((Column)docs.Columns[0], 1), new Field((Column)docs.Columns[1], "<a/>text &amp; more<b>B</b><c/>") });
            string redo = Export(new RedoSqlExportVisitor(FilePath("xml.sql"), false, "SelsaRen Log"), "xml.sql", new[] { In(new InsertRowOperation(row), 1, 1, docs) });
            // Empty elements come back written as <a /> and <c />, while the text and the &amp;
            // entity are kept.
            Assert.Contains("VALUES (1, (N'<a />text &amp; more<b>B</b><c />'))", redo);
        }
    }
}

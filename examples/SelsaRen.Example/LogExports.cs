using System;
using System.IO;
using System.Linq;
using SelsaRen.Common.Db;
using SelsaRen.Common.DdlAuditing.Operations;
using SelsaRen.Engine;
using SelsaRen.Engine.Exports;

namespace SelsaRen.Example
{
    /// <summary>
    /// Exports a handful of transaction-log operations on a table into every log export format.
    /// </summary>
    static class LogExports
    {
        /// <summary>
        /// Passed to every visitor as the product name.
        /// </summary>
        const string PRODUCT = "SelsaRen Log";

        public static void Run(ITable orders, string folder, bool evaluation)
        {
            ILogOperation[] operations = Operations(orders);
            // One Database object serves both database visitors. Its session names it LogExport,
            // while Export sets Shop on each visitor.
            var database = new SelsaRen.Common.Db.Database(new CurrentSession { ServerName = "localhost", DatabaseName = "LogExport" });
            // Both database visitors get this same errors file.
            string errors = Path.Combine(folder, "export-errors.txt");
            Export(new CsvExportVisitor(Path.Combine(folder, "operations.csv"), evaluation, PRODUCT, null), operations);
            Export(new SqlExportVisitor(Path.Combine(folder, "operations.sql"), evaluation, PRODUCT, null), operations);
            Export(new SqlDatabaseExportVisitor(database, errors, evaluation, PRODUCT, null), operations);
            Export(new BeforeAfterSqlExportVisitor(Path.Combine(folder, "before-after.sql"), evaluation, PRODUCT), operations);
            Export(new BeforeAfterDatabaseExportVisitor(database, PRODUCT, errors, evaluation), operations);
            Export(new BeforeAfterSqlBulkExportVisitor(Path.Combine(folder, "before-after-bulk.sql"), evaluation, PRODUCT, null), operations);
            Export(new BulkExportVisitor(Path.Combine(folder, "bulk.sql"), evaluation, PRODUCT, null), operations);
            Export(new XmlExportVisitor(Path.Combine(folder, "operations.xml"), evaluation, PRODUCT, null), operations);
            Export(new HtmlExportVisitor(Path.Combine(folder, "operations.html"), evaluation, PRODUCT, null), operations);
            Export(new UndoSqlExportVisitor(Path.Combine(folder, "undo.sql"), evaluation, PRODUCT), operations);
            Export(new RedoSqlExportVisitor(Path.Combine(folder, "redo.sql"), evaluation, PRODUCT), operations);
            Export(new UndoDdlSqlExportVisitor(Path.Combine(folder, "undo-ddl.sql"), evaluation, PRODUCT), operations);
            Export(new RedoDdlSqlExportVisitor(Path.Combine(folder, "redo-ddl.sql"), evaluation, PRODUCT), operations);
        }

        static void Export(LogExportVisitor visitor, ILogOperation[] operations)
        {
            // Set before Open and OutputHeader, so they hold by the time the header is written.
            visitor.ServerName = "localhost";
            visitor.DatabaseName = "Shop";
            visitor.Open();
            visitor.OutputHeader();
            using (var worker = new ExportVisitorWorker(visitor))
            {
                // A visitor that does not visit forward gets the array last to first. The ALTER
                // TABLE at 42:101:3 then comes before the insert at 42:100:1.
                foreach (ILogOperation operation in visitor.ForwardVisiting ? operations : operations.Reverse())
                    worker.EnqueueOperation(operation);
                // The end marker is queued after the last operation. The footer is written only
                // once the worker has finished, so it follows all operation output.
                worker.EnqueueEnd();
                worker.WaitUntilFinished();
                visitor.OutputFooter();
            }
            // Reports the array length, not what the visitor actually wrote.
            Console.WriteLine("Exported {0} operations with {1}", operations.Length, visitor.GetType().Name);
        }

        /// <summary>
        /// An insert in one transaction; an update, a delete and an ALTER TABLE in a second one.
        /// </summary>
        static ILogOperation[] Operations(ITable orders)
        {
            // Values passed to row are paired with these columns by position. They must follow the
            // table's column order and not outnumber its columns, or indexing fails.
            var columns = orders.Columns.Cast<Column>().ToArray();
            Func<object[], Row> row = values => new Row(orders, values.Select((v, i) => new Field(columns[i], v)));
            // The array below is in rising LSN order, which reverse visiting depends on. The last
            // three operations share the second transaction and TransId 0x3f2.
            var first = new Transaction { UserName = "ann", State = TransactionState.Committed, BeginTime = new DateTime(2026, 12, 1, 9, 0, 0), EndTime = new DateTime(2026, 12, 1, 9, 0, 1), Description = "INSERT", Spid = 52 };
            var second = new Transaction { UserName = "bob", State = TransactionState.Committed, BeginTime = new DateTime(2026, 12, 1, 10, 0, 0), EndTime = new DateTime(2026, 12, 1, 10, 0, 2), Description = "user_transaction", Spid = 53 };
            return new ILogOperation[]
            {
                new InsertRowOperation(row(new object[] { 3, "Cy", 4.25m })) { Lsn = new Lsn(42, 100, 1), TransId = new TransactionId(0x3f1), Transaction = first, Table = orders, PageId = 153, SlotId = 2 },
                new UpdateRowOperation(row(new object[] { 1, "Ann", 12.50m }), row(new object[] { 1, "Ann", 15.00m })) { Lsn = new Lsn(42, 101, 1), TransId = new TransactionId(0x3f2), Transaction = second, Table = orders, PageId = 153, SlotId = 0 },
                new DeleteRowOperation(row(new object[] { 2, "Bob", 7.00m })) { Lsn = new Lsn(42, 101, 2), TransId = new TransactionId(0x3f2), Transaction = second, Table = orders, PageId = 153, SlotId = 1 },
                new DdlLogOperation { Name = "ALTER TABLE", Lsn = new Lsn(42, 101, 3), TransId = new TransactionId(0x3f2), Transaction = second, AffectedObjectSchema = "dbo", AffectedObjectName = "Orders",
                    PreviousStateScript = "CREATE TABLE [dbo].[Orders] ([Id] int, [Customer] nvarchar(50), [Total] money)", SubsequentStateScript = "CREATE TABLE [dbo].[Orders] ([Id] int, [Customer] nvarchar(50), [Total] money, [Note] nvarchar(100))",
                    RedoScript = "ALTER TABLE [dbo].[Orders] ADD [Note] nvarchar(100) NULL", UndoScript = "ALTER TABLE [dbo].[Orders] DROP COLUMN [Note]" }
            };
        }
    }
}

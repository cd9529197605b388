// Stand-in for the log engine's transaction-log operation model: the operations the log export
// visitors take, built by their callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SelsaRen.Common.DdlAuditing.Operations;

namespace SelsaRen.Engine
{
    public enum DmlOperationType { Insert, Update, Delete }

    public enum TransactionState { Committed, Aborted, Running }

    /// <summary>
    /// Log sequence number: virtual log file, log block, slot.
    /// </summary>
    public struct Lsn
    {
        private readonly uint m_file, m_block;
        private readonly ushort m_slot;

        public Lsn(uint file, uint block, ushort slot)
        {
            m_file = file;
            m_block = block;
            m_slot = slot;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:x8}:{1:x8}:{2:x4}", m_file, m_block, m_slot);
        }
    }

    public struct TransactionId
    {
        private readonly ulong m_value;

        public TransactionId(ulong value)
        {
            m_value = value;
        }

        public static TransactionId Zero { get { return new TransactionId(0); } }
        public bool IsZero { get { return m_value == 0; } }

        public static bool operator ==(TransactionId a, TransactionId b) { return a.m_value == b.m_value; }
        public static bool operator !=(TransactionId a, TransactionId b) { return a.m_value != b.m_value; }
        public override bool Equals(object obj) { return obj is TransactionId && (TransactionId)obj == this; }
        public override int GetHashCode() { return m_value.GetHashCode(); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:x4}:{1:x8}", m_value >> 32, m_value & 0xffffffff);
        }
    }

    public class Transaction
    {
        public string UserName { get; set; }
        public TransactionState State { get; set; }
        public DateTime? BeginTime { get; set; }
        public DateTime? EndTime { get; set; }
        public TimeSpan? Duration { get { return EndTime - BeginTime; } }
        public string Description { get; set; }
        public short Spid { get; set; }
        public string UserIdSid { get; set; }
        public DateTime? LogOnTime { get; set; }
    }

    public interface ILogOperation
    {
        Lsn Lsn { get; }
        Lsn PreviousOperationLsn { get; }
        TransactionId TransId { get; }
        Transaction Transaction { get; }
        object Accept(ILogOperationVisitor visitor);
    }

    public interface ILogOperationVisitor
    {
        object Visit(ILogOperation visited);
    }

    public interface IDmlLogOperationVisitor
    {
        object Visit(InsertRowOperation visited);
        object Visit(DeleteRowOperation visited);
        object Visit(UpdateRowOperation visited);
    }

    public interface IDdlLogOperationVisitor
    {
        object Visit(IDdlLogOperation visited);
    }

    public abstract class LogOperation : ILogOperation
    {
        public Lsn Lsn { get; set; }
        public Lsn PreviousOperationLsn { get; set; }
        public TransactionId TransId { get; set; }
        public Transaction Transaction { get; set; }
        public abstract object Accept(ILogOperationVisitor visitor);
    }

    public abstract class DmlLogOperation : LogOperation
    {
        protected DmlLogOperation(DmlOperationType operationType)
        {
            OperationType = operationType;
        }

        public DmlOperationType OperationType { get; private set; }
        public ITable Table { get; set; }
        public uint PageId { get; set; }
        public ushort SlotId { get; set; }
    }

    public abstract class InsertDeleteRowOperation : DmlLogOperation, IEnumerable<Row>
    {
        protected InsertDeleteRowOperation(DmlOperationType operationType, IEnumerable<Row> rows) : base(operationType)
        {
            Rows = rows.ToList();
        }

        public List<Row> Rows { get; private set; }
        public int RowCount { get { return Rows.Count; } }

        public IEnumerator<Row> GetEnumerator() { return Rows.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class InsertRowOperation : InsertDeleteRowOperation
    {
        public InsertRowOperation(params Row[] rows) : base(DmlOperationType.Insert, rows) { }

        public override object Accept(ILogOperationVisitor visitor)
        {
            var dml = visitor as IDmlLogOperationVisitor;
            return dml != null ? dml.Visit(this) : visitor.Visit(this);
        }
    }

    public class DeleteRowOperation : InsertDeleteRowOperation
    {
        public DeleteRowOperation(params Row[] rows) : base(DmlOperationType.Delete, rows) { }

        public override object Accept(ILogOperationVisitor visitor)
        {
            var dml = visitor as IDmlLogOperationVisitor;
            return dml != null ? dml.Visit(this) : visitor.Visit(this);
        }
    }

    public class UpdateRowOperation : DmlLogOperation
    {
        public UpdateRowOperation(Row rowBefore, Row rowAfter) : base(DmlOperationType.Update)
        {
            RowBefore = rowBefore;
            RowAfter = rowAfter;
        }

        public Row RowBefore { get; private set; }
        public Row RowAfter { get; private set; }
        public Row ClusteredKey { get { return (RowBefore ?? RowAfter)?.ClusteredKey; } }
        public bool PartiallyReconstructed { get; set; }

        public override object Accept(ILogOperationVisitor visitor)
        {
            var dml = visitor as IDmlLogOperationVisitor;
            return dml != null ? dml.Visit(this) : visitor.Visit(this);
        }
    }
}

namespace SelsaRen.Common.DdlAuditing.Operations
{
    using SelsaRen.Engine;

    public interface IDdlLogOperation : ILogOperation
    {
        string Name { get; }
    }

    public class DdlLogOperation : LogOperation, IDdlLogOperation
    {
        public string Name { get; set; }
        public string AffectedObjectSchema { get; set; }
        public string AffectedObjectName { get; set; }
        public string ParentObjectSchema { get; set; }
        public string ParentObjectName { get; set; }
        public string PreviousStateScript { get; set; }
        public string SubsequentStateScript { get; set; }
        public string RedoScript { get; set; }
        public string UndoScript { get; set; }

        public override object Accept(ILogOperationVisitor visitor)
        {
            var ddl = visitor as IDdlLogOperationVisitor;
            return ddl != null ? ddl.Visit(this) : visitor.Visit(this);
        }
    }
}

namespace LocalAuditorForLogClient
{
    /// <summary>
    /// The columns a log export can include.
    /// </summary>
    public enum Column
    {
        PreviousOperationLsn, AffectedObjectSchema, AffectedObjectName, ParentObjectSchema, ParentObjectName, Username,
        TransactionId, State, BeginTime, EndTime, Duration, Description, PageId, SlotId, Spid, UserIdOrSid, LogOnTime,
        OperationType, OperationSql
    }
}

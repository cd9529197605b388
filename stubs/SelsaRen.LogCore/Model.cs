// Stand-in for the log engine's object model (SelsaRen.Engine): tables, columns, rows, fields and
// blobs as the engine hands them to visitors, read from the SQL Server stand-in's files (README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SelsaRen.Common;

namespace SelsaRen.Engine
{
    public enum DatabaseFieldType
    {
        BigInt, Binary, Bit, Char, Date, DateTime, DateTime2, DateTimeOffset, Decimal, Float, Geography, Geometry,
        Ident, Image, Int, Money, NChar, NText, Numeric, NVarChar, Real, SmallDateTime, SmallInt, SmallMoney,
        SysName, Text, Time, Timestamp, TinyInt, UniqueIdentifier, VarBinary, VarChar, Xml
    }

    public enum SqlServerVersion
    {
        Unknown, Sql2005, Sql2008, Sql2012, Sql2014, Sql2016, Sql2017
    }

    public enum DatabaseRecoveryMode
    {
        Unknown = -1, None = 0, Full = 1, BulkLogged = 2, Simple = 3
    }

    public enum SourceType
    {
        Unknown, OnlineTransactionLog, BackupFile, DetachedTransactionLog, DetachedDataFile, DatabaseSnapshot
    }

    public enum BackupType
    {
        Database, TransactionLog, File, DifferentialDatabase, DifferentialFile, Partial, DifferentialPartial
    }

    public class EngineException : Exception
    {
        public EngineException(string message) : base(message) { }
    }

    public interface IColumn
    {
        string Name { get; }
        DatabaseFieldType Type { get; }
        int TypeId { get; }
        int UserTypeId { get; }
        int CollationId { get; }
        string CollationName { get; }
        string FullTypeDeclaration { get; }
        bool IsComputed { get; }
    }

    public class Column : IColumn
    {
        public int Id { get; internal set; }
        public string Name { get; internal set; }
        public DatabaseFieldType Type { get; internal set; }
        public int TypeId { get; internal set; }
        public int UserTypeId { get; internal set; }
        public int CollationId { get; internal set; }
        public string CollationName { get { return SystemProperties.Instance().GetCollationName(CollationId); } }
        public string FullTypeDeclaration { get; internal set; }
        public string SqlServerTypeDeclaration { get; internal set; }
        public bool IsComputed { get; internal set; }
        public bool IsNullable { get; internal set; }
        public bool IsIdentity { get; internal set; }
        public bool IsPrimaryKey { get; internal set; }
        public bool IsBlob { get; internal set; }
    }

    public interface ITable
    {
        int Id { get; }
        string Name { get; }
        string SchemaName { get; }
        string FullName { get; }
        ReadOnlyCollection<IColumn> Columns { get; }
        ReadOnlyCollection<int> ColumnIds { get; }
        bool HasIdentityColumn { get; }
        bool HasPrimaryKey { get; }
        bool HasClusteredIndex { get; }
        bool IsSystemTable { get; }
    }

    public interface IField
    {
        bool IsNull { get; }
    }

    public interface IRow : IEnumerable<IField>
    {
        bool IsValid { get; }
        int Count { get; }
        ITable Table { get; }
    }

    public class Field : IField
    {
        private readonly object m_value;

        public Field(Column column, object value)
        {
            Column = column;
            m_value = value;
        }

        public IColumn Column { get; private set; }
        public string Name { get { return Column.Name; } }
        public DatabaseFieldType Type { get { return Column.Type; } }
        public bool IsNull { get { return m_value == null; } }
        public bool IsBlob { get { return ((Column)Column).IsBlob; } }
        public string FullTypeDeclaration { get { return Column.FullTypeDeclaration; } }
        public string SqlServerTypeDeclaration { get { return ((Column)Column).SqlServerTypeDeclaration; } }

        public object GetValue()
        {
            return m_value;
        }

        public BinaryStream GetBinaryStream()
        {
            return new BinaryStream(Values.ToBytes(Column, m_value));
        }

        public string GetValueAsSqlString()
        {
            return Values.ToSqlLiteral(Type, m_value);
        }

        public override string ToString()
        {
            return Values.ToText(m_value);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Field;
            return other != null && Values.ToText(m_value) == Values.ToText(other.m_value) && IsNull == other.IsNull;
        }

        public override int GetHashCode()
        {
            return Values.ToText(m_value).GetHashCode();
        }

        public static bool operator ==(Field a, Field b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Field a, Field b)
        {
            return !(a == b);
        }
    }

    public class Row : IRow
    {
        private readonly List<Field> m_fields;

        public Row(ITable table, IEnumerable<Field> fields, bool isValid = true)
        {
            Table = table;
            m_fields = fields.ToList();
            IsValid = isValid;
        }

        public ITable Table { get; private set; }
        public bool IsValid { get; private set; }
        public int Count { get { return m_fields.Count; } }

        /// <summary>
        /// The field of the column with this column id, or null.
        /// </summary>
        public Field this[int columnId]
        {
            get { return m_fields.FirstOrDefault(f => ((Column)f.Column).Id == columnId); }
        }

        public Row PrimaryKey
        {
            get { return new Row(Table, m_fields.Where(f => ((Column)f.Column).IsPrimaryKey), IsValid); }
        }

        public Row ClusteredKey
        {
            get { return PrimaryKey; }
        }

        public IEnumerator<Field> GetEnumerator()
        {
            return m_fields.GetEnumerator();
        }

        IEnumerator<IField> IEnumerable<IField>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class BinaryStream : MemoryStream
    {
        public BinaryStream(byte[] data) : base(data, false) { }
    }

    public class BlobData
    {
        public BlobData(ITable table, Stream stream)
        {
            Table = table;
            Stream = stream;
        }

        public ITable Table { get; private set; }
        public Stream Stream { get; private set; }
    }

    public class UserSqlType
    {
        public UserSqlType(string schemaName, string name, string baseTypeDeclaration)
        {
            SchemaName = schemaName;
            Name = name;
            BaseTypeDeclaration = baseTypeDeclaration;
        }

        public string SchemaName { get; private set; }
        public string Name { get; private set; }
        public string BaseTypeDeclaration { get; private set; }
        public string FullTypeName { get { return string.Format("[{0}].[{1}]", SchemaName, Name); } }
    }

    public interface IRowVisitor : IVisitor<IRow, object> { }
    public interface ITableVisitor : IVisitor<ITable, object> { }
    public interface IBlobDataVisitor : IVisitor<BlobData, object> { }
    public interface IUserSqlTypeVisitor : IVisitor<UserSqlType, object> { }
    public interface IRecoverDroppedDataVisitor : ITableVisitor, IRowVisitor { }
    public interface IRecoverLostDataVisitor : ITableVisitor, IRowVisitor, IUserSqlTypeVisitor { }

    public class SourceProperties
    {
        public SourceProperties(SourceType type, string fileName)
        {
            Type = type;
            FileName = fileName;
            BackupSetPositions = new List<uint>();
        }

        public SourceType Type { get; private set; }
        public string FileName { get; private set; }

        /// <summary>
        /// The backup sets of a backup file to read; empty reads them all.
        /// </summary>
        public List<uint> BackupSetPositions { get; private set; }
    }

    public interface IBackup
    {
        string DatabaseName { get; }
        string ServerName { get; }
        BackupType Type { get; }
        DateTime EndDate { get; }
        uint Position { get; }
    }

    public interface IBackupSource : IEnumerable<IBackup>
    {
        bool Empty { get; }
    }

    /// <summary>
    /// Base of the engine's export visitors.
    /// </summary>
    public abstract class ExportVisitor
    {
        protected readonly string m_productName;
        protected readonly string m_companyName;

        protected ExportVisitor(bool isServerUnderEvaluation, string productName)
        {
            IsServerUnderEvaluation = isServerUnderEvaluation;
            m_productName = productName;
            m_companyName = "SelsaRen";
        }

        public bool IsServerUnderEvaluation { get; private set; }
        public ulong ValueSizeOutputLimit { get; set; }

        public abstract void Open();
        public abstract void Close();
        public abstract void OutputHeader();
        public abstract void OutputFooter();
    }

    /// <summary>
    /// The collations the stand-in knows; a collation id is its place in this list.
    /// </summary>
    public sealed class SystemProperties
    {
        private static readonly SystemProperties s_instance = new SystemProperties();
        private static readonly string[] s_names = { "SQL_Latin1_General_CP1_CI_AS", "Latin1_General_CI_AS", "Latin1_General_BIN", "Cyrillic_General_CI_AS", "Greek_CI_AS", "Japanese_CI_AS", "Chinese_PRC_CI_AS" };
        private static readonly int[] s_codePages = { 1252, 1252, 1252, 1251, 1253, 932, 936 };

        public static SystemProperties Instance()
        {
            return s_instance;
        }

        public bool CollationExists(int collationId)
        {
            return collationId > 0 && collationId <= s_names.Length;
        }

        public string GetCollationName(int collationId)
        {
            return CollationExists(collationId) ? s_names[collationId - 1] : null;
        }

        public int GetCollationCodePage(int collationId)
        {
            return CollationExists(collationId) ? s_codePages[collationId - 1] : 1252;
        }

        internal int GetCollationId(string name)
        {
            int index = Array.FindIndex(s_names, n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new FormatException("Unknown collation " + name);
            return index + 1;
        }
    }

    public static class Utility
    {
        public static string PrepareStringForSqlOutput(string value, bool isBlobPart)
        {
            string escaped = value.Replace("'", "''");
            return isBlobPart ? escaped : "N'" + escaped + "'";
        }

        public static string ConvertBytesToHexString(byte[] buffer, int length, bool prefix)
        {
            var result = new StringBuilder(prefix ? "0x" : "", 2 * length + 2);
            for (int i = 0; i < length; i++)
                result.Append(buffer[i].ToString("X2", CultureInfo.InvariantCulture));
            return result.ToString();
        }

        /// <summary>
        /// Throws unless the file can be read as the given kind of source.
        /// </summary>
        public static void CheckSource(SelsaRen.Log.Database database, SourceType type, string fileName)
        {
            StoredFile file = StoredFile.Read(fileName);
            bool fits;
            switch (type)
            {
                case SourceType.BackupFile:
                    fits = file.BackupSets.Count > 0;
                    break;
                case SourceType.OnlineTransactionLog:
                case SourceType.DetachedTransactionLog:
                    fits = file.BackupSets.Count == 0 && file.Tables.Count == 0;
                    break;
                case SourceType.DetachedDataFile:
                case SourceType.DatabaseSnapshot:
                    fits = file.BackupSets.Count == 0 && file.Tables.Count > 0;
                    break;
                default:
                    fits = false;
                    break;
            }
            if (!fits)
                throw new SelsaRen.Log.UnknownFileFormatException(string.Format("{0} is not a {1}.", fileName, type));
        }
    }
}

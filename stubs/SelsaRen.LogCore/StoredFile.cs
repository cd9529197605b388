// Part of the log-engine stand-in: reads the SQL Server stand-in's plain files (data file, log
// file, backup file; format in README) into tables, rows, blobs, user types and log records.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using SelsaRen.Log;

namespace SelsaRen.Engine
{
    internal sealed class StoredTable : ITable
    {
        private readonly List<IColumn> m_columns = new List<IColumn>();

        public int Id { get; set; }
        public string Name { get; set; }
        public string SchemaName { get; set; }
        public string FullName { get { return string.Format("[{0}].[{1}]", SchemaName, Name); } }
        public bool IsSystemTable { get; set; }
        public bool IsDropped { get; set; }
        public ReadOnlyCollection<IColumn> Columns { get { return m_columns.AsReadOnly(); } }
        public ReadOnlyCollection<int> ColumnIds { get { return m_columns.Select(c => ((Column)c).Id).ToList().AsReadOnly(); } }
        public bool HasIdentityColumn { get { return m_columns.Any(c => ((Column)c).IsIdentity); } }
        public bool HasPrimaryKey { get { return m_columns.Any(c => ((Column)c).IsPrimaryKey); } }
        public bool HasClusteredIndex { get { return HasPrimaryKey; } }
        public List<Row> Rows = new List<Row>(), DeletedRows = new List<Row>(), TruncatedRows = new List<Row>();
        public List<byte[]> Blobs = new List<byte[]>(), DeletedBlobs = new List<byte[]>();

        public void AddColumn(Column column)
        {
            column.Id = m_columns.Count + 1;
            m_columns.Add(column);
        }

        public Row CreateRow(IList<string> values)
        {
            if (values.Count > m_columns.Count)
                throw new FormatException(string.Format("{0} values for the {1} columns of {2}", values.Count, m_columns.Count, FullName));
            return new Row(this, values.Select((v, i) => new Field((Column)m_columns[i], Values.Parse(m_columns[i].Type, v))));
        }
    }

    internal sealed class LogRecord
    {
        public bool IsDrop;
        public DateTime Time;
        public int TableId;
        public string[] Values;
    }

    /// <summary>
    /// What one file, or one backup set of a backup file, holds.
    /// </summary>
    internal class StoredContent
    {
        public readonly List<StoredTable> Tables = new List<StoredTable>();
        public readonly List<UserSqlType> Types = new List<UserSqlType>();
        public readonly List<LogRecord> Log = new List<LogRecord>();

        public StoredTable Table(int id)
        {
            return Tables.FirstOrDefault(t => t.Id == id);
        }
    }

    internal sealed class BackupSet : StoredContent, IBackup
    {
        public string FileName { get; set; }
        public uint Position { get; set; }
        public BackupType Type { get; set; }
        public string DatabaseName { get; set; }
        public string ServerName { get; set; }
        public DateTime EndDate { get; set; }
    }

    internal sealed class BackupSource : List<IBackup>, IBackupSource
    {
        public bool Empty { get { return Count == 0; } }
    }

    internal sealed class StoredFile : StoredContent
    {
        private static readonly Dictionary<string, Tuple<DateTime, StoredFile>> s_cache = new Dictionary<string, Tuple<DateTime, StoredFile>>();
        public readonly List<BackupSet> BackupSets = new List<BackupSet>();

        public static void ReleaseMemory()
        {
            lock (s_cache)
                s_cache.Clear();
        }

        /// <summary>
        /// A file whose first record is no known record is of an unknown format
        /// (UnknownFileFormatException); a known file that cannot be read is damaged (LogException).
        /// </summary>
        public static StoredFile Read(string path)
        {
            string fullPath = Path.GetFullPath(path);
            DateTime written = File.GetLastWriteTimeUtc(fullPath);
            Tuple<DateTime, StoredFile> cached;
            lock (s_cache)
                if (s_cache.TryGetValue(fullPath, out cached) && cached.Item1 == written)
                    return cached.Item2;

            if (!File.Exists(fullPath))
                throw new UnknownFileFormatException(string.Format("File {0} does not exist.", path));
            var file = new StoredFile();
            StoredContent content = file;
            int lineNumber = 0;
            foreach (string line in File.ReadLines(fullPath))
            {
                lineNumber++;
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;
                string[] f = line.Split('\t');
                try
                {
                    content = file.ReadRecord(content, f, path);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException || e is ArgumentException)
                {
                    if (content == file && file.Tables.Count == 0 && file.Log.Count == 0 && file.Types.Count == 0)
                        throw new UnknownFileFormatException(string.Format("{0} is not a file of a known format.", path));
                    throw new LogException(string.Format("{0} is damaged at line {1}: {2}", path, lineNumber, e.Message));
                }
            }
            lock (s_cache)
                s_cache[fullPath] = Tuple.Create(written, file);
            return file;
        }

        private StoredContent ReadRecord(StoredContent content, string[] f, string path)
        {
            switch (f[0])
            {
                case "backup":
                    var set = new BackupSet
                    {
                        FileName = path,
                        Position = uint.Parse(f[1], CultureInfo.InvariantCulture),
                        Type = (BackupType)Enum.Parse(typeof(BackupType), f[2]),
                        DatabaseName = f[3],
                        ServerName = f[4],
                        EndDate = DateTime.Parse(f[5], CultureInfo.InvariantCulture)
                    };
                    BackupSets.Add(set);
                    return set;
                case "table":
                    content.Tables.Add(new StoredTable { Id = int.Parse(f[1], CultureInfo.InvariantCulture), SchemaName = f[2], Name = f[3], IsDropped = f.Contains("dropped"), IsSystemTable = f.Contains("system") });
                    break;
                case "column":
                    TableOf(content, f[1]).AddColumn(CreateColumn(content, f));
                    break;
                case "type":
                    content.Types.Add(new UserSqlType(f[1], f[2], f[3]));
                    break;
                case "row":
                    TableOf(content, f[1]).Rows.Add(TableOf(content, f[1]).CreateRow(f.Skip(2).ToList()));
                    break;
                case "deleted":
                    TableOf(content, f[1]).DeletedRows.Add(TableOf(content, f[1]).CreateRow(f.Skip(2).ToList()));
                    break;
                case "truncated":
                    TableOf(content, f[1]).TruncatedRows.Add(TableOf(content, f[1]).CreateRow(f.Skip(2).ToList()));
                    break;
                case "blob":
                    TableOf(content, f[1]).Blobs.Add((byte[])Values.Parse(DatabaseFieldType.VarBinary, f[2]));
                    break;
                case "deletedblob":
                    TableOf(content, f[1]).DeletedBlobs.Add((byte[])Values.Parse(DatabaseFieldType.VarBinary, f[2]));
                    break;
                case "delete":
                case "drop":
                    content.Log.Add(new LogRecord
                    {
                        IsDrop = f[0] == "drop",
                        Time = DateTime.Parse(f[1], CultureInfo.InvariantCulture),
                        TableId = int.Parse(f[2], CultureInfo.InvariantCulture),
                        Values = f.Skip(3).ToArray()
                    });
                    break;
                default:
                    throw new FormatException("Unknown record " + f[0]);
            }
            return content;
        }

        private static StoredTable TableOf(StoredContent content, string id)
        {
            StoredTable table = content.Table(int.Parse(id, CultureInfo.InvariantCulture));
            if (table == null)
                throw new FormatException("Unknown table " + id);
            return table;
        }

        /// <summary>
        /// column, table id, name, type declaration, then the flags null, identity, computed, pk,
        /// collate=name.
        /// </summary>
        private static Column CreateColumn(StoredContent content, string[] f)
        {
            string declaration = f[3];
            var column = new Column { Name = f[2], FullTypeDeclaration = declaration, SqlServerTypeDeclaration = declaration };
            UserSqlType userType = content.Types.FirstOrDefault(t => t.FullTypeName.Equals(declaration, StringComparison.OrdinalIgnoreCase));
            if (userType != null)
            {
                declaration = userType.BaseTypeDeclaration;
                column.SqlServerTypeDeclaration = declaration;
            }
            string baseName = declaration.Split('(')[0].Trim().ToLowerInvariant();
            int index = Array.IndexOf(s_typeNames, baseName);
            if (index < 0)
                throw new FormatException("Unknown type " + declaration);
            column.Type = s_types[index];
            column.TypeId = s_typeIds[index];
            column.UserTypeId = userType != null ? 257 + content.Types.IndexOf(userType) : baseName == "sysname" ? 256 : column.TypeId;
            column.IsBlob = baseName == "text" || baseName == "ntext" || baseName == "image" || baseName == "xml" || declaration.ToLowerInvariant().Contains("(max)");
            column.IsNullable = f.Contains("null");
            column.IsIdentity = f.Contains("identity");
            column.IsComputed = f.Contains("computed");
            column.IsPrimaryKey = f.Contains("pk");
            string collation = f.FirstOrDefault(x => x.StartsWith("collate="));
            if (collation != null)
                column.CollationId = SystemProperties.Instance().GetCollationId(collation.Substring(8));
            else if (baseName.EndsWith("char") || baseName.EndsWith("text") || baseName == "sysname")
                column.CollationId = 1;
            return column;
        }

        private static readonly string[] s_typeNames = { "bigint", "binary", "bit", "char", "date", "datetime", "datetime2", "datetimeoffset", "decimal", "float", "geography", "geometry", "image", "int", "money", "nchar", "ntext", "numeric", "nvarchar", "real", "smalldatetime", "smallint", "smallmoney", "sysname", "text", "time", "timestamp", "rowversion", "tinyint", "uniqueidentifier", "varbinary", "varchar", "xml" };
        private static readonly DatabaseFieldType[] s_types = { DatabaseFieldType.BigInt, DatabaseFieldType.Binary, DatabaseFieldType.Bit, DatabaseFieldType.Char, DatabaseFieldType.Date, DatabaseFieldType.DateTime, DatabaseFieldType.DateTime2, DatabaseFieldType.DateTimeOffset, DatabaseFieldType.Decimal, DatabaseFieldType.Float, DatabaseFieldType.Geography, DatabaseFieldType.Geometry, DatabaseFieldType.Image, DatabaseFieldType.Int, DatabaseFieldType.Money, DatabaseFieldType.NChar, DatabaseFieldType.NText, DatabaseFieldType.Numeric, DatabaseFieldType.NVarChar, DatabaseFieldType.Real, DatabaseFieldType.SmallDateTime, DatabaseFieldType.SmallInt, DatabaseFieldType.SmallMoney, DatabaseFieldType.SysName, DatabaseFieldType.Text, DatabaseFieldType.Time, DatabaseFieldType.Timestamp, DatabaseFieldType.Timestamp, DatabaseFieldType.TinyInt, DatabaseFieldType.UniqueIdentifier, DatabaseFieldType.VarBinary, DatabaseFieldType.VarChar, DatabaseFieldType.Xml };
        private static readonly int[] s_typeIds = { 127, 173, 104, 175, 40, 61, 42, 43, 106, 62, 240, 240, 34, 56, 60, 239, 99, 108, 231, 59, 58, 52, 122, 231, 35, 41, 189, 189, 48, 36, 165, 167, 241 };
    }

    /// <summary>
    /// Field values: the text form of the stand-in's files, SQL literals and blob bytes.
    /// </summary>
    internal static class Values
    {
        public static object Parse(DatabaseFieldType type, string text)
        {
            if (text == @"\N")
                return null;
            text = text.Replace(@"\t", "\t").Replace(@"\n", "\n").Replace(@"\r", "\r").Replace(@"\\", @"\");
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (type)
            {
                case DatabaseFieldType.BigInt: case DatabaseFieldType.Ident: return long.Parse(text, c);
                case DatabaseFieldType.Int: return int.Parse(text, c);
                case DatabaseFieldType.SmallInt: return short.Parse(text, c);
                case DatabaseFieldType.TinyInt: return byte.Parse(text, c);
                case DatabaseFieldType.Bit: return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                case DatabaseFieldType.Decimal: case DatabaseFieldType.Numeric: case DatabaseFieldType.Money: case DatabaseFieldType.SmallMoney: return decimal.Parse(text, c);
                case DatabaseFieldType.Float: return double.Parse(text, c);
                case DatabaseFieldType.Real: return float.Parse(text, c);
                case DatabaseFieldType.Date: case DatabaseFieldType.DateTime: case DatabaseFieldType.DateTime2: case DatabaseFieldType.SmallDateTime: return DateTime.Parse(text, c);
                case DatabaseFieldType.Time: return TimeSpan.Parse(text, c);
                case DatabaseFieldType.DateTimeOffset: return DateTimeOffset.Parse(text, c);
                case DatabaseFieldType.UniqueIdentifier: return Guid.Parse(text);
                case DatabaseFieldType.Binary: case DatabaseFieldType.VarBinary: case DatabaseFieldType.Image: case DatabaseFieldType.Timestamp: case DatabaseFieldType.Geography: case DatabaseFieldType.Geometry:
                    if (!text.StartsWith("0x") || text.Length % 2 != 0)
                        throw new FormatException("Binary value must be 0x followed by hex digits");
                    return Enumerable.Range(0, text.Length / 2 - 1).Select(i => byte.Parse(text.Substring(2 + 2 * i, 2), NumberStyles.HexNumber)).ToArray();
                default: return text;
            }
        }

        public static string ToText(object value)
        {
            if (value == null) return "NULL";
            if (value is byte[]) return Utility.ConvertBytesToHexString((byte[])value, ((byte[])value).Length, true);
            if (value is bool) return (bool)value ? "1" : "0";
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string ToSqlLiteral(DatabaseFieldType type, object value)
        {
            if (value == null) return "NULL";
            switch (type)
            {
                case DatabaseFieldType.Char: case DatabaseFieldType.VarChar: case DatabaseFieldType.Text:
                    return "'" + ((string)value).Replace("'", "''") + "'";
                case DatabaseFieldType.NChar: case DatabaseFieldType.NVarChar: case DatabaseFieldType.NText: case DatabaseFieldType.SysName: case DatabaseFieldType.Xml:
                    return Utility.PrepareStringForSqlOutput((string)value, false);
                case DatabaseFieldType.Date:
                    return "'" + ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
                case DatabaseFieldType.DateTime: case DatabaseFieldType.DateTime2: case DatabaseFieldType.SmallDateTime:
                    return "'" + ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
                case DatabaseFieldType.Time: case DatabaseFieldType.DateTimeOffset: case DatabaseFieldType.UniqueIdentifier:
                    return "'" + ToText(value) + "'";
                case DatabaseFieldType.Float:
                    return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                default:
                    return ToText(value);
            }
        }

        public static byte[] ToBytes(IColumn column, object value)
        {
            if (value == null) return new byte[0];
            if (value is byte[]) return (byte[])value;
            switch (column.Type)
            {
                case DatabaseFieldType.NChar: case DatabaseFieldType.NVarChar: case DatabaseFieldType.NText: case DatabaseFieldType.SysName:
                    return Encoding.Unicode.GetBytes((string)value);
                case DatabaseFieldType.Xml:
                    return Encoding.UTF8.GetBytes((string)value);
                default:
                    return Encoding.GetEncoding(SystemProperties.Instance().GetCollationCodePage(column.CollationId)).GetBytes(ToText(value));
            }
        }
    }
}

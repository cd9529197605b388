// Stand-in for the maker's SelsaRen.Common.Logging: a plain file logger with the members this
// repository calls.
using System;
using System.IO;

namespace SelsaRen.Common.Logging
{
    public enum LoggingLevel
    {
        Off = 0,
        ErrorsOnly = 1,
        CommandsAndErrors = 2,
        DebugMessages = 3,
        CasesControl = 4,
        DataCollection = 5,
        All = int.MaxValue
    }

    public delegate void MessageLoggedEventHandler(LoggingLevel level, string message);

    public static class Logger
    {
        private static readonly object m_lock = new object();

        public static LoggingLevel Level { get; set; } = LoggingLevel.CommandsAndErrors;
        public static long MaxLogSize { get; set; } = 10 * 1024 * 1024;
        public static string LogFolder { get; set; }
        public static string LogFileName { get; set; }
        public static string Header { get; set; }

        public static event MessageLoggedEventHandler MessageLogged;

        public static string LogFilePath
        {
            get { return string.IsNullOrEmpty(LogFileName) ? null : Path.Combine(LogFolder ?? "", LogFileName); }
        }

        public static void Info(string format, params object[] args) { Write(LoggingLevel.CommandsAndErrors, "INFO", format, args); }
        public static void Warning(string format, params object[] args) { Write(LoggingLevel.CommandsAndErrors, "WARNING", format, args); }
        public static void Debug(string format, params object[] args) { Write(LoggingLevel.DebugMessages, "DEBUG", format, args); }
        public static void Error(string format, params object[] args) { Write(LoggingLevel.ErrorsOnly, "ERROR", format, args); }
        public static void Fatal(string format, params object[] args) { Write(LoggingLevel.ErrorsOnly, "FATAL", format, args); }
        public static void Exception(Exception e) { Write(LoggingLevel.ErrorsOnly, "EXCEPTION", e.ToString(), null); }

        private static void Write(LoggingLevel level, string kind, string format, object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            if (level > Level)
                return;
            MessageLogged?.Invoke(level, message);
            string path = LogFilePath;
            if (path == null)
                return;

            lock (m_lock)
            {
                if (!string.IsNullOrEmpty(LogFolder))
                    Directory.CreateDirectory(LogFolder);
                if (File.Exists(path) && new FileInfo(path).Length > MaxLogSize)
                {
                    File.Delete(path + ".old");
                    File.Move(path, path + ".old");
                }
                File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}", DateTime.Now, Header, kind, message, Environment.NewLine));
            }
        }
    }
}

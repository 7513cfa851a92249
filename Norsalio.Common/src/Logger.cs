/*
 * Thin wrapper over NLog that creates a named logger and sends each level's messages through
 * WriteMessage. Every construction sets NLog's process-wide configuration again from NLog.config
 * in the executing assembly's folder. The constructor also renders the file name of the target
 * called logFile and exposes it as logFile.
 */
using NLog;
using NLog.Config;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace Norsalio.Common
{
    public class Logger
    {
        private readonly NLog.Logger logger;
        public readonly string logFile;

        public Logger(string name)
        {
            LogManager.Configuration = new XmlLoggingConfiguration(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\NLog.config");
            logger = LogManager.GetLogger(name);
            // NLog.config must define a file target named logFile. Otherwise the cast or the
            // FileName access below throws, and the Logger cannot be constructed.
            var tgt = (NLog.Targets.FileTarget)LogManager.Configuration.FindTargetByName("logFile");
            // Rendered once with an empty event, so the path is fixed at construction even if the
            // layout contains date or other changing parts.
            logFile = tgt.FileName.Render(new LogEventInfo());
        }

        /// <summary>
        /// Builds an event from the level, message and optional exception and attaches caller info.
        /// It logs with typeof(Logger) as the wrapper type, so NLog can skip this class's frames
        /// when it resolves the call site.
        /// </summary>
        internal void WriteMessage(LogLevel loglevel, string message, Exception exception = null, [CallerMemberName] string callerMemberName = "",
    [CallerFilePath] string callerFilePath = "",
    [CallerLineNumber] int callerLineNumber = 0)
        {
            // Add additional context or modify the message as needed
            var ev = LogEventInfo.Create(loglevel, null, exception, null, message);
            ev.SetCallerInfo(null, callerMemberName, callerFilePath, callerLineNumber);
            logger.Log(typeof(Logger), ev);
        }

        public void Debug(string message)
        {
            WriteMessage(LogLevel.Debug, message);
        }
        public void Error(string message)
        {
            WriteMessage(LogLevel.Error, message);
        }

        public void Error(string message, Exception exception)
        {
            WriteMessage(LogLevel.Error, message, exception);
        }

        public void Fatal(string message, Exception exception)
        {
            WriteMessage(LogLevel.Fatal, message, exception);
        }

        public void Info(string message)
        {
            WriteMessage(LogLevel.Info, message);
        }

        public void Warn(string message)
        {
            WriteMessage(LogLevel.Warn, message);
        }

        public void Trace(string message)
        {
            WriteMessage(LogLevel.Trace, message);
        }
    }
}

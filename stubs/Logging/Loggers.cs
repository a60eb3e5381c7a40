/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * loggers to trace output, to a file, or to several loggers at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Atheros.Toolkit.Logging
{
    public interface ILogger
    {
        /// <summary>
        /// Writes one message of a category such as "Info", "Warn" or "Error".
        /// </summary>
        void Log(string category, string message);
    }

    public class TraceLogger : ILogger
    {
        public void Log(string category, string message)
        {
            Trace.WriteLine(message, category);
        }
    }

    /// <summary>
    /// Appends one line for each message to a file; its folder is created when missing.
    /// </summary>
    public sealed class FileLogger : ILogger, IDisposable
    {
        private readonly StreamWriter _writer;

        public FileLogger(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            _writer = new StreamWriter(path, true) { AutoFlush = true };
        }

        public void Log(string category, string message)
        {
            lock (_writer)
            {
                _writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, category, message));
            }
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }

    /// <summary>
    /// Hands each message to every logger added; disposing it disposes them.
    /// </summary>
    public sealed class CompositeLogger : ILogger, IDisposable
    {
        private readonly List<ILogger> _loggers = new List<ILogger>();

        public void AddLogger(ILogger logger)
        {
            _loggers.Add(logger);
        }

        public void Log(string category, string message)
        {
            foreach (ILogger logger in _loggers)
            {
                logger.Log(category, message);
            }
        }

        public void Dispose()
        {
            foreach (IDisposable logger in _loggers.FindAll(l => l is IDisposable))
            {
                logger.Dispose();
            }
        }
    }
}

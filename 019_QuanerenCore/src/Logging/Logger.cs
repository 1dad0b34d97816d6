using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Quaneren.Core.Logging
{
    /// <summary>
    /// Appends exceptions, error lists and debug messages to text log files. Without a file name the
    /// <see cref="DefaultFileName"/> is used, which each program sets at start-up. Logging never throws.
    /// </summary>
    public static class Logger
    {
        private static readonly object FileLock = new object();
        private static string _defaultFileName;

        /// <summary>
        /// The log file used when none is given; "exceptions.log" in the common log folder until a program sets it.
        /// </summary>
        public static string DefaultFileName
        {
            get => _defaultFileName ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                Constants.QuanerenName, Constants.LogsFolder, "exceptions.log");
            set => _defaultFileName = value;
        }

        /// <summary>
        /// When set, debug messages are written to the log file as well as to the debugger.
        /// </summary>
        public static bool VerboseMode { get; set; }

        /// <summary>
        /// The innermost exception; an aggregate exception is followed through its first inner exception.
        /// </summary>
        public static Exception GetInnerMostException(Exception exception)
        {
            while (true)
            {
                if (exception is AggregateException aggregate && aggregate.InnerExceptions.Count > 0)
                {
                    exception = aggregate.InnerExceptions[0];
                }
                else if (exception?.InnerException != null)
                {
                    exception = exception.InnerException;
                }
                else
                {
                    return exception;
                }
            }
        }

        private static void Append(string fileName, Action<StreamWriter> write)
        {
            try
            {
                string path = string.IsNullOrEmpty(fileName) ? DefaultFileName : fileName;
                string directory = Path.GetDirectoryName(path);
                lock (FileLock)
                {
                    if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                    using (var writer = new StreamWriter(path, true))
                    {
                        write(writer);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Logging failed: " + e.Message);
            }
        }

        private static string Timestamp => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        private static void WriteException(StreamWriter writer, Exception exception)
        {
            writer.WriteLine("[{0}] {1}: {2}", Timestamp, exception?.GetType().FullName, exception?.Message);
            for (Exception inner = exception?.InnerException; inner != null; inner = inner.InnerException)
            {
                writer.WriteLine("  Inner {0}: {1}", inner.GetType().FullName, inner.Message);
            }
            if (exception?.StackTrace != null)
            {
                writer.WriteLine(exception.StackTrace);
            }
        }

        public static void LogException(Exception exception, string fileName = null, Action<StreamWriter, object> collectData = null, object data = null)
        {
            LogException<object>(fileName, exception, collectData, data);
        }

        public static void LogException<T>(Exception exception, string fileName, Action<StreamWriter, T> collectData, T data)
        {
            LogException(fileName, exception, collectData, data);
        }

        /// <summary>
        /// Writes the exception and then whatever <paramref name="collectData"/> writes about <paramref name="data"/>.
        /// </summary>
        public static void LogException<T>(string fileName, Exception exception, Action<StreamWriter, T> collectData, T data)
        {
            Debug.WriteLine(exception);
            Append(fileName, writer =>
            {
                WriteException(writer, exception);
                if (collectData != null)
                {
                    try
                    {
                        collectData(writer, data);
                    }
                    catch (Exception e)
                    {
                        writer.WriteLine("Collecting information failed: " + e.Message);
                    }
                }
                writer.WriteLine();
            });
        }

        /// <summary>
        /// Writes errors that did not stop the program, one per line.
        /// </summary>
        public static void LogNonVolatileErrors(string fileName, params string[] errors)
        {
            if (errors == null || errors.Length == 0) return;
            Append(fileName, writer =>
            {
                foreach (string error in errors)
                {
                    writer.WriteLine("[{0}] {1}", Timestamp, error);
                }
            });
        }

        /// <summary>
        /// Writes a titled block of messages.
        /// </summary>
        public static void LogMessages(string title, IEnumerable<string> messages, string fileName)
        {
            Append(fileName, writer =>
            {
                writer.WriteLine("[{0}] {1}", Timestamp, title);
                foreach (string message in messages)
                {
                    writer.WriteLine("  " + message);
                }
            });
        }

        public static void LogDebugMessage(string tag, string format, params object[] args)
        {
            string message = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
            Debug.WriteLine(tag + message);
            if (VerboseMode)
            {
                Append(null, writer => writer.WriteLine("[{0}] {1}{2}", Timestamp, tag, message));
            }
        }
    }
}

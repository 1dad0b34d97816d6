using System;
using System.Diagnostics;
using System.IO;

namespace Quaneren.Security
{
    public class SecurityLogger
	{
		private readonly string       _logFileName;
		private readonly string       _logTag = String.Empty;
		private          StreamWriter _logFile;
		private readonly object       _loggingLock = new object();

		public SecurityLogger(string logTag, string logFileName)
		{
			if (!String.IsNullOrEmpty(logTag))
			{
				_logTag = logTag;
				// Ensure there is a space between the tag and the message
				if (logTag[logTag.Length - 1] != ' ')
				{
					_logTag = logTag + " ";
				}
			}

			string dirName = GetDirectoryName(logFileName);
            // If the directory does not exist, _logFileName stays null and every open is a no-op,
            // so nothing is logged.
            if (!String.IsNullOrEmpty(dirName) && Directory.Exists(dirName))
            {
                _logFileName = logFileName;
            }
        }

		private string GetPrevLogFilename()
		{
			var dir      = GetDirectoryName(_logFileName);
			var filename = Path.GetFileName(_logFileName);
			return Path.Combine(dir, $"Prev{filename}");
		}

		private void OpenLogFile(bool append)
		{
			if (String.IsNullOrEmpty(_logFileName))
			{
				_logFile = null;
				return;
			}
			lock (_loggingLock)
			{
				try
				{
					if (_logFile == null)
					{
						_logFile = new StreamWriter(_logFileName, append);
					}
				}
				catch (Exception)
				{
					_logFile = null;
				}
			}
		}

		public void CloseLogFile()
		{
			lock (_loggingLock)
			{
				try
				{
					_logFile?.Close();
				}
				catch (Exception)
				{
				}
				_logFile = null;
			}
		}

		private static bool MoveFile(string sourceFileName, string destinationFileName, bool overwrite = false)
		{
			try
			{
				if (!File.Exists(sourceFileName))
				{
					return true;
				}
				// File.Move cannot replace an existing file, so overwriting copies over the
				// destination and then deletes the source. A missing source counts as success.
				if (overwrite && File.Exists(destinationFileName))
				{
					File.Copy(sourceFileName, destinationFileName, true);
					File.Delete(sourceFileName);
				}
				else
				{
					File.Move(sourceFileName, destinationFileName);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static string GetDirectoryName(string path)
		{
			var directoryName = Path.GetDirectoryName(path);
			if (!String.IsNullOrEmpty(directoryName))
			{
				return directoryName;
			}
			// Path.GetDirectoryName returns null for a root such as C:\, so the root itself is
			// used.
			return Path.GetPathRoot(path) ?? String.Empty;
		}

		private static void LogDebugMessage(string prefix, string message)
		{
			// User must explicitly create log files, do not log by default
		}

		private static void LogDebugMessage(string prefix, string format, params object[] args)
		{
			// User must explicitly create log files, do not log by default
		}

		private static Exception GetInnerMostException(Exception exception)
		{
			if (exception.InnerException == null)
			{
				return exception;
			}
			// Recurses to the deepest InnerException; only its message and stack are logged.
			return GetInnerMostException(exception.InnerException);
		}

		public void LogStartOfEvent()
		{
			bool failedToOpenFile;
			lock (_loggingLock)
			{
				failedToOpenFile = (_logFile == null);
			}

			if (failedToOpenFile)
			{
				try
				{
					// Only keep one prev file, no matter how much the log grows
					bool append = true;
					if (File.Exists(_logFileName))
					{
						// Rotation happens only when no file is open: a file of 51200 bytes (50 *
						// 1024) or more is moved to the Prev file, replacing any older one, and a
						// fresh file is started.
						append = new FileInfo(_logFileName).Length < 50 * 1024;
						if (!append)
						{
							// If the file length is 50K or greater, move it to the previous log file
							MoveFile(_logFileName, GetPrevLogFilename(), true);
						}
					}

					OpenLogFile(append);
				}
				catch (Exception)
				{
				}
			}
			lock (_loggingLock)
			{
				try
				{
					_logFile?.WriteLine();
				}
				catch (Exception)
				{
				}
			}
		}

		public void LogEvent(string format, params object[] args)
		{
			LogDebugMessage(_logTag, format, args);

			StreamWriter logFile;
			lock (_loggingLock)
			{
				logFile = _logFile;
			}

			if (logFile == null)
			{
				// The purpose of force logging the event is to obtain a log file for a failed authorization attempt
				OpenLogFile(true);
			}
			
			lock (_loggingLock)
			{
				if (_logFile != null)
				{
					try
					{
						// In a custom format "/" is the current culture's date separator, so the
						// stamp can differ between machines.
						_logFile.Write(DateTime.Now.ToString("[MM/dd/yyyy HH:mm:ss.fff] "));
						_logFile.Write(_logTag);
						_logFile.WriteLine(format, args);
						_logFile.Flush();
					}
					catch (Exception)
					{
					}
				}
			}

			if (logFile == null)
			{
				// The purpose of force closing the event is to not obtain a log file for a successful authorization attempt
				CloseLogFile();
			}
		}
		

		public void LogEndOfEvent(string format, params object[] args)
		{
			LogEvent(format, args);
			LogEndOfEvent();
		}

		public void LogEndOfEvent()
		{
			lock (_loggingLock)
			{
				try
				{
					_logFile?.WriteLine();
				}
				catch (Exception)
				{
				}
			}

			// The purpose of force closing the event is to not obtain a log files on every execution
			CloseLogFile();
		}

		public void LogException(Exception exception, bool dumpStack)
		{
			StreamWriter logFile;
			lock (_loggingLock)
			{
				logFile = _logFile;
			}
			// Opening here keeps the file open across both LogEvent calls below, so neither closes
			// it in between; it is closed at the end only if this call opened it.
			if (logFile == null)
			{
				// The purpose of force logging the event is to obtain a log file for a failed exception
				OpenLogFile(true);
			}

			exception = GetInnerMostException(exception);
			LogEvent("EXCEPTION: {0}", exception.Message);
			if (dumpStack)
			{
				LogEvent(exception.StackTrace);
			}

			if (logFile == null)
			{
				// The purpose of force closing the event is to not obtain a log file for a successful attempt
				CloseLogFile();
			}
		}
	}
}

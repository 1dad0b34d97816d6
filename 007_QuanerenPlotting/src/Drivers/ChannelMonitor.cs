using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks.Dataflow;
using Quaneren.Core.Logging;
using Quaneren.Plotting.Channels;
using Quaneren.Plotting.Properties;

namespace Quaneren.Plotting.Drivers
{
	/// <summary>
	/// Class used to monitor the response from the Active Channel
	/// </summary>
	public class ChannelMonitor : IDisposable
	{
		private int _logLevel;
		private StreamWriter _logFile;            // Optional log file

		public event EventHandler<EventArgs<string>> MessageReceived;

		protected string LogTag;
		protected readonly StringBuilder MessageBuilder;
		protected readonly ArrayList PatternResponseList;
		protected readonly ActionBlock<string> ProcessActionBlock;       // Processing block sees each complete incoming message

		public const int NoLogging = 0;
		/// <summary>
		/// LogAllItems has the same value as NoLogging, so both log only the messages sent at level
		/// 0.
		/// </summary>
		public const int LogAllItems = 0;
		public const int LogFoundItems = 1;
		public const int DetailedLog = 2;

		public const RegexOptions DefaultPatternOptions = RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;

		/// <summary>Create a response monitor</summary>
		public ChannelMonitor(ActiveChannel channel, Dictionary<string /*pattern*/, Action<Match> /*response*/> patternResponseMap,
		                      RegexOptions patternOptions = DefaultPatternOptions, bool append = false)
		{
			LogTag = string.Format(CultureInfo.InvariantCulture, "[{0} Monitor] ", channel.ChannelInfo);
			MessageBuilder = new StringBuilder();
			// One line is processed at a time, so MessageBuilder and CurrentMessageBuffer are
			// touched only by this block.
			ProcessActionBlock = new ActionBlock<string>(s => ProcessIncomingMessage(s), new ExecutionDataflowBlockOptions { MaxDegreeOfParallelism = 1 } /* serial operation */);
			// Append false puts this monitor ahead of links added earlier to the receive block.
			channel.ReceiveBlock.LinkTo(ProcessActionBlock, new DataflowLinkOptions { Append = append });          // Connect the blocks...
			PatternResponseList = new ArrayList(patternResponseMap.Count);
			foreach (KeyValuePair<string, Action<Match>> patternResponsePair in patternResponseMap)
			{
				var rx = new Regex(patternResponsePair.Key, patternOptions);
				PatternResponseList.Add(new Tuple<Regex, Action<Match>>(rx, patternResponsePair.Value));
			}
		}

		public string CurrentMessageBuffer { get; private set; }

		public void SetLoggingLevel(int logLevel)
		{
			_logLevel = logLevel;
		}
		
		/// <summary>
		/// Logs all activity to a text file for debug purposes.
		/// The text file will be used by this ChannelMonitor instance until SetLogFile(null, level) is called
		/// </summary>
		/// <param name="logFile">The text file all activity will be logged to (NULL to stop logging)</param>
		/// <param name="logLevel">The level of debug messages to log</param>
		public void SetLogFile(StreamWriter logFile, int logLevel)
		{
			// Log writes take a lock on the writer, not on this object, so this lock does not hold
			// back logging.
			lock (this)  // Lock the monitor object so no other threads can send messages while this is occurring
			{
				_logFile = logFile;
				SetLoggingLevel(logLevel);
			}
		}

		private void LogToFile(string message)            // Low level to-file logger
		{
			if (_logFile != null)
			{
				lock (_logFile)
				{
					try
					{
						_logFile.Write(LogTag);
						_logFile.WriteLine(message);
						_logFile.Flush();
					}
					catch (Exception)
					{
					}
				}
			}
		}
			
		private void LogEvent(int minLogLevel, string message)         // Log an event to the debug logger and the log file.
		{
			if (_logLevel >= minLogLevel)
			{
				Logger.LogDebugMessage(LogTag, message);
				LogToFile(message);
			}
		}

		private void RaiseMessageReceived(string message)     // Raise an event with the string which was received
		{
			EventHandler<EventArgs<string>> temp = MessageReceived;
			if (temp != null)
			{
				try
				{
					// The text raised has a newline added; a match is raised without the newline
					// it may have consumed.
					message += "\n";
					temp(this, new EventArgs<string>(message));
				}
				catch (Exception logEx)
				{
					LogEvent(NoLogging, "RaiseMessageReceived Failed: " + logEx);
				}
			}
		}

		public bool SendReceiveEventsForNonRegistered;

		/// <summary>
		/// Process the messages received from the channel.
		/// Function runs on our own thread, like message handler for a form.
		/// </summary>
		/// <param name="message">The incoming message</param>
		protected virtual void ProcessIncomingMessage(string message)
		{
			if (_disposed)
			{
				return;
			}
			if (_logFile != null && _logLevel >= DetailedLog)
			{
				LogEvent(DetailedLog, "Response Received: " + message.Replace("\r", @"\r").Replace("\n", @"\n"));
			}
			// CRLF is folded to LF so a single split on '\n' finds lines. A lone '\r' at the end
			// of one chunk with '\n' at the start of the next is not folded, so the '\r' stays on
			// that line.
			MessageBuilder.Append(message.Replace("\r\n", "\n")); // Append message to buffer
			if (MessageBuilder.Length == 0)                       // Buffer is empty
			{
				return;
			}
			// A lone newline left in the buffer holds no line, so it is dropped rather than split
			// into two empty parts.
			if (MessageBuilder.Length == 1 && MessageBuilder[0] == '\n')
			{
				MessageBuilder.Clear();
				return;
			}
			string buffer = MessageBuilder.ToString();            // Convert buffer into a concrete string for us to work with.
			if (_logLevel >= LogFoundItems)
			{
				LogEvent(LogFoundItems, "Message Buffer: " + buffer.Replace("\r", @"\r").Replace("\n", @"\n"));
			}
			// Only text before a newline counts as a complete line; the part after the last
			// newline is kept for the next call. "OK\nER" gives one line "OK", and "ER" waits.
			List<string> parts = buffer.Split('\n').ToList();    // Convert buffer into parts separated by newlines.
			MessageBuilder.Clear();                              // Reset messagebuilder to begin a new collection.
			MessageBuilder.Append(parts.Last());                 // Add last string to empty builder
			parts.RemoveAt(parts.Count - 1);                     // Remove last one from string list
			if (parts.Count == 0)                                // Exit early if there are no messages in the buffer
			{
				return;
			}
			for (int msgCounter = 0; msgCounter < parts.Count; msgCounter++)      // For each message, other than last....
			{
				// Consecutive newlines give empty parts, which are skipped and never matched or
				// raised.
				if (String.IsNullOrEmpty(parts[msgCounter]))
				{
					continue;
				}
				// Patterns are matched against the line with its newline restored, so patterns may
				// rely on the trailing '\n'.
				string currentMessage = parts[msgCounter] + "\n";    // Put the newline back on the end of the message
				bool found = false;
				// Patterns are tried in dictionary enumeration order and only the first match runs
				// its handler.
				foreach (Tuple<Regex, Action<Match>> patternResponse in PatternResponseList)
				{
					LogEvent(DetailedLog, "Comparing against: " + patternResponse.Item1);
					Match match = patternResponse.Item1.Match(currentMessage);
					if (match.Success)
					{
						found = true;
						// A match turns off events for unmatched lines, so those events last only
						// until the first registered reply.
						SendReceiveEventsForNonRegistered = false;
						// On a match the stored buffer is reset to this line; unmatched lines are
						// appended to it.
						CurrentMessageBuffer = currentMessage;
						try
						{
							LogEvent(LogFoundItems, "MATCH FOUND: " + match);
							RaiseMessageReceived(match.ToString());
							patternResponse.Item2(match);                 // Call the specified callback.
						}
						catch (Exception e)
						{
							if (_logLevel < LogFoundItems)
							{
								// Always show when a match was found before enumerating unknown errors
								LogEvent(NoLogging, "MATCH FOUND: " + match);
							}
							LogEvent(NoLogging, "Match Callback Failed: " + e);
						}
						break;
					}
				}
				if (!found)
				{
					CurrentMessageBuffer += currentMessage;
					if (SendReceiveEventsForNonRegistered)
					{
						RaiseMessageReceived(currentMessage);
					}
				}
			}
			if (_logFile != null && _logLevel >= DetailedLog)
			{
				LogEvent(DetailedLog, "Trimming: '" + buffer.Replace("\n", @"\n") + "' => '" + MessageBuilder + "'");
			}
		}

		/// <summary>Returns true if this monitor has been disposed already</summary>
		public bool IsDisposed => _disposed;

		private bool _disposed;

		/// <summary>Do not call this. Use Dispose() directly to perform an immediate disposal</summary>
		/// <param name="disposing">Is this a call from Dispose (true) or from the finalizer (false)</param>
		protected virtual void Dispose(bool disposing)
		{
			// The flag is set first so messages still queued in the block are ignored; Complete
			// stops new ones being accepted.
			_disposed = true;
			ProcessActionBlock.Complete();
		}

		/// <summary>Performs an immediate disposal</summary>
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
		}
	}
}
#pragma warning restore CS1591

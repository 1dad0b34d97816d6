/*
 * Runs a plotter's digitize session over TCP on a background task. Create starts DigitizeMode,
 * which connects with a timeout, sends the digitize request, then reads and parses controller
 * messages until the session ends. Parsed XY positions are stored in Coordinates and raised
 * through CoordinatesReported, and fault numbers are raised through FaultReported, both on the WPF
 * application dispatcher. ConnectedEvent mirrors IsConnected but is also set on failure paths, so
 * a waiting caller is woken even when no session starts and must then check IsConnected and
 * OperationException.
 */
using Quaneren.Core.Logging;
using Quaneren.Core.Mathematics;
using Quaneren.Plotting.Drivers;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace Quaneren.Plotting
{
	public class PlotterDigitizeTask : QueryTaskBase
	{
		/// <summary>
		/// Raised when the controller rejects the digitize request, or when reading fails before
		/// BEGINDIGITIZE has arrived.
		/// </summary>
		public const int DigitizeNotSupportedFault = 1000;
		public System.Threading.Tasks.Task DigitizeTask;
		/// <summary>
		/// Matches a whole line such as "XY (12.5, -3)", capturing "12.5" as X and "-3" as Y.
		/// </summary>
		readonly Regex _xyRegx = new Regex(@"^XY[ ]\((?<X>[-0-9.]*),\s*(?<Y>[-0-9.]*)\)\s*$", RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.Multiline);
		bool _receivedEndDigitize;
		bool _isConnected;
		NetworkStream _stream;
		public EventWaitHandle ConnectedEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

		public PlotterDigitizeTask(ChannelInfo channelInfo)
			: base(channelInfo)
		{
			_isConnected = false;
			// Starting as true means CancelDigitizeMode sends no exit command before BEGINDIGITIZE
			// has been received.
			_receivedEndDigitize = true;
		}

		protected string BeginDigitizeCommand => "BEGINDIGITIZE";

		protected string EndDigitizeCommand => "ENDDIGITIZE";

		protected string DigitizeNotSupportedResponse => "'#Digitize' not found";

		protected override string LogTag => "[Digitize] ";

		/// <summary>
		/// The setter touches ConnectedEvent only when the value actually changes.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				return _isConnected;
			}
			private set
			{
				if (value != _isConnected)
				{
					_isConnected = value;
					if (value)
						ConnectedEvent.Set();
					else
						ConnectedEvent.Reset();
				}
			}
		}

		public event EventHandler<EventArgs<int>> FaultReported;
		/// <summary>
		/// Dispatcher.Invoke is synchronous, so the reading thread waits until the handlers finish.
		/// </summary>
		void SendFaultEvent(int faultNum)
		{
			if (FaultReported != null)
			{
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					FaultReported(this, new EventArgs<int>(faultNum));
				}));
			}
		}

		public Coordinate Coordinates { get; private set; }
		public event EventHandler<EventArgs<Coordinate>> CoordinatesReported;

		public int ConnectionTimeout => 4000;

		/// <summary>
		/// Closes the client when the connection failed or Connect has already stopped waiting, so
		/// a late connection is not left open.
		/// </summary>
		static void EndConnect(IAsyncResult ar)
		{
			ConnectState state = (ConnectState)ar.AsyncState;
			TcpClient client = state.Client;
			try
			{
				client.EndConnect(ar);
			}
			catch
			{ }
			if (!client.Connected || !state.Success)
				client.Close();
		}

		/// <summary>
		/// WaitAny returns 0 only when the connect completes before cancellation or the 4000 ms
		/// timeout. Any other result, or an unconnected client, throws a TimeoutException.
		/// </summary>
		TcpClient Connect(TcpIPChannelInfo tcpChannel)
		{
			TcpClient client = new TcpClient();
			ConnectState state = new ConnectState { Client = client, Success = true };
			IAsyncResult result = client.BeginConnect(tcpChannel.Address, tcpChannel.Port, EndConnect, state);
			if (ConnectionTimeout <= 0)
				state.Success = WaitHandle.WaitAny(new WaitHandle[] { result.AsyncWaitHandle, CancelToken.Token.WaitHandle }) == 0;
			else
				state.Success = WaitHandle.WaitAny(new WaitHandle[] { result.AsyncWaitHandle, CancelToken.Token.WaitHandle }, ConnectionTimeout, false) == 0;
			if (!state.Success || !client.Connected)
				throw new TimeoutException(string.Format(CultureInfo.InvariantCulture, Resources.UnableToConnectToPort, tcpChannel.Address, tcpChannel.Port));
			return client;
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		void CloseConnection(TcpClient client)
		{
			// When no session was established, it cancels and sets ConnectedEvent so waiters wake.
			// Errors while closing the stream or the client are ignored.
			LogDebugMessage("Disconnecting...");
			if (IsConnected)
				IsConnected = false;
			else
			{
				CancelToken.Cancel();
				ConnectedEvent.Set();
			}
			try
			{
				_stream?.Close();
			}
			catch (Exception) { }
			_stream = null;
			try
			{
				client.Close();
			}
			catch (Exception) { }
		}

		public void CancelDigitizeMode()
		{
			// The exit command is sent only between BEGINDIGITIZE and ENDDIGITIZE, while a stream
			// exists.
			if (IsConnected && !_receivedEndDigitize && _stream != null)
				SendCommand(_stream, "HMI_dig_exit");
			CancelToken.Cancel();
		}

		void DigitizeMode()
		{
			IsConnected = false;
			Coordinates = Coordinate.InvalidCoordinate;
			TcpIPChannelInfo tcpChannel = ChannelInfo as TcpIPChannelInfo;
			// A non-TCP channel ends the task at once without setting OperationException.
			if (tcpChannel == null)
			{
				CancelToken.Cancel();
				ConnectedEvent.Set();
				return;
			}
			TcpClient client;
			try
			{
				LogDebugMessage("Connecting to: " + tcpChannel.Address);
				client = Connect(tcpChannel);
				LogDebugMessage("Sending Digitize Command");
				_stream = client.GetStream();
				_stream.ReadTimeout = Timeout;
				if (tcpChannel.Port != 9023)
				{
					// Send "batch_safe" command if digitize port is not 9023
					SendCommand(_stream, "batch_safe");
				}
				SendCommand(_stream, "#Digitize");
			}
			catch (Exception x)
			{
				// A failure to connect or to send is stored for the caller, and the event is set
				// so waiters do not block.
				OperationException = x;
				Logger.LogException(x);
				CancelToken.Cancel();
				ConnectedEvent.Set();
				return;
			}
			try
			{
				string message;
				var readTimeoutCorrected = false;
				LogDebugMessage("Entering Digitize Mode");
				// Watchdog: if BEGINDIGITIZE has not arrived within three read timeouts, it
				// records a timeout and closes the connection, which breaks the blocked read.
				var connectTimeOut = new System.Timers.Timer(Timeout * 3) {AutoReset = false};
				connectTimeOut.Elapsed += (s, e) =>
				{
					if (!IsConnected)
					{
						OperationException = new TimeoutException(
							string.Format(CultureInfo.InvariantCulture, Resources.UnableToConnectToPort,
								tcpChannel.Address, tcpChannel.Port));
						CloseConnection(client);
					}
				};
				connectTimeOut.Enabled = true;

				do
				{
					// Reads before the session starts use the finite timeout. From the first pass
					// after connection, reads wait indefinitely for operator input.
					if (!readTimeoutCorrected && IsConnected)
					{
						readTimeoutCorrected = true;
						// we should work in digitize mode now, it is convenient to switch the timeout to infinity
						_stream.ReadTimeout = System.Threading.Timeout.Infinite;
					}
					// Reading stops when ReadMessage returns null or the parser returns false.
					message = ReadMessage(_stream, false);
				} while (message != null && ParseQueryMessage(message, tcpChannel.Port));

				connectTimeOut.Enabled = false;
				connectTimeOut.Dispose();
			}
			catch (IOException ioException)
			{
				if (IsConnected)
				{
					// operational error
					OperationException = ioException;
				}
				else
				{
					// we probably need to inform the user that the digitize mode is not supported 
					SendFaultEvent(DigitizeNotSupportedFault);
				}
			}
			catch (Exception xcp)
			{
				OperationException = xcp;
				Logger.LogException(xcp);
			}
			finally
			{
				// Runs on every exit from the read loop, including the watchdog and cancellation
				// paths.
				CloseConnection(client);
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		internal bool ParseQueryMessage(string message, int tcpPort)
		{
			if (string.IsNullOrWhiteSpace(message))
				return true;
			if (message.IndexOf(DigitizeNotSupportedResponse, StringComparison.OrdinalIgnoreCase) >= 0)
			{
				IsConnected = true; // tell the code to dispose the proper objects
				CancelToken.Cancel();
				SendFaultEvent(DigitizeNotSupportedFault);
				LogDebugMessage("MessageReceived: " + message);
				return false;
			}
			foreach (var msg in SplitMessage(message))
			{
				string msg2 = msg.Trim();
				if (msg2.Length <= 0)
					continue;
				LogDebugMessage("MessageReceived: " + msg2);
				if (msg2.Equals(BeginDigitizeCommand))
				{
					_receivedEndDigitize = false;
					IsConnected = true;
				}
				else if (msg2.Equals(EndDigitizeCommand))
				{
					_receivedEndDigitize = true;
					return false;
				}
				else if (msg2.StartsWith("FAULT ", StringComparison.OrdinalIgnoreCase))
				{
					msg2 = msg2.Substring("FAULT ".Length);
					if (!int.TryParse(msg2, out int faultNum))
						faultNum = -1;
					// Faults 0, 1 and 7 are reported but keep the session running. An unparsable
					// number becomes -1, which ends it; for example, "FAULT 7" continues while
					// "FAULT x" cancels.
					if (faultNum != 0 && faultNum != 1 && faultNum != 7)
					{
						IsConnected = true; // tell the code to dispose the proper objects
						CancelToken.Cancel();
					}
					SendFaultEvent(faultNum);
				}
				else
				{
					Match m = _xyRegx.Match(msg2);
					if (m.Success)
					{
						double x, y;
						// If either value fails to parse, the line is ignored and Coordinates
						// keeps its previous value.
						if (DoubleExtensions.TryParse(m.Groups["X"].Value, System.Globalization.NumberFormatInfo.InvariantInfo, out x) &&
							DoubleExtensions.TryParse(m.Groups["Y"].Value, System.Globalization.NumberFormatInfo.InvariantInfo, out y))
						{
							Coordinates = new Coordinate(x, y);
							if (CoordinatesReported != null)
							{
								System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
								{
									CoordinatesReported(this, new EventArgs<Coordinate>(Coordinates));
								}));
							}
						}
					}
					else if (!IsConnected && tcpPort == 9023) // for digitize with 9023 port we should set the connection flag on first received command
					{
						// The thrown exception is caught by DigitizeMode's general handler, which
						// stores the line's text as OperationException.
						CancelToken.Cancel();
						IsConnected = true; // tell the code to dispose the proper objects
						throw new Exception(msg2);
					}
				}
			}
			return true;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		static string[] SplitMessage(string message)
		{
			message = message.Replace("\r\n", "\n");
			message = message.Replace('\r', '\n');
			return message.Split(new char[] { '\n' });
		}

		/// <summary>
		/// Adapter matching StartNew's object-state delegate. It returns the same instance, so the
		/// task's result is the digitize task itself.
		/// </summary>
		static PlotterDigitizeTask DigitizeMode(object state)
		{
			PlotterDigitizeTask t = (PlotterDigitizeTask)state;
			t.DigitizeMode();
			return t;
		}

		/// <summary>
		/// The background task starts immediately. If the token is cancelled before the task runs,
		/// StartNew does not run DigitizeMode.
		/// </summary>
		public static PlotterDigitizeTask Create(ChannelInfo channelInfo)
		{
			PlotterDigitizeTask DigitizeTask = new PlotterDigitizeTask(channelInfo);
			DigitizeTask.DigitizeTask = System.Threading.Tasks.Task.Factory.StartNew(DigitizeMode, DigitizeTask, DigitizeTask.CancelToken.Token);
			return DigitizeTask;
		}

		public static PlotterDigitizeTask Create(Plotter plotter)
		{
			return Create(plotter.ConnectionInfo.ChannelInfo);
		}

		/// <summary>
		/// Shared by Connect and the EndConnect callback, so the callback can tell whether Connect
		/// gave up waiting.
		/// </summary>
		class ConnectState
		{
			public TcpClient Client { get; set; }

			public bool Success { get; set; }
		}
	}
}

/*
 * Serial-port form of ActiveChannel. Connect opens the port at the configured name and baud rate
 * with 8 data bits, no parity and one stop bit. It posts received text into ReceiveBlock from the
 * DataReceived event, and links SendBlock to an action block that writes each command as a line.
 * Disconnect undoes the link and the port, and Dispose calls Disconnect once.
 */
namespace Quaneren.Plotting.Channels
{
	using System;
	using System.IO.Ports;
	using System.Threading;
	using System.Threading.Tasks.Dataflow;

	using Quaneren.Plotting.Info;

	internal sealed class SerialChannel : ActiveChannel
	{
		private SerialPort _port;

		private IDisposable _sendLink;

		private readonly SerialChannelInfo _channelInfo;

		/// <summary>
		/// Kept apart from the base class's private flag, so this class can tell whether its own
		/// cleanup has run.
		/// </summary>
		private bool _disposed;

		public SerialChannel(SerialChannelInfo channelInfo)
			: base(channelInfo)
		{
			_channelInfo = channelInfo;
		}

		#region Connect/Disconnect
		public override void Connect(CancellationTokenSource cancelToken, int connectTimeout)
		{
			_port = new SerialPort(_channelInfo.Port, _channelInfo.BaudRate, Parity.None, 8, StopBits.One);
			_port.Open();

			// Force byte processing
			_port.ReceivedBytesThreshold = 1;

			// Use an event driven approach to receiving data.
			_port.DataReceived += (s, e) =>
			{
				var port = s as SerialPort;
				try
				{
					if (port != null && port.IsOpen)
						ReceiveBlock.Post(port.ReadExisting());
				}
				catch (InvalidOperationException)
				{
					// The port was closed while the event was being handled.
				}
			};

			// The link is kept so Disconnect can detach the writer from SendBlock.
			_sendLink = SendBlock.LinkTo(new ActionBlock<string>(command =>
			{
				_port.WriteLine(command);
			}));
		}

		public override void Connect(CancellationTokenSource cancelToken)
		{
			this.Connect(cancelToken, -1);
		}

		public override void FlushIncommingData()
		{
			// Keeps reading until BytesToRead is 0; does nothing when the port is null or closed.
			while (_port != null && _port.IsOpen && _port.BytesToRead > 0)
			{
				_port.ReadExisting();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				_disposed = true;
				Disconnect();
			}

			base.Dispose(disposing);
		}

		public override void Disconnect()
		{
			// Each field is set to null after disposal, so a second call, for example from Dispose
			// after an explicit Disconnect, does nothing.
			if (_sendLink != null)
			{
				_sendLink.Dispose();
				_sendLink = null;
			}

			if (_port != null)
			{
				_port.Dispose();
				_port = null;
			}
		}
		#endregion CONNECT: Connect/Disconnect
	}
}

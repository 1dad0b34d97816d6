namespace Quaneren.Plotting.Channels
{
	using System;
	using System.Threading;
	using System.Threading.Tasks.Dataflow;

	using Quaneren.Plotting.Info;

	/// <summary>
	/// Base class for a plotter link. Callers post outgoing commands to SendBlock, and subclasses
	/// post incoming text to ReceiveBlock.
	/// </summary>
	public abstract class ActiveChannel : IDisposable
	{
		private readonly int _id;
		private readonly BroadcastBlock<string> _sendBlock;
		private readonly BroadcastBlock<string> _receiveBlock;
		private readonly ChannelInfo _channelInfo;

		public int Id { get { return _id; } }

		public IPropagatorBlock<string, string> SendBlock
		{
			get { return _sendBlock; }
		}

		public IPropagatorBlock<string, string> ReceiveBlock
		{
			get { return _receiveBlock; }
		}

		public ChannelInfo ChannelInfo
		{
			get { return _channelInfo; }
		}

		protected ActiveChannel(ChannelInfo channelInfo)
		{
			_channelInfo = channelInfo;
			// A broadcast block holds only its newest message until a target links to it. Commands
			// sent before Connect links a writer can therefore be replaced unsent.
			_sendBlock = new BroadcastBlock<string>(x => x);
			_receiveBlock = new BroadcastBlock<string>(x => x);
			// Ids count up from 1 in the order instances are created.
			_id = _nextId++;
		}

		/// <summary>
		/// Connects to the plotter.
		/// </summary>
		/// <param name="cancelToken">Token to cancel the connection process.</param>
		/// <param name="connectTimeout">Timeout in milliseconds. A value of -1 means infinite duration.</param>
		public abstract void Connect(CancellationTokenSource cancelToken, int connectTimeout);

		/// <summary>
		/// Connects to the plotter.
		/// </summary>
		/// <param name="cancelToken">Token to cancel the connection process.</param>
		public abstract void Connect(CancellationTokenSource cancelToken);

		/// <summary>
		/// Closes the connection to the plotter.
		/// </summary>
		public abstract void Disconnect();

		/// <summary>
		/// Drops any incomming data
		/// </summary>
		public abstract void FlushIncommingData();

		/// <summary>
		/// Throws only after disposal. Before that, the post succeeds even if the channel is not
		/// connected.
		/// </summary>
		public void Send(string command)
		{
			if (_disposed)
			{
				throw new InvalidOperationException("The channel has been disposed.");
			}

			_sendBlock.Post(command);
		}

		#region IDisposible
		private bool _disposed;

		public bool IsDisposed { get { return _disposed; } }

		/// <summary>
		/// Only sets the flag. Subclasses release their own resources first and then call this.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this._disposed)
			{
				this._disposed = true;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Passes false because it runs from the finalizer.
		/// </summary>
		~ActiveChannel()
		{
			this.Dispose(false);
		}
		#endregion IDisposible

		private static int _nextId = 1;
	}
}

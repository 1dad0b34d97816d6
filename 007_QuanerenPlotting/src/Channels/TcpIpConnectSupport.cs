namespace Quaneren.Plotting.Channels
{
	using System;
	using System.Globalization;
	using System.Net.Sockets;
	using System.Threading;

	using Quaneren.Plotting.Properties;

	public static class TcpIpConnectSupport
	{
		#region ConnectState
		private class ConnectState
		{
			public TcpClient Client { get; set; }

			public bool Success { get; set; }
		}
		#endregion ConnectState

		/// <summary>
		/// Runs when the attempt finishes, even after the caller has stopped waiting. It closes the
		/// client if it did not connect or the caller marked the attempt failed, so a late
		/// connection does not stay open.
		/// </summary>
		private static void EndConnect(IAsyncResult ar)
		{
			var state = (ConnectState)ar.AsyncState;
			var client = state.Client;
			try
			{
				// Errors are swallowed. Failure shows up through Connected instead.
				client.EndConnect(ar);
			}
			catch
			{
				// Dont Care
			}

			if (!client.Connected || !state.Success)
			{
				client.Close();
			}
		}

		public static void Connect(this TcpClient client, string hostName, int port, int timeout, CancellationToken? cancelToken = null)
		{
			// Success starts true, so a callback that finishes before the wait ends does not close
			// a good connection.
			var connectState = new ConnectState { Client = client, Success = true };
			var ar = client.BeginConnect(hostName, port, EndConnect, connectState);
			// A zero or negative timeout waits without limit.
			if (timeout <= 0)
			{
				if (!cancelToken.HasValue)
				{
					connectState.Success = ar.AsyncWaitHandle.WaitOne();
				}
				else
				{
					// Wait for connection.
					// The optional cancel token is given as the second wait handle because
					// it can never return a success status. (If you want to cancel the 
					// connection, that is.)
					connectState.Success = WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle, cancelToken.Value.WaitHandle }) == 0;
				}
			}
			else
			{
				if (!cancelToken.HasValue)
				{
					connectState.Success = ar.AsyncWaitHandle.WaitOne(timeout, false);
				}
				else
				{
					// Wait for connection.
					// The optional cancel token is given as the second wait handle because
					// it can never return a success status. (If you want to cancel the 
					// connection, that is.)
					connectState.Success = WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle, cancelToken.Value.WaitHandle }, timeout, false) == 0;
				}
			}

			// Timeout, cancellation and a refused connection all surface as TimeoutException.
			if (!connectState.Success || !client.Connected)
			{
				throw new System.TimeoutException(string.Format(CultureInfo.InvariantCulture, Resources.UnableToConnectToPort, hostName, port));
			}
		}
	}
}

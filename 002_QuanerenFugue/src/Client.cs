/*
 * Module-side helpers read the values a host put in this AppDomain's data slots and send output
 * back over a named pipe. A missing or empty input reads as null, and SendToHost needs the pipe
 * name slot to be set.
 */
using System;
using System.IO.Pipes;
using System.IO;

namespace Quaneren.Fugue
{
	public static class Client
	{
		public static bool IsHosted
		{
			get
			{
				if (GetInput() == null && (string)AppDomain.CurrentDomain.GetData(Identifiers.HostPipeNameArgumentName) == null)
				{
					return false;
				}
				return true;
			}
		}

		public static string GetInput()
		{
			try
			{
				var input = ((string)AppDomain.CurrentDomain.GetData(Identifiers.InputArgumentName));
				return (input == "" ? null : input);
			}
			catch (InvalidCastException)
			{
				return null;
			}
		}

		public static void SendToHost(string output)
		{
			string pipeName = (string)AppDomain.CurrentDomain.GetData(Identifiers.HostPipeNameArgumentName);
			if (pipeName == null)
			{
				throw new InvalidOperationException("Attempted to send data to host without a callback defined.");
			}
			using (var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
			{
				// Waits at most 250 milliseconds for the host's pipe server; if none accepts in
				// time, Connect throws a TimeoutException.
				pipeClient.Connect(250);
				using (var sw = new StreamWriter(pipeClient))
				{
					sw.AutoFlush = true;
					sw.WriteLine(output);
				}
			}
		}
	}
}

/*
 * Reports a failed library import for the pipe client named by its client and server information.
 * The exception is optional and stays null when none is given.
 */
using System;
using Quaneren.Core.IO;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class LibraryImportFailedEventArgs : EventArgs
	{
		#region Public Constructors

		public LibraryImportFailedEventArgs(NamedPipeClientServerInformation clientServerInformation, Exception exception = null)
		{
			ClientServerInformation = clientServerInformation;
			Exception = exception;
		}

		#endregion

		#region Public Properties

		public NamedPipeClientServerInformation ClientServerInformation { get; }

		public Exception Exception { get; }

		#endregion
	}
}

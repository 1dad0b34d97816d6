/*
 * Describes how a library backup ended: either with an exception, which must not be null, or with
 * a file name. The constructor used decides which of the two is set, and the other stays null.
 * Both flags default to false.
 */
using System;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class LibraryBackedUpEventArgs : EventArgs
	{
		#region Public Constructors

		public LibraryBackedUpEventArgs(Exception exception, bool isLocked = false, bool isTerminatingHostProcess = false)
		{
			Exception = exception ?? throw new ArgumentNullException(nameof(exception));
			IsLocked = isLocked;
			IsTerminatingHostProcess = isTerminatingHostProcess;
		}

		public LibraryBackedUpEventArgs(string fileName, bool isLocked = false, bool isTerminatingHostProcess = false)
		{
			FileName = fileName;
			IsLocked = isLocked;
			IsTerminatingHostProcess = isTerminatingHostProcess;
		}

		#endregion

		#region Public Properties

		public Exception Exception { get; }

		public string FileName { get; }

		public bool IsLocked { get; }

		public bool IsTerminatingHostProcess { get; }

		#endregion
	}
}

/*
 * Reports a restore from backup either as a success with a file name or as a failure with an
 * exception. Only the exception constructor rejects null.
 */
using System;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class LibraryRestoredFromBackupEventArgs : EventArgs
	{
		#region Public Constructors

		public LibraryRestoredFromBackupEventArgs(string fileName)
		{
			FileName = fileName;
		}

		public LibraryRestoredFromBackupEventArgs(Exception exception)
		{
			Exception = exception ?? throw new ArgumentNullException(nameof(exception));
		}

		#endregion

		#region Public Properties

		public string FileName { get; }

		public Exception Exception { get; }

		#endregion
	}
}

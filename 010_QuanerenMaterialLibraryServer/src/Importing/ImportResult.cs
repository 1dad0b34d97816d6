/*
 * Carries an import's outcome: a change count that callers increment as they go, and an exception
 * set only by the failure constructor.
 */
using System;

namespace Quaneren.MaterialLibrary.Server.Importing
{
	public class ImportResult
	{
		#region Public Constructors

		public ImportResult() { }

		public ImportResult(Exception exception)
		{
			Exception = exception;
		}

		#endregion

		#region Public Properties

		public Exception Exception { get; }

		public int ChangeCount { get; set; }

		#endregion
	}
}

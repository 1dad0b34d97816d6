/*
 * Wraps an integrity optimization report as event data; the report is stored as given, without a
 * null check.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class IntegrityOptimizationReportEventArgs : EventArgs
	{
		#region Public Constructors

		public IntegrityOptimizationReportEventArgs(MaterialLibraryIntegrityOptimizationReport report)
		{
			Report = report;
		}

		#endregion

		#region Public Properties

		public MaterialLibraryIntegrityOptimizationReport Report { get; }

		#endregion
	}
}

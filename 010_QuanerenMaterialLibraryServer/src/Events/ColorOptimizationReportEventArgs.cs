/*
 * Wraps a color optimization report as event data; the report is stored as given, with no null
 * check.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class ColorOptimizationReportEventArgs : EventArgs
	{
		#region Public Constructors

		public ColorOptimizationReportEventArgs(MaterialLibraryColorOptimizationReport report)
		{
			Report = report;
		}

		#endregion

		#region Public Properties

		public MaterialLibraryColorOptimizationReport Report { get; }

		#endregion
	}
}

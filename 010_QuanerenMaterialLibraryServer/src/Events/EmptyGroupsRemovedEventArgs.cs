/*
 * Wraps a group optimization report for an event raised once empty groups are removed; a null
 * report throws ArgumentNullException.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class EmptyGroupsRemovedEventArgs : EventArgs
	{
		#region Public Constructors

		public EmptyGroupsRemovedEventArgs(MaterialLibraryGroupOptimizationReport report)
		{
			Report = report ?? throw new ArgumentNullException(nameof(report));
		}

		#endregion

		#region Public Properties

		public MaterialLibraryGroupOptimizationReport Report { get; }

		#endregion
	}
}

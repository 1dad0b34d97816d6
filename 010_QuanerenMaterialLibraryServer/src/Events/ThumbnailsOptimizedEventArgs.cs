/*
 * Wraps a thumbnail optimization report for the event raised after thumbnails are optimized; a
 * null report throws ArgumentNullException.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class ThumbnailsOptimizedEventArgs : EventArgs
	{
		#region Public Constructors

		public ThumbnailsOptimizedEventArgs(MaterialLibraryThumbnailOptimizationReport report)
		{
			Report = report ?? throw new ArgumentNullException(nameof(report));
		}

		#endregion

		#region Public Properties

		public MaterialLibraryThumbnailOptimizationReport Report { get; }

		#endregion
	}
}

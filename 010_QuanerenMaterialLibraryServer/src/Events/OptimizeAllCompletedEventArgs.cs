/*
 * Collects the outcome of running every optimization: a cancel flag plus four reports (integrity,
 * group, thumbnail and color). The public constructor requires all four reports and throws
 * ArgumentNullException for any null one. The protected constructor sets only IsCanceled to true
 * and leaves every report null.
 */
using System;
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Events
{
	public class OptimizeAllCompletedEventArgs : EventArgs
	{
		#region Protected Constructors

		protected OptimizeAllCompletedEventArgs()
		{
			IsCanceled = true;
		}

		#endregion

		#region Public Constructors

		public OptimizeAllCompletedEventArgs(bool isCanceled, MaterialLibraryIntegrityOptimizationReport integrityReport, MaterialLibraryGroupOptimizationReport groupReport, MaterialLibraryThumbnailOptimizationReport thumbnailReport, MaterialLibraryColorOptimizationReport colorReport)
		{
			IsCanceled = isCanceled;
			IntegrityReport = integrityReport ?? throw new ArgumentNullException(nameof(integrityReport));
			GroupReport = groupReport ?? throw new ArgumentNullException(nameof(groupReport));
			ThumbnailReport = thumbnailReport ?? throw new ArgumentNullException(nameof(thumbnailReport));
			ColorReport = colorReport ?? throw new ArgumentNullException(nameof(colorReport));
		}

		#endregion

		#region Public Properties

		public bool IsCanceled { get; }

		public MaterialLibraryIntegrityOptimizationReport IntegrityReport { get; }

		public MaterialLibraryGroupOptimizationReport GroupReport { get; }

		public MaterialLibraryThumbnailOptimizationReport ThumbnailReport { get; }

		public MaterialLibraryColorOptimizationReport ColorReport { get; }

		#endregion

		#region Public Static Properties

		/// <summary>
		/// Each read builds a new instance through the protected constructor. So Empty always means
		/// canceled with null reports, and two reads never return the same object.
		/// </summary>
		public static OptimizeAllCompletedEventArgs Empty => new OptimizeAllCompletedEventArgs();
	
		#endregion
	}
}

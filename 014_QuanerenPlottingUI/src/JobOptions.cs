/*
 * Job settings handed to the plotting layer: origin forcing, overlap and bounds checks, the copy
 * query, the copies themselves, an acceleration cap given as a percentage and an optional
 * automation manager.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Plotting.UI
{
	public class JobOptions : IJobOptions
	{
		private readonly double _maxPlotterAccelerationPercent;

		public JobOptions(bool forceAbsoluteCoords, bool checkOverlapsAndOutOfBoundsIssues, bool queryForCopies, double maxPlotterAccelerationPercent, ReadOnlyCollection<Copy> copies = null, JobAutomationManager jobAutomationManager = null)
		{
			this.Copies = copies;
			this.ForceJobStartAtOrigin = forceAbsoluteCoords;
			this.CheckOverlapsAndOutOfBoundsIssues = checkOverlapsAndOutOfBoundsIssues;
			this.QueryForNestedCopies = queryForCopies;
			this._maxPlotterAccelerationPercent = maxPlotterAccelerationPercent;
			this.JobAutomationManager = jobAutomationManager;
		}

		public ReadOnlyCollection<Copy> Copies { get; }
		public bool ForceJobStartAtOrigin { get; }
		public bool CheckOverlapsAndOutOfBoundsIssues { get; }
		public bool QueryForNestedCopies { get; }
		public JobAutomationManager JobAutomationManager { get; }

		public double GetMaximumPlotterAcceleration(double plotterAcceleration)
		{
			// Example: 80 percent with a plotter acceleration of 2000 gives 0.8 * 2000 = 1600.
			// There is no clamping, so a percentage above 100 allows more than the plotter's own
			// acceleration.
			return _maxPlotterAccelerationPercent / 100.0 * plotterAcceleration;
		}

		public IReadOnlyList<KeyValuePair<string, string>> CustomData { get; set; }

		public JobOptions With(ReadOnlyCollection<Copy> copies = null)
		{
			// Passing null keeps the current copies, so With cannot be used to clear Copies.
			return new JobOptions(this.ForceJobStartAtOrigin, this.CheckOverlapsAndOutOfBoundsIssues, this.QueryForNestedCopies, _maxPlotterAccelerationPercent, copies ?? this.Copies);
		}
	}
}

/*
 * Packages a merge request: the original entities and paths from a ContinuousEntityPathsResult,
 * the tool host, a tolerance, a merge distance and a smoothing switch.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class MergeSource
	{
		public MergeSource(ContinuousEntityPathsResult pathResult, IToolHost host, double tolerance, double mergeDistance, bool smoothingOn)
		{
			Originals = new EntityCollection(pathResult.Originals);
			Host = host;
			// Builds a new List from the result's enumeration, so the list can be changed without
			// touching the result; the path objects themselves are shared.
			Paths = new List<ContinuousEntityPath>(pathResult);
			Tolerance = tolerance;
			MergeDistance = mergeDistance;
			SmoothingOn = smoothingOn;
		}

		public EntityCollection Originals { get; private set; }
		public IToolHost Host { get; private set; }
		public List<ContinuousEntityPath> Paths { get; private set; }
		public double Tolerance{ get; private set; }
		public double MergeDistance { get; private set; }
		public bool SmoothingOn { get; private set; }
	}
}

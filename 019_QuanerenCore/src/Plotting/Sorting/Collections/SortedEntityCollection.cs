/*
 * Wraps entities together with their plot pattern info in a PatternElements container; the
 * constructor passes both straight to the base and adds nothing.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Plotting.Sorting.Collections
{
	/// <summary>
	/// Container holding entities ordered for plotting.
	/// </summary>
	public class SortedEntityCollection : PatternElements<Entity>
	{
		public SortedEntityCollection(PlotPatternInfo patternInfo, IEnumerable<Entity> entities)
			: base(patternInfo, entities)
		{
		}
	}
}

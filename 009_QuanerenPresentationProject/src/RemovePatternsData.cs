/*
 * Holds the container whose patterns are being removed and a map between nests, which starts empty
 * and is filled by callers.
 */
using Quaneren.Core.Nesting;
using System.Collections.Generic;

namespace Quaneren.Presentation.Project
{
	internal class RemovePatternsData
	{
		public RemovePatternsData(PatternContainer container)
		{
			Container = container;

			Nests = new Dictionary<Nest, Nest>();
		}

		public PatternContainer Container { get; }

		public Dictionary<Nest, Nest> Nests { get; }
	}
}

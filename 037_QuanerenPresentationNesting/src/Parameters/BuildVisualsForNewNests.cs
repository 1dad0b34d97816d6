/*
 * Holds the nests whose visuals are to be built, copied once into a read-only list, and passes the
 * shared dependencies to the base parameter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Quaneren.Core.Nesting;

namespace Quaneren.Presentation.Nesting.Parameters
{
	public class BuildVisualsForNewNests : Parameter
	{
		public BuildVisualsForNewNests(VisualBuildingDependencies visualBuildingDependencies, IEnumerable<Nest> nests) : base(visualBuildingDependencies)
		{
			Nests = nests.ToList().AsReadOnly();
		}

		public ReadOnlyCollection<Nest> Nests { get; }
	}
}

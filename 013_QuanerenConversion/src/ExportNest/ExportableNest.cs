/*
 * Wraps a nest for the export list. Export defaults to true, and the name of the current nest gets
 * the localized Current label in parentheses.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.ExportNest
{
	public class ExportableNest
	{
		public bool Export { get; set; } = true;

		public ExportableNest(Nest nest, bool isCurrent)
		{
			Nest = nest;
			Name = isCurrent ? nest.Name + " (" + Properties.Resources.Current + ")" : nest.Name;
		}

		internal Nest Nest { get; }
		public string Name { get; }
	}
}

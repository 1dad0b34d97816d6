/*
 * Carries a list of distances together with a notch preset for a visual.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class NotchDistanceSource : VisualSource
	{
		public NotchDistanceSource(EntityVisual visual, IEnumerable<double> distances, Notch notchPreset)
			: base(visual)
		{
			// Distances are copied into a read-only list at construction; the preset parameter is
			// exposed under the name Notch.
			Distances = distances.ToList().AsReadOnly();
			Notch = notchPreset;
		}

		public ReadOnlyCollection<double> Distances { get; private set; }
		public Notch Notch { get; private set; }
	}
}

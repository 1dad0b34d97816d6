/*
 * Collects the inputs for a tool acting on many notches: the notches, a value of type T, the
 * selected tool, the tool collection and the tool map, plus the visual and host from HostSource.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class NotchCollectionSource<T> : HostSource
	{
		public NotchCollectionSource(EntityVisual visual, IToolHost host, IEnumerable<Notch> notches, T value, Tool selectedTool, ToolCollection toolCollection, ToolMap toolMap)
			: base(visual, host)
		{
			// The notch sequence is enumerated once into a read-only list, so later changes to the
			// source sequence are not seen.
			Notches = notches.ToList().AsReadOnly();
			Value = value;
			SelectedTool = selectedTool;
			ToolCollection = toolCollection;
			ToolMap = toolMap;
		}
		
		public ReadOnlyCollection<Notch> Notches { get; private set; }
		public T Value { get; private set; }
		public Tool SelectedTool { get; private set; }
		public ToolCollection ToolCollection { get; private set; }
		public ToolMap ToolMap { get; private set; }
	}
}

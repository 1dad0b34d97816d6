/*
 * A dictionary of plotting visuals keyed by copy that owns its values: Dispose disposes every
 * visual and then empties the map. Building it from a sequence throws on a repeated copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Plotting
{
	public class PlottingVisualDictionary : Dictionary<Quaneren.Core.Nesting.Pattern.Copy, PlottingVisual>, IDisposable
	{
		public PlottingVisualDictionary()
		{
		}

		public PlottingVisualDictionary(IEnumerable<PlottingVisual> visuals)
		{
			foreach (var v in visuals)
				Add(v.Copy, v);
		}

		public void Dispose()
		{
			this.ForEach(i => i.Value.Dispose());
			Clear();
		}

		/// <summary>
		/// Evaluated lazily, so each enumeration walks the visuals as they are at that moment.
		/// </summary>
		public IEnumerable<RenderDescription> AllRenderDescriptions => Values.SelectMany(v => v.RenderDescriptions);
	}
}

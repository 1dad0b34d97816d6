/*
 * Bundles patterns with solid and striped HSL brush maps as a parameter object, and throws
 * ArgumentNullException for any null argument.
 */
using System;
using System.Collections.ObjectModel;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Editors.Parameters
{
	public class AddCustomBrushesParameter
	{
		public AddCustomBrushesParameter(ReadOnlyCollection<Pattern> patterns, BrushMap<HSLColor> solidMap, BrushMap<HSLColor> stripedMap)
		{
			if (solidMap == null)
			{
				throw new ArgumentNullException(nameof(solidMap));
			}

			if (stripedMap == null)
			{
				throw new ArgumentNullException(nameof(stripedMap));
			}

			Patterns = patterns ?? throw new ArgumentNullException(nameof(patterns));
			// A new BrushMap is built from each given map, so these properties never refer to the
			// caller's map instances.
			SolidMap = new BrushMap<HSLColor>(solidMap);
			StripedMap = new BrushMap<HSLColor>(stripedMap);
		}

		public ReadOnlyCollection<Pattern> Patterns { get; }

		public BrushMap<HSLColor> SolidMap { get; }

		public BrushMap<HSLColor> StripedMap { get; }
	}
}

/*
 * Carries everything a notch preview rebuild reads: DPI scale provider, brushes, notch bundles,
 * tool map, unit settings, font settings and two display flags. The parameterless constructor
 * yields an empty bundle list with every other property at its default. The full constructor lists
 * the bundles and null-checks nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Pattern.Parameters
{
	/// <summary>
	/// Used to rebuild the complete presentation of notch item visuals.
	/// </summary>
	public class RebuildNotchPreviewParameter
	{
		public RebuildNotchPreviewParameter()
		{
			// Bundles is an empty list here, never null.
			Bundles = new List<NotchBundle>().AsReadOnly();
		}

		public RebuildNotchPreviewParameter(IDpiScaleProvider dpiScaleProvider, PatternBrushes brushes, IEnumerable<NotchBundle> bundles, ToolMap toolMap, IPresentationUnitSettings unitSettings,
			string fontFamily, float fontSize, float fontPadding, bool showLabel = true, bool showPlacementLetter = true)
		{
			DpiScaleProvider = dpiScaleProvider;
			Brushes = brushes;
			// A null bundles sequence makes ToList throw ArgumentNullException; every other
			// argument is stored as given, null included.
			Bundles = bundles.ToList().AsReadOnly();
			ToolMap = toolMap;
			UnitSettings = unitSettings;
			FontFamily = fontFamily;
			FontSize = fontSize;
			FontPadding = fontPadding;
			// Both flags default to true when the caller omits them.
			ShowLabel = showLabel;
			ShowPlacementLetter = showPlacementLetter;
		}

		public IDpiScaleProvider DpiScaleProvider { get; }

		public PatternBrushes Brushes { get; }

		public ReadOnlyCollection<NotchBundle> Bundles { get; }


		public ToolMap ToolMap { get; }

		public IPresentationUnitSettings UnitSettings { get; }

		public string FontFamily { get; }

		public float FontSize { get; }

		public float FontPadding { get; }

		public bool ShowLabel { get; }

		public bool ShowPlacementLetter { get; }
	}
}

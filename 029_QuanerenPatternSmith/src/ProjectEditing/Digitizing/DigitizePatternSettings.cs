/*
 * Holds the options used when digitizing a pattern: a name, a tool, an optional seam with width
 * and tool, and two polyline flags. Each persisted field is paired with a static default and an
 * AtomicElement that ties the field name to its version-1 XML key and its read and build
 * functions. Tools come from the settings source's tool collection. Choosing a Tool object stores
 * its ToolReference, and assigning a settings source maps the stored references back to Tool
 * objects.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;


namespace Quaneren.PatternSmith.ProjectEditing.Digitizing
{
	public class DigitizePatternSettings : SettingsBase
	{
		#region Static

		public static readonly string PatternNameDefault = "";
		/// <summary>
		/// The first argument is nameof the backing field, so it follows field renames at compile
		/// time.
		/// </summary>
		public static readonly AtomicElement<string> PatternNameElement = new AtomicElement<string>(nameof(_patternName), PatternNameDefault, new AtomicVersion<string>(1, DigitizePatternSettingsXml.Constants.V0001.PatternName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// A property, so each read creates a new Cut reference, whereas SeamToolDefault is created
		/// once at type initialization and shared by every instance.
		/// </summary>
		public static ToolReference PatternToolDefault => new ToolReference(ProcessType.Cut);
		public static readonly AtomicElement<ToolReference> PatternToolElement = new AtomicElement<ToolReference>(nameof(_patternTool), PatternToolDefault, new AtomicVersion<ToolReference>(1, DigitizePatternSettingsXml.Constants.V0001.PatternTool, ToolReferenceXml.ObjectBuilder.BuildObject, ToolReferenceXml.ElementBuilder.BuildElement));

		public static readonly bool AddSeamDefault = false;
		public static readonly AtomicElement<bool> AddSeamElement = new AtomicElement<bool>(nameof(_addSeam), AddSeamDefault, new AtomicVersion<bool>(1, DigitizePatternSettingsXml.Constants.V0001.AddSeam, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		public static readonly double SeamWidthDefault = 0;
		public static readonly AtomicElement<double> SeamWidthElement = new AtomicElement<double>(nameof(_seamWidth), SeamWidthDefault, new AtomicVersion<double>(1, DigitizePatternSettingsXml.Constants.V0001.SeamWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

		public static readonly ToolReference SeamToolDefault = new ToolReference(ProcessType.Cut);
		public static readonly AtomicElement<ToolReference> SeamToolElement = new AtomicElement<ToolReference>(nameof(_seamTool), SeamToolDefault, new AtomicVersion<ToolReference>(1, DigitizePatternSettingsXml.Constants.V0001.SeamTool, ToolReferenceXml.ObjectBuilder.BuildObject, ToolReferenceXml.ElementBuilder.BuildElement));

		/// <summary>
		/// Both default to true; the ClosePolylines setter only clears KeepElementsConnected when
		/// ClosePolylines changes to true, so the defaults can coexist.
		/// </summary>
		public static readonly bool ClosePolylinesDefault = true;
		public static readonly AtomicElement<bool> ClosePolylinesElement = new AtomicElement<bool>(nameof(_closePolylines), ClosePolylinesDefault, new AtomicVersion<bool>(1, DigitizePatternSettingsXml.Constants.V0001.ClosePolylines, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		public static readonly bool KeepElementsConnectedDefault = true;
		public static readonly AtomicElement<bool> KeepElementsConnectedElement = new AtomicElement<bool>(nameof(_keepElementsConnected), KeepElementsConnectedDefault, new AtomicVersion<bool>(1, DigitizePatternSettingsXml.Constants.V0001.KeepElementsConnected, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		#endregion

		#region Fields

		string _patternName = PatternNameDefault;
		ToolReference _patternTool = PatternToolDefault;
		bool _addSeam = AddSeamDefault;
		double _seamWidth = SeamWidthDefault;
		ToolReference _seamTool = SeamToolDefault;
		bool _closePolylines = ClosePolylinesDefault;
		bool _keepElementsConnected = KeepElementsConnectedDefault;

		/// <summary>
		/// _tools is cached after its first read; the two selected Tool fields mirror PatternTool
		/// and SeamTool.
		/// </summary>
		List<Tool> _tools;
		Tool _selectedPatternTool;
		Tool _selectedSeamTool;

		#endregion


		#region Tools

		/// <summary>
		/// Limited to tools valid for line entities and built from the settings source on first
		/// read; RefreshTools raises the change notification but keeps this cache.
		/// </summary>
		public IReadOnlyCollection<Tool> Tools =>
			_tools ?? (_tools = ProcessTypeUtilities.GetToolsByEntityType(typeof(LineEntity), SettingsSource.ToolCollection).ToList());

		public Tool SelectedPatternTool
		{
			get => _selectedPatternTool;
			set
			{
				// Only a real change to a non-null tool writes PatternTool; clearing the selection
				// to null leaves the stored reference as it was.
				if (Set(() => SelectedPatternTool, ref _selectedPatternTool, value))
				{
					if (value != null)
					{
						PatternTool = SettingsSource.ToolCollection.GetToolReference(value);
					}
				}
			}
		}

		public Tool SelectedSeamTool
		{
			get => _selectedSeamTool;
			set
			{
				// Same rule as the pattern tool: null leaves SeamTool unchanged.
				if (Set(() => SelectedSeamTool, ref _selectedSeamTool, value))
				{
					if (value != null)
					{
						SeamTool = SettingsSource.ToolCollection.GetToolReference(value);
					}
				}
			}
		}

		public override IPresentationSettingsSource SettingsSource
		{
			get => base.SettingsSource;
			set
			{
				// The base setter runs first so RefreshTools sees the new source.
				base.SettingsSource = value;
				RefreshTools();
			}
		}

		private void RefreshTools()
		{
			if (SettingsSource == null) return; // Avoids null reference error when application startup

			RaisePropertyChanged(() => Tools);

			// Backing fields are written directly, so no change notification fires for the
			// selected tools and their setters do not write the references back.
			if (_patternTool != null)
			{
				_selectedPatternTool = SettingsSource.ToolCollection.GetTool(_patternTool);
			}

			if (_seamTool != null)
			{
				_selectedSeamTool = SettingsSource.ToolCollection.GetTool(_seamTool);
			}
		}

		#endregion

		public string PatternName
		{
			get => _patternName;
			set => Set(() => PatternName, ref _patternName, value);
		}

		public ToolReference PatternTool
		{
			get => _patternTool;
			set => Set(() => PatternTool, ref _patternTool, value);
		}

		public bool AddSeam
		{
			get => _addSeam;
			set => Set(() => AddSeam, ref _addSeam, value);
		}

		/// <summary>
		/// No range check: any double, including a negative one, is stored.
		/// </summary>
		public double SeamWidth
		{
			get => _seamWidth;
			set => Set(() => SeamWidth, ref _seamWidth, value);
		}

		public ToolReference SeamTool
		{
			get => _seamTool;
			set => Set(() => SeamTool, ref _seamTool, value);
		}

		public bool ClosePolylines
		{
			get => _closePolylines;
			set
			{
				// For example, with both flags at their true defaults, setting ClosePolylines to
				// false and then back to true leaves KeepElementsConnected false; turning
				// ClosePolylines off never restores it.
				if (Set(() => ClosePolylines, ref _closePolylines, value))
				{
					if (_closePolylines)
					{
						KeepElementsConnected = false;
					}
				}
			}
		}

		public bool KeepElementsConnected
		{
			get => _keepElementsConnected;
			// Nothing here checks ClosePolylines, so KeepElementsConnected can be set back to true
			// while polylines stay closed.
			set => Set(() => KeepElementsConnected, ref _keepElementsConnected, value);
		}
	}
}

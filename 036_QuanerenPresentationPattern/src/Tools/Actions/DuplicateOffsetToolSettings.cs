/*
 * Persisted settings for the duplicate-by-offset tool: a list of named offset presets, the current
 * offset value and an extend/trim flag. Each property writes through the base Set. Each also has a
 * static AtomicElement that pairs the backing field's name and a default with a version-1 XML
 * element and its reader and builder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
	[Obfuscation(Exclude = true)]
	public class DuplicateOffsetToolSettings : EditingToolSettings
	{
		#region Construction and Destruction

		static DuplicateOffsetToolSettings()
		{
		}

		#endregion

		#region Overriden Methods

		public override Type ToolType => typeof(DuplicateOffsetTool);

		#endregion

		#region Properties

		public List<DuplicateOffsetPreset> Offsets
		{
			get => _offsets;
			// Only assigning a new list goes through Set; adding to or editing the existing list
			// does not.
			set => Set(() => Offsets, ref _offsets, value);
		}
		/// <summary>
		/// Yields five new presets, each named with the localized Offset string plus a number.
		/// Their values are 0.25 (from OffsetValueDefault), 0.5, 0.75, 1.0 and 1.25, and every
		/// enumeration creates fresh objects.
		/// </summary>
		static public IEnumerable<DuplicateOffsetPreset> OffsetPresetsDefault
		{
			get
			{
				yield return new DuplicateOffsetPreset(Resources.Offset + " 1", OffsetValueDefault);
				yield return new DuplicateOffsetPreset(Resources.Offset + " 2", 0.5);
				yield return new DuplicateOffsetPreset(Resources.Offset + " 3", 0.75);
				yield return new DuplicateOffsetPreset(Resources.Offset + " 4", 1.0);
				yield return new DuplicateOffsetPreset(Resources.Offset + " 5", 1.25);
			}
		}
		/// <summary>
		/// The default is a factory lambda, so each use gets a new list. Because the lambda runs
		/// later, OffsetValueDefault, which is declared further down, is already set; an eager
		/// ToList here would read it as 0.0, because static fields initialize in textual order.
		/// Presets are read and written with the DuplicateOffsetPresetXml builders.
		/// </summary>
		static public readonly AtomicElement<List<DuplicateOffsetPreset>> OffsetsElement = new AtomicElement<List<DuplicateOffsetPreset>>(nameof(_offsets), () => OffsetPresetsDefault.ToList(), new AtomicVersion<List<DuplicateOffsetPreset>>(1, DuplicateOffsetToolSettingsXml.Constants.V0001.Offsets, DuplicateOffsetPresetXml.ObjectBuilder.BuildList, DuplicateOffsetPresetXml.ElementBuilder.BuildFromList));

		public double OffsetValue
		{
			get => _offsetValue;
			set => Set(() => OffsetValue, ref _offsetValue, value);
		}
		static public readonly double OffsetValueDefault = 0.25;
		static public readonly AtomicElement<double> OffsetValueElement = new AtomicElement<double>(nameof(_offsetValue), OffsetValueDefault, new AtomicVersion<double>(1, DuplicateOffsetToolSettingsXml.Constants.V0001.OffsetValue, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

		public bool ExtendTrim
		{
			get => _extendTrim;
			set => Set(() => ExtendTrim, ref _extendTrim, value);
		}
		static public readonly bool ExtendTrimDefault = false;
		/// <summary>
		/// Extend/trim is off by default.
		/// </summary>
		static public readonly AtomicElement<bool> ExtendTrimElement = new AtomicElement<bool>(nameof(_extendTrim), ExtendTrimDefault, new AtomicVersion<bool>(1, DuplicateOffsetToolSettingsXml.Constants.V0001.ExtendTrim, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
		#endregion

		#region Fields

		/// <summary>
		/// Each instance builds its own preset list, so editing one settings object's Offsets does
		/// not affect another's.
		/// </summary>
		private List<DuplicateOffsetPreset> _offsets = OffsetPresetsDefault.ToList();

		private double _offsetValue = OffsetValueDefault;

		private bool _extendTrim = ExtendTrimDefault;

		#endregion
	}
}

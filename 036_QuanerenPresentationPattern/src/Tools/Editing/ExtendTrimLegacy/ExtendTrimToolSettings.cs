/*
 * Stores two on/off options for ExtendTrimTool and describes how each is read from and written to
 * XML. Each option has a default and an AtomicElement that names its backing field. The element
 * also holds a version-1 entry that reads the value as a boolean and writes it unchanged. The
 * properties pass new values through the base Set helper.
 */
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimLegacy
{
	[Obfuscation(Exclude = true)]
	public class ExtendTrimToolSettings : EditingToolSettings
	{
		public override System.Type ToolType => typeof(ExtendTrimTool);

		public static readonly bool IsJunctionsEnabledDefault = true;
		/// <summary>
		/// nameof supplies the private field's name as the element key, so renaming
		/// _isJunctionsEnabled also changes that key.
		/// </summary>
		public static readonly AtomicElement<bool> IsJunctionsEnabledElement = new AtomicElement<bool>
		(
			nameof(_isJunctionsEnabled),
			IsJunctionsEnabledDefault,
			new AtomicVersion<bool>
			(
				1,
				ExtendTrimToolSettingsXml.Constants.V0001.IsJunctionsEnabled,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		public static readonly bool IsCornerModeEnabledDefault = true;
		public static readonly AtomicElement<bool> IsCornerModeEnabledElement = new AtomicElement<bool>
		(
			nameof(_isCornerModeEnabled),
			IsCornerModeEnabledDefault,
			new AtomicVersion<bool>
			(
				1,
				ExtendTrimToolSettingsXml.Constants.V0001.IsCornerModeEnabled,
				AtomicReader.ReadAsBoolean,
				AtomicBuilder.BuildAsIs
			)
		);

		/// <summary>
		/// Starts from the same default the element declares, so a new instance matches it before
		/// any value is assigned.
		/// </summary>
		private bool _isJunctionsEnabled = IsJunctionsEnabledDefault;
		public bool IsJunctionsEnabled
		{
			get
			{
				return _isJunctionsEnabled;
			}
			set
			{
				Set(() => IsJunctionsEnabled, ref _isJunctionsEnabled, value);
			}
		}

		private bool _isCornerModeEnabled = IsCornerModeEnabledDefault;
		public bool IsCornerModeEnabled
		{
			get
			{
				return _isCornerModeEnabled;
			}
			set
			{
				Set(() => IsCornerModeEnabled, ref _isCornerModeEnabled, value);
			}
		}
	}
}

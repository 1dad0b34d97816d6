/*
 * Persisted settings for the duplicate-by-delta tool: an X offset, a Y offset and a copy count,
 * each defaulting to 1. Each property writes through the base Set. Each also has a static
 * AtomicElement that pairs the backing field's name and its default with a version-1 XML element
 * and a reader and builder, which is how the value is serialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
	[Obfuscation(Exclude = true)]
	public class DuplicateDeltaToolSettings : EditingToolSettings
	{
		#region Construction and Destruction

		static DuplicateDeltaToolSettings()
		{
		}

		#endregion

		#region Overriden Methods

		/// <summary>
		/// Ties these settings to the tool type they configure.
		/// </summary>
		public override Type ToolType => typeof(DuplicateDeltaTool);

		#endregion

		#region Properties

		public double DeltaX
		{
			get => _deltaX;
			set => Set(() => DeltaX, ref _deltaX, value);
		}
		public static readonly double DeltaXDefault = 1.0;
		/// <summary>
		/// The key is the backing field's name, "_deltaX", not the property name, so renaming the
		/// field changes the persisted key.
		/// </summary>
		public static readonly AtomicElement<double> DeltaXElement = new AtomicElement<double>(nameof(_deltaX), DeltaXDefault, new AtomicVersion<double>(1, DuplicateDeltaToolSettingsXml.Constants.V0001.DeltaX, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

		public double DeltaY
		{
			get => _deltaY;
			set => Set(() => DeltaY, ref _deltaY, value);
		}
		public static readonly double DeltaYDefault = 1.0;
		public static readonly AtomicElement<double> DeltaYElement = new AtomicElement<double>(nameof(_deltaY), DeltaYDefault, new AtomicVersion<double>(1, DuplicateDeltaToolSettingsXml.Constants.V0001.DeltaY, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs));

		public int CopyCount
		{
			get => _copyCount;
			// There is no range check, so zero or negative counts are stored as given, unlike the
			// clamped count in the polar-array settings.
			set => Set(() => CopyCount, ref _copyCount, value);
		}
		public static readonly int CopyCountDefault = 1;
		public static readonly AtomicElement<int> CopyCountElement = new AtomicElement<int>(nameof(_copyCount), CopyCountDefault, new AtomicVersion<int>(1, DuplicateDeltaToolSettingsXml.Constants.V0001.CopyCount, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

		#endregion

		#region Fields

		/// <summary>
		/// Starts at the default without going through Set.
		/// </summary>
		private double _deltaX = DeltaXDefault;

		private double _deltaY = DeltaYDefault;

		private int _copyCount = CopyCountDefault;

		#endregion
	}
}

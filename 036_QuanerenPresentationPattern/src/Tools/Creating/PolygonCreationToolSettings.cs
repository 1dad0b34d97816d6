/*
 * Holds the options of the polygon creation tool: side count, length, how that length is measured,
 * and whether line elements are created. Each property reads a private field and writes through
 * the inherited Set call, and each field starts from a static default. The static constructor
 * fills those defaults and builds one serialization element per field, which pairs the field's
 * default with a version-1 XML name, a reader and a builder.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating {
	using Core;
	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	[Obfuscation( Exclude = true )]
	public class PolygonCreationToolSettings : EditingToolSettings {
		public override Type ToolType { get { return typeof( PolygonCreationTool ); } }
		public int Sides {
			get { return _sides; }
			// Set is given the property as an expression and the field by reference, so the
			// inherited code performs the assignment.
			set { Set( () => Sides, ref _sides, value ); }
		}
		public double Length {
			get { return _length; }
			set { Set( () => Length, ref _length, value ); }
		}
		public PolygonCreationToolLengthMode LengthMode {
			get { return _lengthMode; }
			set { Set( () => LengthMode, ref _lengthMode, value ); }
		}
		public bool IsCreatingLineElements {
			get { return _isCreatingLineElements; }
			set { Set( () => IsCreatingLineElements, ref _isCreatingLineElements, value ); }
		}

		/// <summary>
		/// These defaults have no initializers; the static constructor assigns them before any
		/// instance exists, so a new object starts with _sides at 8.
		/// </summary>
		public static readonly int SidesDefault;
		public static readonly Quaneren.Core.Serialization.AtomicElement<int> SidesElement;
		private int _sides = SidesDefault;

		public static readonly double LengthDefault;
		public static readonly Quaneren.Core.Serialization.AtomicElement<double> LengthElement;
		private double _length = LengthDefault;

		public static readonly PolygonCreationToolLengthMode LengthModeDefault;
		public static readonly Quaneren.Core.Serialization.AtomicElement<PolygonCreationToolLengthMode> LengthModeElement;
		private PolygonCreationToolLengthMode _lengthMode = LengthModeDefault;

		public static readonly bool IsCreatingLineElementsDefault;
		public static readonly Quaneren.Core.Serialization.AtomicElement<bool> IsCreatingLineElementsElement;
		private bool _isCreatingLineElements = IsCreatingLineElementsDefault;

		/// <summary>
		/// Each default is assigned before its element is built because the element is handed the
		/// default's current value; swapping the two lines would pass the type's default, such as 0
		/// instead of 8.
		/// </summary>
		static PolygonCreationToolSettings() {
			SidesDefault = 8;
			// nameof yields the string "_sides", so renaming the backing field also changes the
			// name this element is built with.
			SidesElement = new Quaneren.Core.Serialization.AtomicElement<int>(
				nameof( _sides ),
				SidesDefault,

				new Quaneren.Core.Serialization.AtomicVersion<int>(
					1,
					PolygonCreationToolSettingsXml.Constants.V0001.Sides,
					Quaneren.Core.Serialization.AtomicReader.ReadAsInteger,
					Quaneren.Core.Serialization.AtomicBuilder.BuildAsIs
				)
			);
			LengthDefault = 1d;
			LengthElement = new Quaneren.Core.Serialization.AtomicElement<double>(
				nameof( _length ),
				LengthDefault,

				new Quaneren.Core.Serialization.AtomicVersion<double>(
					1,
					PolygonCreationToolSettingsXml.Constants.V0001.Length,
					Quaneren.Core.Serialization.AtomicReader.ReadAsDouble,
					Quaneren.Core.Serialization.AtomicBuilder.BuildAsIs
				)
			);
			LengthModeDefault = PolygonCreationToolLengthMode.CenterToSide;
			// Unlike the other three readers, ReadAsEnum is generic and takes the enum type as its
			// argument.
			LengthModeElement = new Quaneren.Core.Serialization.AtomicElement<PolygonCreationToolLengthMode>(
				nameof( _lengthMode ),
				LengthModeDefault,

				new Quaneren.Core.Serialization.AtomicVersion<PolygonCreationToolLengthMode>(
					1,
					PolygonCreationToolSettingsXml.Constants.V0001.LengthMode,
					Quaneren.Core.Serialization.AtomicReader.ReadAsEnum<PolygonCreationToolLengthMode>,
					Quaneren.Core.Serialization.AtomicBuilder.BuildAsIs
				)
			);
			IsCreatingLineElementsDefault = false;
			IsCreatingLineElementsElement = new Quaneren.Core.Serialization.AtomicElement<bool>(
				nameof( _isCreatingLineElements ),
				IsCreatingLineElementsDefault,

				new Quaneren.Core.Serialization.AtomicVersion<bool>(
					1,
					PolygonCreationToolSettingsXml.Constants.V0001.IsCreatingLineElements,
					Quaneren.Core.Serialization.AtomicReader.ReadAsBoolean,
					Quaneren.Core.Serialization.AtomicBuilder.BuildAsIs
				)
			);
		}
	}
}

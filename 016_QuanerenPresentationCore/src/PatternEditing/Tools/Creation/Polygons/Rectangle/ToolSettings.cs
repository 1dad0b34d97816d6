/*
 * Holds the rectangle tool's remembered width, height and rotation, each with a flag saying
 * whether the tool writes that value back on cleanup. The static constructor sets the defaults
 * (1.0, 1.0 and 0.0, with every flag true). It also builds one AtomicElement per value, linking
 * the private field's name to its version-1 XML name, a reader and a builder. Instance fields
 * start from those defaults, which are already set because C# runs the static constructor before
 * the first instance is created.
 */
using Quaneren.Core.Serialization;
using System;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle
{
	/// <summary>
	/// The settings of the rectangle creation tool.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ToolSettings : ToolSettingsBase
	{
		#region Public Properties

		public override string Title
		{
			get { return Quaneren.Presentation.Core.Properties.Resources.Rectangle; }
		}

		public override Type ToolType
		{
			// Links these settings to the rectangle Tool, whose constructor and Cleanup read and
			// write them.
			get { return typeof(Tool); }
		}

		public override string Category
		{
			get { return Quaneren.Presentation.Core.Properties.Resources.CreateGroupLabel; }
		}

		public double Width
		{
			get { return _width; }
			set
			{
                Set(() => Width, ref _width, value);
			}
		}

		/// <summary>
		/// Read by Tool.Cleanup: when true, the tool's current width replaces the stored width.
		/// </summary>
		public bool WidthUpdate
		{
			get { return _widthUpdate; }
			set
			{
                Set(() => WidthUpdate, ref _widthUpdate, value);
			}
		}

		public double Height
		{
			get { return _height; }
			set
			{
                Set(() => Height, ref _height, value);
			}
		}

		/// <summary>
		/// When true, Tool.Cleanup stores the tool's current height.
		/// </summary>
		public bool HeightUpdate
		{
			get { return _heightUpdate; }
			set
			{
                Set(() => HeightUpdate, ref _heightUpdate, value);
			}
		}

		public double Rotation
		{
			get { return _rotation; }
			set
			{
                Set(() => Rotation, ref _rotation, value);
			}
		}

		/// <summary>
		/// When true, Tool.Cleanup stores the tool's current rotation.
		/// </summary>
		public bool RotationUpdate
		{
			get { return _rotationUpdate; }
			set
			{
                Set(() => RotationUpdate, ref _rotationUpdate, value);
			}
		}

		#endregion Public Properties

		#region Public Static Fields

		/// <summary>
		/// Descriptor for _width, given WidthDefault as its default.
		/// </summary>
		public static readonly AtomicElement<double> WidthElement;

		public static readonly double WidthDefault;

		public static readonly AtomicElement<bool> WidthUpdateElement;

		public static readonly bool WidthUpdateDefault;

		public static readonly AtomicElement<double> HeightElement;

		public static readonly double HeightDefault;

		public static readonly AtomicElement<bool> HeightUpdateElement;

		public static readonly bool HeightUpdateDefault;

		public static readonly AtomicElement<double> RotationElement;

		public static readonly double RotationDefault;

		public static readonly AtomicElement<bool> RotationUpdateElement;

		public static readonly bool RotationUpdateDefault;

		#endregion Public Static Fields

		#region Private Fields

		/// <summary>
		/// Initialized from the static default, so a new instance already holds 1.0 here.
		/// </summary>
		private double _width = ToolSettings.WidthDefault;

		private bool _widthUpdate = ToolSettings.WidthUpdateDefault;

		private double _height = ToolSettings.HeightDefault;

		private bool _heightUpdate = ToolSettings.HeightUpdateDefault;

		private double _rotation = ToolSettings.RotationDefault;

		private bool _rotationUpdate = ToolSettings.RotationUpdateDefault;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolSettings"/> class.
		/// </summary>
		public ToolSettings()
		{
		}

		static ToolSettings()
        {
            // Each default is assigned before the element that receives it, because the element is
            // given the field's value at the moment it is constructed.
            WidthDefault = 1.0;
            // nameof(_width) passes the private field's name, so renaming the field changes that
            // string. Version 1 maps it to the Width XML constant, read as a double and written as
            // is.
            WidthElement = new AtomicElement<double>(nameof(_width), ToolSettings.WidthDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Width, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));
            WidthUpdateDefault = true;
            WidthUpdateElement = new AtomicElement<bool>(nameof(_widthUpdate), ToolSettings.WidthUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.WidthUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));
            HeightDefault = 1.0;
            HeightElement = new AtomicElement<double>(nameof(_height), ToolSettings.HeightDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Height, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));
            HeightUpdateDefault = true;
            HeightUpdateElement = new AtomicElement<bool>(nameof(_heightUpdate), ToolSettings.HeightUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.HeightUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));
            RotationDefault = 0.0;
            RotationElement = new AtomicElement<double>(nameof(_rotation), ToolSettings.RotationDefault, new AtomicVersion<double>(1, ToolSettingsXmlConstants.V0001.Rotation, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs<double>));
            RotationUpdateDefault = true;
            RotationUpdateElement = new AtomicElement<bool>(nameof(_rotationUpdate), ToolSettings.RotationUpdateDefault, new AtomicVersion<bool>(1, ToolSettingsXmlConstants.V0001.RotationUpdate, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));
        }

		#endregion Public Constructors
	}
}

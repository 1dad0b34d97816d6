using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

using Quaneren.Core.Mathematics;
using Quaneren.Core.Properties;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
	/// <summary>
    /// Notching tool
    /// </summary>
    [DataContract(Namespace = PlottingConstants.PlottingNamespace)]
    [AtomicKnownBuilders(typeof(NotchToolXmlReader), typeof(NotchToolXmlBuilder))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class NotchTool : Tool
    {
        /// <summary>
        /// Default notch tool color
        /// </summary>
        public static readonly HSLColor DefaultColor = new HSLColor(0.1, 0.6, 0.5, 1.0);

        /// <summary>
        /// Default notch tool width
        /// </summary>
        public static readonly PositiveDouble DefaultWidth = new PositiveDouble(0.25);

		/// <summary>
		/// Element that represents the serialization logic for the <see cref="NotchTool.Width" /> property.
		/// </summary>
		public static readonly AtomicElement<PositiveDouble> WidthElement = new AtomicElement<PositiveDouble>(
			"_width",
			DefaultWidth,
			new[]
			{
				new AtomicVersion<PositiveDouble>(1, NotchToolXmlConstants.V0001.Width,
					AtomicReader.ReadAsPositiveDouble, AtomicBuilder.BuildAsIs<PositiveDouble>)
			});

        /// <summary>
        /// Serialized property
        /// </summary>
        [DataMember(Name = "Width")]
        private PositiveDouble _width;

        /// <summary>
        /// Construct a new and empty instance
        /// </summary>
        public NotchTool(Guid? id = null)
            : this(String.Empty, DefaultColor, DefaultWidth, null, ToolMountConstraint.Any, false, 0.0, 0.0, id)
        {
        }
        /// <summary>
        /// Construct a new and empty instance
        /// </summary>
        /// <param name="name">Tool name</param>
        public NotchTool(String name)
            : this(name, DefaultColor, DefaultWidth)
        {
        }
        /// <summary>
        /// Construct a new and empty instance
        /// </summary>
        /// <param name="name">Tool name</param>
        /// <param name="color">Tool color</param>
        public NotchTool(String name, HSLColor color)
            : this(name, color, DefaultWidth)
        {
        }
        /// <summary>
        /// Construct a new instance; a null id gives the tool a new one.
        /// </summary>
        public NotchTool(String name, HSLColor color, PositiveDouble width, Tool remap = null,
            ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any, bool mountPointOffsetOverride = false,
            double mountpointOffsetX = 0.0, double mountpointOffsetY = 0.0, Guid? id = null)
            : base(id ?? IdDefault, ProcessType.Notch, name, color, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY)
        {
            _width = width;
        }

		/// <summary>
		/// Specifies a descriptive name for this tool.
		/// </summary>
		public override String Name
	    {
		    get
		    {
			    // An empty or null stored name falls back to the localized default, so a tool
			    // named with String.Empty still displays a name; the stored value stays empty.
			    if (!String.IsNullOrEmpty(base.Name)) return base.Name;
				return Resources.NotchToolDefaultName;
		    }
	    }

        /// <summary>
        /// Notching tool width
        /// </summary>
        [NotNull]
        public PositiveDouble Width => _width;

	    /// <summary>
	    /// Remap is the only member that With cannot change, so this builds the copy directly and
	    /// passes Id so the remapped tool keeps its identity.
	    /// </summary>
	    public override Tool WithRemap(Tool remap)
	    {
		    return new NotchTool(Name, Color, Width, remap, ToolMountConstraint, MountpointOffsetOverride,
			    MountpointOffsetX, MountpointOffsetY, id:Id);
		}

        public NotchTool WithWidth(PositiveDouble width)
        {
            // Every other field is carried over from this instance, including Remap and Id.
            return With(width: width);
        }

		public override Tool WithName(string name)
	    {
		    return With(name: name);
	    }
		public override Tool WithColor(HSLColor color)
	    {
		    return With(color: color);
	    }

		/// <summary>
		/// Each null argument means keep the current value. Name is read through the overriding
		/// getter, so an empty stored name comes back as the default name.
		/// </summary>
		public NotchTool With(string name = null, HSLColor color = null, PositiveDouble? width = null,
            ToolMountConstraint? toolMountConstraint = null, bool? mountPointOverride = null,
            double? mountpointOffsetX = null, double? mountpointOffsetY = null)
        {
            name = name ?? Name;
            color = color ?? Color;
            // Width is non-nullable here because Width never returns null, so width.Value below
            // cannot throw.
            width = width ?? Width;
            ToolMountConstraint mountConstraint = toolMountConstraint ?? ToolMountConstraint;

            bool offsetOverride = mountPointOverride ?? MountpointOffsetOverride;
            double offsetX = mountpointOffsetX ?? MountpointOffsetX;
            double offsetY = mountpointOffsetY ?? MountpointOffsetY;

            // Remap and Id are always taken from this instance; use WithRemap to change the remap.
            return new NotchTool(name, color, width.Value, Remap, mountConstraint,
                offsetOverride, offsetX, offsetY, Id);
        }
    }
}

/*
 * Defines the marking tool, a ContinuousTool whose base is always built with ProcessType.Mark.
 * Every constructor ends in the full one, which hands all settings to the base. A tool is changed
 * only by copying: each With method builds a new MarkingTool with the same Id. GetMaxSpeed caps a
 * material's plot speed at the tool's own default speed. Deserialization resets that default
 * before any stored data arrives.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Properties;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting
{
	/// <summary>
    /// Type of tool used to mark piece parts
    /// </summary>
    [DataContract(Namespace = PlottingConstants.PlottingNamespace)]
    [AtomicKnownBuilders(typeof(MarkingToolXmlReader), typeof(MarkingToolXmlBuilder))]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class MarkingTool : ContinuousTool
    {
		public static readonly HSLColor DefaultColor = new HSLColor(0.3, 0.6, 0.5, 1.0);
		/// <summary>
		/// Used when a tool is built without an explicit speed, and restored during
		/// deserialization.
		/// </summary>
		public static readonly PositiveDouble DefaultDefaultMaximumSpeed = new PositiveDouble(25.0);
		/// <summary>
        /// Creates a new <see cref="MarkingTool"/>.
        /// </summary>
        public MarkingTool(Guid? id = null) :
			this(String.Empty, DefaultColor, DefaultDefaultMaximumSpeed, null, ToolMountConstraint.Any, false, 0, 0, id)
        {

        }
        /// <summary>
        /// Creates a new <see cref="MarkingTool"/>.
        /// </summary>
        /// <param name="name">The name of the tool.</param>
        public MarkingTool(String name) :
            this(name, DefaultColor, DefaultDefaultMaximumSpeed)
        {
        }
        /// <summary>
        /// Creates a new <see cref="MarkingTool"/>.
        /// </summary>
        /// <param name="name">The name of the tool.</param>
        /// <param name="color">Default color.</param>
        public MarkingTool(String name, HSLColor color) :
            this(name, color, DefaultDefaultMaximumSpeed)
        {
        }
		public MarkingTool(string name, HSLColor color, PositiveDouble defaultMaxSpeed, Tool remap = null,
			ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any, bool mountPointOffsetOverride = false,
			double mountpointOffsetX = 0.0, double mountpointOffsetY = 0.0, Guid? id = null) :
			base(ProcessType.Mark, name, color, defaultMaxSpeed, remap, toolMountConstraint, mountPointOffsetOverride,
				mountpointOffsetX, mountpointOffsetY, id)
		{
		}

		/// <summary>
		/// Specifies a descriptive name for this tool.
		/// </summary>
		public override String Name
		{
			get
			{
				// A null or empty stored name yields the resource default instead.
				if (!String.IsNullOrEmpty(base.Name)) return base.Name;
				return Resources.MarkToolDefaultName;
			}
		}

		/// <seealso cref="Core.Plotting.ContinuousTool.GetMaxSpeed"/>
		public override PositiveDouble GetMaxSpeed(MaterialTemplate material)
	    {
		    PositiveDouble matSpeed = material.MaxPlotSpeed;
			// Returns the lower of the two speeds: a material speed of 10 with the default of 25
			// gives 10, and 40 gives 25. The material must not be null.
			if(matSpeed <= _defaultMaxSpeed)
				return matSpeed;

		    return _defaultMaxSpeed;
	    }
		/// <summary>
		/// Called by the XML serializer when this entity is being deserialized.
		/// </summary>
	    [OnDeserializing]
		private void OnDeserializing(StreamingContext c)
	    {
		    base.OnDeserializing(c);
		    // Runs after the base hook. Data-contract deserialization skips constructors, so this
		    // sets 25 before any stored value is read over it.
		    _defaultMaxSpeed = DefaultDefaultMaximumSpeed;
	    }

		public override Tool WithName(string name)
		{
			return With(name: name);
		}

		public override Tool WithColor(HSLColor color)
		{
			return With(color: color);
		}

		public override ContinuousTool WithDefaultMaxSpeed(PositiveDouble defaultMaxSpeed)
		{
			return With(defaultMaxSpeed: defaultMaxSpeed);
		}

		public override Tool WithRemap(Tool remap)
		{
			// This is the only way to change Remap, because With always copies the current Remap.
			return new MarkingTool(Name, Color, _defaultMaxSpeed, remap, ToolMountConstraint,
				MountpointOffsetOverride, MountpointOffsetX, MountpointOffsetY, id:Id);
		}

		public MarkingTool With(string name = null, HSLColor color = null, PositiveDouble? defaultMaxSpeed = null,
            ToolMountConstraint? toolMountConstraint = null, bool? mountPointOverride = null,
            double? mountpointOffsetX = null, double? mountpointOffsetY = null)
        {
            // Each omitted argument falls back to the current value. When the stored name is
            // empty, Name returns the resource default, so the copy stores that text as its own
            // name.
            name = name ?? Name;
            color = color ?? Color;
            defaultMaxSpeed = defaultMaxSpeed ?? DefaultMaximumSpeed;
            ToolMountConstraint mountConstraint = toolMountConstraint ?? ToolMountConstraint;

            bool offsetOverride = mountPointOverride ?? MountpointOffsetOverride;
            double offsetX = mountpointOffsetX ?? MountpointOffsetX;
            double offsetY = mountpointOffsetY ?? MountpointOffsetY;

            // Id and Remap pass through unchanged, so the copy differs only in the arguments
            // given.
            return new MarkingTool(name, color, defaultMaxSpeed.Value, Remap, mountConstraint,
                offsetOverride, offsetX, offsetY, Id);
        }
    }
}

using System;
using System.Runtime.Serialization;

using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;

namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Each subclass describes the differences between an interface with a particular hardware module or software plugin.
    /// Note that a particular plugin does not necessarily contain only one tool type. The tool description and functions
    /// defined in this class are used to derive a description and functions in the interface, which will then be used
    /// to guide processes and end-user interactions.
    /// 
    /// The main purpose of this class is to define a list of functions that provide all of the hardware- and software-specific
    /// information and calculations. See "ToolDescription" for a list of functions.
    /// The rest of the library works blindly with this generic interface. The specific implementations of Tool can be accessed
    /// anywhere they are "known", which effectly means at the configuration-time of this project.
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/plotting")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class ContinuousSteeredTool : ContinuousTool
    {
        /// <summary>
        /// An extension of (0, 0) means no over or under cut; IsOverUnderCutEnabled compares
        /// against it.
        /// </summary>
        public static readonly EntityExtension DefaultDefaultExtension = new EntityExtension(0, 0);

        [DataMember(Name = "Extension")]
        protected EntityExtension _extension;

        protected ContinuousSteeredTool(ProcessType processType, string name, HSLColor color, PositiveDouble defaultMaxSpeed, EntityExtension extension,
            Tool remap = null, ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any,
            bool mountPointOffsetOverride = false, double mountpointOffsetX = 0.0, double mountpointOffsetY = 0.0,
            Guid? id = null)
            : base(processType, name, color, defaultMaxSpeed, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY,
                  id)
        {
            _extension = extension;
        }

        /// <summary>
        /// Sets the extension default before members are read, so data without an Extension member
        /// gets (0, 0) rather than null.
        /// </summary>
        [OnDeserializing]
        public new void OnDeserializing(StreamingContext c)
        {
            // Declared with new, so the base callback is called explicitly to keep its defaults.
            base.OnDeserializing(c);
            _extension = DefaultDefaultExtension;
        }

        /// <summary>
        /// Gets the extension of the tool. This stores the tool capability for command of a main tool, to be 
        /// influenced, to over and under cut shapes.
        /// </summary>
        public EntityExtension Extension => this._extension;
        public bool IsOverUnderCutEnabled
        {
            get
            {
                // A null extension counts as disabled rather than throwing.
                if (_extension == null) return false;
                return !_extension.Equals(DefaultDefaultExtension);
            }
        }
        #region Functions
        /// <summary>
        /// Creates a new instance of this tool with the extension changed.
        /// </summary>
        /// <param name="extension">The extension to be applied.</param>
        /// <returns>Returns a new instance of this tool with the extension changed.</returns>
        public abstract ContinuousSteeredTool WithExtension(EntityExtension extension);
        #endregion
    }
}

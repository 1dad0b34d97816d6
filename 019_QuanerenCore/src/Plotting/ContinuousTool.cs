using System;
using System.Runtime.Serialization;

using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Serialization;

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
    public abstract class ContinuousTool : Tool
    {
        /// <summary>
        /// Default speed used when the versioned XML element is missing.
        /// </summary>
        public static readonly PositiveDouble DefaultMaxSpeedDefault = new PositiveDouble(1);
        /// <summary>
        /// Maps the _defaultMaxSpeed field to the XML element of format version 1, read and written
        /// as a PositiveDouble.
        /// </summary>
        public static readonly AtomicElement<PositiveDouble> DefaultMaxSpeedElement = new AtomicElement<PositiveDouble>(
            "_defaultMaxSpeed",
            DefaultMaxSpeedDefault,
            new AtomicVersion<PositiveDouble>(1, ContinuousToolXmlConstants.V0001.DefaultMaxSpeed, AtomicReader.ReadAsPositiveDouble, AtomicBuilder.BuildAsIs<PositiveDouble>));

        [DataMember(Name = "DefaultMaxSpeed")]
        protected PositiveDouble _defaultMaxSpeed;

        /// <summary>
        /// A null id gives the tool a new one.
        /// </summary>
        protected ContinuousTool(ProcessType processType, string name, HSLColor color, PositiveDouble defaultMaxSpeed,
            Tool remap = null, ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any,
            bool mountPointOffsetOverride = false, double mountpointOffsetX = 0.0, double mountpointOffsetY = 0.0,
            Guid? id = null)
            : base(id ?? IdDefault, processType, name, color, remap, toolMountConstraint, mountPointOffsetOverride, mountpointOffsetX, mountpointOffsetY)
        {
            _defaultMaxSpeed = defaultMaxSpeed;
        }

        /// <summary>
        /// Leaves _defaultMaxSpeed as it is; a missing DefaultMaxSpeed member stays at the type's
        /// default value.
        /// </summary>
        [OnDeserializing]
        public new void OnDeserializing(StreamingContext c)
        {
        }

        public PositiveDouble DefaultMaximumSpeed => this._defaultMaxSpeed;
        #region Functions

        /// <summary>
        /// Creates a new instance of this tool with the default maximum speed changed.
        /// </summary>
        /// <param name="defaultMaxSpeed">The new default maximum suggested speed of this tool.</param>
        /// <returns>Returns a new instance of this tool with the default maximum speed changed.</returns>
        public abstract ContinuousTool WithDefaultMaxSpeed(PositiveDouble defaultMaxSpeed);
        /// <summary>
        /// Each tool gives the speed it allows for a given material.
        /// </summary>
        public abstract PositiveDouble GetMaxSpeed(MaterialTemplate material);
        #endregion
    }
}

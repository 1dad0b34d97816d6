/*
 * Abstract, immutable description of a plotting tool: identity, process type, display name, color,
 * an optional remap target and mount-point settings. Every field is set once through the protected
 * constructor and read through properties, and subclasses produce changed copies through the
 * abstract With methods. The static AtomicElement fields pair a backing field name with a default
 * and version-1 XML converters. The DataMember attributes drive data contract serialization, with
 * KnownType listing the subclasses it may meet. A Remap points at another Tool, and GetTrueTool
 * follows it one step.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Properties;
using System;
using Quaneren.Core.Serialization;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
    [System.Reflection.Obfuscation(Exclude = true)]
    [DataContract(Namespace = PlottingXmlConstants.DataContractNamespace)]
    [DebuggerDisplay("Name = {" + nameof(Name) + "}, ProcessType = {" + nameof(ProcessType) + "}, Constraint = {" + nameof(ToolMountConstraint) + "}")]
    [KnownType(typeof(MarkingTool))]
    [KnownType(typeof(CuttingTool))]
    [KnownType(typeof(DrillTool))]
    [KnownType(typeof(CreasingTool))]
    [KnownType(typeof(InkjetTool))]
    [KnownType(typeof(PrintTool))]
    [KnownType(typeof(NotchTool))]
    [KnownType(typeof(PunchTool))]
    public abstract class Tool : ProcessListItem, IExtensibleDataObject
    {
        public static readonly ProcessType ProcessTypeDefault = ProcessType.Mark;
        /// <summary>
        /// Describes how _processType is read and written in the versioned XML format: parsed as an
        /// enum on read, written as the value itself.
        /// </summary>
        public static readonly Quaneren.Core.Serialization.AtomicElement<ProcessType> ProcessTypeElement = new Quaneren.Core.Serialization.AtomicElement<ProcessType>(
            nameof(_processType),
            defaultValue: ProcessTypeDefault,
            versions: new[]
            {
                new Quaneren.Core.Serialization.AtomicVersion<ProcessType>(
                    version: 1,
                    ToolXmlConstants.V0001.ProcessType,
                    valueConverter: AtomicReader.ReadAsEnum<ProcessType>,
                    objectConverter: AtomicBuilder.BuildAsIs
                )
            }
        );

        /// <summary>
        /// Without an Order this member is written before the ordered ones, since data contract
        /// serialization puts unordered members first. It is also the only field here not marked
        /// readonly.
        /// </summary>
        [DataMember(Name = "ProcessType")]
        ProcessType _processType = ProcessTypeDefault;


        [DataMember(Name = "ID", Order = 0)]
        readonly Guid _id = IdDefault;
        /// <summary>
        /// Each read returns a fresh Guid, so every Tool made through the parameterless constructor
        /// gets its own id. IdElement below reads it once during type initialization and keeps that
        /// single value as its default.
        /// </summary>
        public static Guid IdDefault { get { return Guid.NewGuid(); } }
        public static readonly Quaneren.Core.Serialization.AtomicElement<Guid> IdElement = new Quaneren.Core.Serialization.AtomicElement<Guid>(
            nameof(_id),
            defaultValue: IdDefault,
            versions: new[]
            {
                new Quaneren.Core.Serialization.AtomicVersion<Guid>(
                    version: 1,
                    ToolXmlConstants.V0001.Id,
                    valueConverter: AtomicReader.ReadAsGuid,
                    objectConverter: AtomicBuilder.BuildAsIs
                )
            }
        );
        [DataMember(Name = "Name", Order = 10)]
        readonly string _name = NameDefault;
        /// <summary>
        /// The default name is the Mark process label, matching ProcessTypeDefault.
        /// </summary>
        public static readonly string NameDefault = Resources.MarkProcessType;
        public static readonly Quaneren.Core.Serialization.AtomicElement<string> NameElement = new Quaneren.Core.Serialization.AtomicElement<string>(
            nameof(_name),
            defaultValue: NameDefault,
            versions: new[]
            {
                new Quaneren.Core.Serialization.AtomicVersion<string>(
                    version: 1,
                    ToolXmlConstants.V0001.Name,
                    valueConverter: AtomicReader.ReadAsString,
                    objectConverter: AtomicBuilder.BuildAsIs
                )
            }
        );

        [DataMember(Name = "Color", Order = 20)]
        readonly HSLColor _color = ColorDefault;
        public static readonly HSLColor ColorDefault = new HSLColor(0, 1, 0.5, HSLColor.AlphaOpaque);
        /// <summary>
        /// Color is stored as a nested element, so it uses element converters instead of the value
        /// converters the other fields use.
        /// </summary>
        public static readonly Quaneren.Core.Serialization.AtomicElement<HSLColor> ColorElement = new Quaneren.Core.Serialization.AtomicElement<HSLColor>(
            nameof(_color),
            defaultValue: ColorDefault,
            versions: new[]
            {
                new Quaneren.Core.Serialization.AtomicVersion<HSLColor>(
                    version: 1,
                    ToolXmlConstants.V0001.Color,
                    elementConverter: HSLColorXmlReader.BuildObject,
                    objectConverter: HSLColorXmlBuilder.BuildElement
                )
            }
        );

        /// <summary>
        /// Null means the tool is not remapped; otherwise GetTrueTool and ToolMap use this tool in
        /// its place.
        /// </summary>
        [DataMember(Name = "Remap", Order = 30)]
        readonly Tool _remap;

        [DataMember(Name = "ToolMountConstraint", Order = 40)]
        readonly ToolMountConstraint _toolMountConstraint;

        [DataMember(Name = "MountpointOffsetOverride", Order = 50)]
        readonly bool _mountpointOffsetOverride;

        [DataMember(Name = "MountpointOffsetX", Order = 60)]
        readonly double _mountpointOffsetX;

        [DataMember(Name = "MountpointOffsetY", Order = 70)]
        readonly double _mountpointOffsetY;

        protected Tool() { }
        /// <summary>
        /// The id is stored as given; subclasses that accept a null id, like ReferenceTool, must
        /// supply one before calling here.
        /// </summary>
        protected Tool(Guid id, ProcessType processType, string name, HSLColor color, Tool remap = null, ToolMountConstraint toolMountConstraint = ToolMountConstraint.Any, bool mountPointOffsetOverride = false, double mountpointOffsetX = 0, double mountpointOffsetY = 0)
        {
            _id = id;
            _processType = processType;
            _name = name;
            _color = color;
            _remap = remap;
            _toolMountConstraint = toolMountConstraint;
            _mountpointOffsetOverride = mountPointOffsetOverride;
            _mountpointOffsetX = mountpointOffsetX;
            _mountpointOffsetY = mountpointOffsetY;
        }

        #region Proerties

        public ProcessType ProcessType { get { return _processType; } }
        public Guid Id { get { return _id; } }
        public virtual string Name { get { return _name; } }
        public HSLColor Color { get { return _color; } }

        public Tool Remap { get { return _remap; } }
        public ToolMountConstraint ToolMountConstraint { get { return _toolMountConstraint; } }

        public bool MountpointOffsetOverride { get { return _mountpointOffsetOverride; } }
        public double MountpointOffsetX { get { return _mountpointOffsetX; } }
        public double MountpointOffsetY { get { return _mountpointOffsetY; } }
        /// <summary>
        /// Builds a new Point2d from the two offsets on each read.
        /// </summary>
        public Point2d MountpointOffset { get { return new Point2d(_mountpointOffsetX, _mountpointOffsetY); } }

        #endregion

        #region IExtensibleDataObject

        /// <summary>
        /// Keeps members the data contract serializer did not recognize, so they survive a read and
        /// write round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion

        /// <summary>
        /// Maps the process type to a localized label. Inkjet uses the dot mark label, and any
        /// value without a case falls back to the enum name.
        /// </summary>
        public string ProcessTypeString
        {
            get
            {
                switch (_processType)
                {
                    case ProcessType.Mark:
                        return Resources.MarkProcessType;
                    case ProcessType.Inkjet:
                        return Resources.DotMarkProcessType;
                    case ProcessType.Cut:
                        return Resources.CutProcessType;
                    case ProcessType.Drill:
                        return Resources.DrillProcessType;
                    case ProcessType.Punch:
                        return Resources.PunchProcessType;
                    case ProcessType.Crease:
                        return Resources.CreaseProcessType;
                    case ProcessType.Notch:
                        return Resources.NotchProcessType;
                    case ProcessType.Reference:
                        return Resources.ReferenceProcessType;
                    case ProcessType.Print:
                        return Resources.PrintProcessType;
                    default:
                        return _processType.ToString();
                }
            }
        }

        #region IsRemapped
        public bool IsRemapped { get { return _remap != null; } }

        /// <summary>
        /// Follows only one step: if the remap target is itself remapped, that target is returned
        /// as is.
        /// </summary>
        public Tool GetTrueTool
        {
            get
            {
                return !IsRemapped
                    ? this
                    : Remap;
            }
        }
        #endregion

        /// <summary>
        /// Applies <paramref name="method"/> to this Tool if Tool implements <typeparamref name="T"/>.
        /// Returns null otherwise.
        /// </summary>
        public object As<T>(Func<T, object> method)
            where T : Tool
        {
            // A null result can mean either that the tool is not a T or that method itself
            // returned null.
            var castedTool = this as T;
            return castedTool == null
                ? null
                : method(castedTool);
        }

        /// <summary>
        /// Each implementation returns a new Tool with one value changed; because the fields are
        /// readonly, this instance is left unchanged.
        /// </summary>
        public abstract Tool WithName(string name);
        public abstract Tool WithColor(HSLColor color);
        public abstract Tool WithRemap(Tool remap);
    }
}

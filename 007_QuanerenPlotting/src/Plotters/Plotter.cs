/*
 * Abstract base for a configured plotter, holding its identity, its mount points and what the
 * machine and controller reported about themselves, all stored by data contract. Most capability
 * flags read the stored machine info and report false when none is present. Static helpers build a
 * mount point list from head counts, top up a given list to match those counts, and turn mount
 * points into a fixed tool offset array; ApplyMountPoints runs that validation against the stored
 * machine data. Subclasses decide whether they are supported and where a job may start.
 */
namespace Quaneren.Plotting.Plotters
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System;

    using System.Runtime.Serialization;

    using Quaneren.Core.Geometry;
    using Quaneren.Core.Plotting;
    using Quaneren.Plotting.Info;
    using Quaneren.Plotting.Channels;
    using Quaneren.Plotting.Connections;
    using Quaneren.Plotting.Properties;

    [DataContract(Name = "Plotter", Namespace = "http://quaneren.com/xml/plotting")]
    [KnownType("GetDerivedTypes")]
    [Obfuscation(Exclude = true)]
    public abstract class Plotter : IExtensibleDataObject
    {
        /// <summary>
        /// Set only by the constructor; a deserialized instance keeps its stored value, because
        /// data contract deserialization does not run constructors.
        /// </summary>
        [DataMember(Name = "Id")]
        readonly    Guid                          _id;
        /// <summary>
        /// Read directly by RectangularPlotter's table size methods and replaced as a whole by
        /// ApplyMountPoints; the constructor refuses an empty list.
        /// </summary>
        [DataMember(Name = "MountPoints")]
        internal    List<MountPoint>              _mountPoints;
        /// <summary>
        /// Field initializers do not run on data contract deserialization, so stored data without
        /// this member yields false, not true.
        /// </summary>
        [DataMember(Name = "EnableLabelPrinter")]
        bool                                      _enableLabelPrinter = true;
        [DataMember(Name = "Connection")]
        ConnectionInfo                            _connectionInfo;
        [DataMember(Name = "MachineInfo")]
        QueryMachineInfoResult                    _machineInfo;
        [DataMember(Name = "ControllerSettings")]
        QueryControllerSettingsResult             _controllerSettings;
        /// <summary>
        /// Kept as a negative flag: an absent member deserializes to false, which leaves
        /// IsPickupProjectorEnabled following IsPickupProjectorSupported.
        /// </summary>
        [DataMember(Name = "ProjectorDisabled")]
        bool                                      _projectorDisabled;

        public abstract bool IsSupported();

        /// <summary>
        /// Returns the area in which a job's lower left corner may be placed, given the lowest
        /// allowed corner, the job size, the mount point used by each tool and whether the job
        /// coordinates are absolute.
        /// </summary>
        public abstract RectangularBounds CalcMaxStartBounds(double                       lowerBoundX,
                                                             double                       lowerBoundY,
                                                             double                       jobWidth,
                                                             double                       jobHeight,
                                                             Dictionary<Tool, MountPoint> mountPointMap,
                                                             bool                         jobIsAbsolute);

        /// <summary>
        /// Looks only in loaded assemblies whose name contains "Quaneren". A subclass in an
        /// assembly not yet loaded is missed and cannot be deserialized. ToList fixes the assembly
        /// list before GetTypes is called.
        /// </summary>
        internal static IEnumerable<Type> GetDerivedTypes()
        {
            var iType = typeof(Plotter);
            return AppDomain.CurrentDomain.GetAssemblies()
                            .Where(r => r.GetName().Name.Contains("Quaneren"))
                            .ToList()
                            .SelectMany(s => s.GetTypes())
                            .Where(p => iType.IsAssignableFrom(p) && p != iType);
        }

        #region Default Mount Point
        /// <summary>
        /// Templates copied by BuildMountPoints and ValidateMountPoints through With; the copies
        /// take their zero offset and resource name from here unless overridden, and the shared
        /// instances themselves never change.
        /// </summary>
        public static readonly MountPoint DefaultPenMountPoint = new MountPoint(MountPointType.Marking,
                                                                                Point2d.Zero,
                                                                                Resources.DefaultMarkMountPointName);
        public static readonly MountPoint DefaultSteeredMountPoint = new MountPoint(MountPointType.Steering,
                                                                                    Point2d.Zero,
                                                                                    Resources.DefaultSteeredMountPointName);
        public static readonly MountPoint DefaultDrillMountPoint = new MountPoint(MountPointType.Drilling,
                                                                                  Point2d.Zero,
                                                                                  Resources.DefaultDrillMountPointName);
        #endregion

        #region Serialization
        /// <summary>
        /// Older stored data may lack a controller type. When machine info is present, this fills
        /// it in from IsCallabexController so that later reads see an explicit value.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            // Only NotSet is replaced; a stored Kinematix or NotKinematix choice is left as it is.
            if (_machineInfo != null && _connectionInfo.ControllerType == QuanerenController.NotSet)
                _connectionInfo = _connectionInfo.With(controllerType: _machineInfo.IsCallabexController ? QuanerenController.Kinematix: QuanerenController.NotKinematix);
        }
        #endregion
        #region Public Properties

        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// This and the capability properties below read the stored machine info and report false
        /// when none is stored, so a plotter without machine info claims none of these features.
        /// </summary>
        public bool IsConveyor
        {
            get { return _machineInfo != null && _machineInfo.IsConveyor; }
        }

        public bool IsQueryMachineSupported
        {
            get { return _machineInfo != null && _machineInfo.IsQueryMachineSupported; }
        }

        public bool IsQueryMachineNotSupported
        {
            get { return !IsQueryMachineSupported; }
        }

        public bool CanCancelRunningJob
        {
            get
            {
                return false;
            }
        }

        public bool IsThermalInkJetSupported
        {
            get { return _machineInfo != null && _machineInfo.IsThermalInkJetSupported; }
        }

        public bool IsLabelPrinterSupported
        {
            get { return _machineInfo != null && _machineInfo.IsLabelPrinterSupported; }
        }

        public bool HasUltrasonicHead
        {
            get { return _machineInfo != null && _machineInfo.HasUltrasonicHead; }
        }

        public bool HasFusionGripper
        {
            get { return _machineInfo != null && _machineInfo.HasFusionGripper; }
        }

        public bool HasSheetFeed
        {
            get { return _machineInfo != null && _machineInfo.HasSheetFeed; }
        }
        public bool IsPickupProjectorSupported
        {
            get
            {
                return _machineInfo != null && _machineInfo.IsPickupProjectorSupported;
            }
        }

        public bool SupportsBeginEndPattern
        {
            get { return _machineInfo != null && _machineInfo.SupportsPatternMarking; }
        }

        public bool SupportsProjectNameOnDisplay
        {
            get { return _machineInfo != null && _machineInfo.SupportsProjectNameOnDisplay; }
        }

        public double TakeOffTableLength { get { return _machineInfo == null ? 37f : _machineInfo.TakeOffTableLength; } }

        public bool IsKinematix
        {
            get
            {
                // An explicit controller type wins; NotSet falls back to the machine info flag,
                // which gives the same answer OnDeserialized would have stored. Any other enum
                // value throws.
                switch (_connectionInfo.ControllerType)
                {
                    case QuanerenController.NotSet:
                        return _machineInfo != null && _machineInfo.IsCallabexController;
                    case QuanerenController.Kinematix:
                        return true;
                    case QuanerenController.NotKinematix:
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public int MaxPointsPerSpline { get { return _machineInfo == null ? 250 : _machineInfo.MaxPointsPerSpline; } }

        /// <summary>
        /// The view wraps the list that is current at the time of the call, so a later
        /// ApplyMountPoints, which replaces the list, does not show up in a view already handed
        /// out.
        /// </summary>
        public ReadOnlyCollection<MountPoint> MountPoints { get { return _mountPoints.AsReadOnly(); } }

        public ConnectionInfo ConnectionInfo { get { return _connectionInfo; } }

        /// <summary>
        /// Setting machine info or controller settings does not revalidate the mount points;
        /// ApplyMountPoints reads whatever values are current when it is called, so set them first.
        /// </summary>
        public QueryMachineInfoResult MachineInfo { get { return _machineInfo; } set { _machineInfo = value; } }

        public QueryControllerSettingsResult ControllerSettings { get { return _controllerSettings; } set { _controllerSettings = value; } }

        public bool IsControllerSettingsSupported { get { return _controllerSettings != null; } }

        #endregion

        #region IExtensibleDataObject
        /// <summary>
        /// Keeps members from stored data that this type does not know, so they are written back
        /// out on reserialization instead of being lost.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion

        protected Plotter(IEnumerable<MountPoint>           mountPoints,
                          ConnectionInfo                    connectionInfo,
                          QueryMachineInfoResult            machineInfo,
                          QueryControllerSettingsResult     controllerSettings)
        {
            // The sequence is copied, so later changes to the caller's collection do not reach the
            // plotter; a null sequence makes the List constructor throw ArgumentNullException.
            _mountPoints = new List<MountPoint>(mountPoints);
            if (!_mountPoints.Any())
                throw new ArgumentException("mountPoints parameter cannot be empty.", "mountPoints");
            // Each construction gets a fresh Guid, while plotters loaded from storage keep their
            // saved Id.
            _id = Guid.NewGuid();
            _connectionInfo = connectionInfo;
            _machineInfo = machineInfo;
            _controllerSettings = controllerSettings;
        }

        #region Mount Points
        /// <summary>
        /// Tool offset slots: 0 is the marking head, 1 and up are steered heads, and drills start
        /// at 3. A single drill uses slot 3, and drill i among several uses slot 2 + i. Callabex
        /// controllers read offsets from the controller settings, others from the machine info. If
        /// the lookup fails or the settings are null, the offset stays zero.
        /// </summary>
        public static List<MountPoint> BuildMountPoints(QueryMachineInfoResult        machineInfo,
                                                        QueryControllerSettingsResult controllerSettings)
        {
            var mountPoints = new List<MountPoint>();
            // Only one marking mount point is created, however many marking heads are reported.
            if (machineInfo.MarkingHeadCount > 0)
            {
                Point2d offset = Point2d.Zero;
                // When the settings are null, the null-conditional call is skipped and offset
                // stays zero; the TryGet result is ignored, so offset keeps whatever value the
                // call left in it.
                if (machineInfo.IsCallabexController)
                    controllerSettings?.TryGetToolOffset(0, out offset);
                else
                    machineInfo.TryGetExtraTechToolOffset(0, out offset);
                mountPoints.Add(DefaultPenMountPoint.With(offset: offset));
            }
            // Example: a machine that is not Callabex, with two steered heads and two drills,
            // gives the mark at slot 0, steered heads suffixed 1 and 2 at slots 1 and 2, and
            // drills suffixed 1 and 2 at slots 3 and 4.
            for (int i = 1; i <= machineInfo.SteeredHeadCount; ++i)
            {
                Point2d offset = Point2d.Zero;
                if (machineInfo.IsCallabexController)
                    controllerSettings?.TryGetToolOffset(i, out offset);
                else
                    machineInfo.TryGetExtraTechToolOffset(i, out offset);
                mountPoints.Add(DefaultSteeredMountPoint.With(offset: offset, name: string.Format(CultureInfo.InvariantCulture, "{0} {1}", DefaultSteeredMountPoint.Name, i)));
            }
            // A lone drill keeps the plain template name and slot 3; the else branch also covers
            // zero drills, where its loop adds nothing.
            if (machineInfo.DrillingHeadCount == 1)
            {
                Point2d offset = Point2d.Zero;
                if (machineInfo.IsCallabexController)
                    controllerSettings?.TryGetToolOffset(3, out offset);
                else
                    machineInfo.TryGetExtraTechToolOffset(3, out offset);
                mountPoints.Add(DefaultDrillMountPoint.With(offset: offset));
            }
            else
            {
                for (int i = 1; i <= machineInfo.DrillingHeadCount; ++i)
                {
                    Point2d offset = Point2d.Zero;
                    if (machineInfo.IsCallabexController)
                        controllerSettings?.TryGetToolOffset(2 + i, out offset);
                    else
                        machineInfo.TryGetExtraTechToolOffset(2 + i, out offset);
                    mountPoints.Add(DefaultDrillMountPoint.With(offset: offset, name: string.Format(CultureInfo.InvariantCulture, "{0} {1}", DefaultDrillMountPoint.Name, i)));
                }
            }

            return mountPoints;
        }

        public static List<MountPoint> ValidateMountPoints(IEnumerable<MountPoint>           startingMountPoints,
                                                           QueryMachineInfoResult        machineInfo,
                                                           QueryControllerSettingsResult controllerSettings)
        {
            // Works on a copy and only appends: every mount point passed in is kept, including any
            // beyond the head counts, and nothing is removed or reordered.
            var result = new List<MountPoint>(startingMountPoints);

            int markMtpCount = result.Count(m => m.MountPointType == MountPointType.Marking);
            int steeredMtpCount = result.Count(m => m.MountPointType == MountPointType.Steering);
            int drillMtpCount = result.Count(m => m.MountPointType == MountPointType.Drilling);

            if (markMtpCount < machineInfo.MarkingHeadCount)
            {
                // When no marking mount point exists, the first one is added with the slot 0
                // offset and counted, so the loop below starts its suffixes at 2. Example: none
                // given and three heads gives the unsuffixed default, then names suffixed 2 and 3
                // that keep the template's zero offset.
                if (markMtpCount == 0 && machineInfo.MarkingHeadCount > 0)
                {
                    markMtpCount++;
                    Point2d offset = Point2d.Zero;
                    if (machineInfo.IsCallabexController)
                        controllerSettings?.TryGetToolOffset(0, out offset);
                    else
                        machineInfo.TryGetExtraTechToolOffset(0, out offset);
                    result.Add(DefaultPenMountPoint.With(offset: offset));
                }
                for (int i = markMtpCount + 1; i <= machineInfo.MarkingHeadCount; ++i)
                {
                    result.Add(DefaultPenMountPoint.With(name: string.Format(CultureInfo.InvariantCulture, "{0} {1}", DefaultPenMountPoint.Name, i)));
                }
            }

            if (steeredMtpCount < machineInfo.SteeredHeadCount)
            {
                // Numbering continues from the count already present, and the slot follows the
                // number: with one steered mount point given and two heads, one more is added
                // using slot 2.
                for (int i = steeredMtpCount + 1; i <= machineInfo.SteeredHeadCount; ++i)
                {
                    Point2d offset = Point2d.Zero;
                    if (machineInfo.IsCallabexController)
                        controllerSettings?.TryGetToolOffset(i, out offset);
                    else
                        machineInfo.TryGetExtraTechToolOffset(i, out offset);
                    result.Add(DefaultSteeredMountPoint.With(offset: offset, name: string.Format(CultureInfo.InvariantCulture, "{0} {1}", DefaultSteeredMountPoint.Name, i)));
                }
            }

            if (drillMtpCount < machineInfo.DrillingHeadCount)
            {
                // A missing first drill takes slot 3 with the unsuffixed name, and later drills
                // use slot 2 + i. Example: none given and two heads gives the default at slot 3,
                // then a drill suffixed 2 at slot 4.
                if (drillMtpCount == 0 && machineInfo.DrillingHeadCount > 0)
                {
                    drillMtpCount++;
                    Point2d offset = Point2d.Zero;
                    if (machineInfo.IsCallabexController)
                        controllerSettings?.TryGetToolOffset(3, out offset);
                    else
                        machineInfo.TryGetExtraTechToolOffset(3, out offset);
                    result.Add(DefaultDrillMountPoint.With(offset: offset));
                }
                for (int i = drillMtpCount + 1; i <= machineInfo.DrillingHeadCount; ++i)
                {
                    Point2d offset = Point2d.Zero;
                    if (machineInfo.IsCallabexController)
                        controllerSettings?.TryGetToolOffset(2 + i, out offset);
                    else
                        machineInfo.TryGetExtraTechToolOffset(2 + i, out offset);
                    result.Add(DefaultDrillMountPoint.With(offset: offset, name: string.Format(CultureInfo.InvariantCulture, "{0} {1}", DefaultDrillMountPoint.Name, i)));
                }
            }

            return result;
        }

        public void ApplyMountPoints(IEnumerable<MountPoint> mountPoints)
        {
            // Machine info must be set before this call, since validation reads its head counts.
            _mountPoints = ValidateMountPoints(mountPoints, _machineInfo, _controllerSettings);
        }

        public static Point2d[] MountPoints2ToolOffsets(IEnumerable<MountPoint> mountPoints, QueryMachineInfoResult machineInfo)
        {
            // The array length follows the machine. A length of 2 covers marking and one steered
            // head, and 3 adds a second steered head. A length of 4 is used whenever any drill
            // exists, even with a single steered head.
            int count = 2;
            if (machineInfo.SteeredHeadCount > 1)
                count = 3;
            if (machineInfo.DrillingHeadCount > 0)
                count = 4;

            // Every slot starts invalid, so each slot keeps the first matching mount point and a
            // slot with no match stays InvalidPoint.
            var result = new Point2d[count];
            for (int i = 0; i < count; ++i)
                result[i] = Point2d.InvalidPoint;

            int steerIndex = 0;
            foreach (MountPoint mtp in mountPoints)
            {
                int toolIndex;
                switch (mtp.MountPointType)
                {
                    case MountPointType.Marking:
                        toolIndex = 0;
                        break;
                    case MountPointType.Steering:
                        // Steered mount points fill slots 1 and 2 in order, and a third or later
                        // one is skipped. Every drill maps to slot 3, so only the first drill's
                        // offset is kept. Example: one steered head and two drills gives a length
                        // of 4, with slot 2 left invalid.
                        if (++steerIndex > 2)
                            continue;
                        toolIndex = steerIndex;
                        break;
                    case MountPointType.Drilling:
                        toolIndex = 3;
                        break;
                    default:
                        continue;
                }
                // With at most one steered head and no drill the length is 2, so a second steered
                // mount point is dropped here.
                if (toolIndex >= count)
                    continue;
                if (result[toolIndex].IsInvalid)
                    result[toolIndex] = mtp.Offset;
            }
            return result;
        }

        public void CalcLargestToolOffsets(out float maxToolOffsetX, out float maxToolOffsetY)
        {
            double maxOffsetX = 0;
            double maxOffsetY = 0;
            foreach (var mtp in _mountPoints)
            {
                maxOffsetX = Math.Min(maxOffsetX, mtp.Offset.X);
                maxOffsetY = Math.Min(maxOffsetY, mtp.Offset.Y);
            }
            maxToolOffsetX = (float)maxOffsetX;
            maxToolOffsetY = (float)maxOffsetY;
        }

        #endregion

        /// <summary>
        /// Setting true only clears the stored opt-out; reading still gives false on a machine
        /// without projector support. The label printer property below follows the same rule.
        /// </summary>
        public bool IsPickupProjectorEnabled { get { return IsPickupProjectorSupported && !_projectorDisabled; }
                                               set { _projectorDisabled = !value; } }

        public bool EnableLabelPrinter { get { return IsLabelPrinterSupported && _enableLabelPrinter; }
                                         set { _enableLabelPrinter = value; } }
    }
}

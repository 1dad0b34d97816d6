/*
 * Describes one tool mount on a plotter as an immutable value: its kind, its offset from the
 * reference position and an optional display name. Changes are made through With, which copies the
 * current values and overrides only the arguments supplied. GetMountPointType maps a process to
 * the kind of mount that carries it, and the fields are stored by data contract.
 */
namespace Quaneren.Plotting.Plotters
{
    using System.Runtime.Serialization;
    using System.Diagnostics;
    using System.Reflection;

    using Quaneren.Core.Geometry;
    using Quaneren.Core.Plotting;
    using Quaneren.Plotting.Properties;

    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [DataContract(Name = "MountPoint", Namespace = "http://quaneren.com/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public class MountPoint
    {
        [DataMember(Name = "MountPointType")]
        readonly MountPointType      _mountPointType;
        [DataMember(Name = "Offset")]
        readonly Point2d             _offset;
        [DataMember(Name = "Name")]
        readonly string              _name;

        public MountPointType MountPointType
        {
            get { return _mountPointType; }
        }

        public Point2d Offset
        {
            get { return _offset; }
        }

        public string Name
        {
            get
            {
                // A null or empty stored name falls back to a resource format filled with the
                // type, so every mount point can be displayed without storing a name.
                if (!string.IsNullOrEmpty(_name))
                    return _name;

                return string.Format(Resources.MountPointName, _mountPointType);
            }
        }

        /// <summary>
        /// With reads Name, not _name, so a copy of an unnamed mount point gets the generated text
        /// as an explicit stored name, while Clone keeps _name as it is, null included.
        /// </summary>
        public MountPoint With(MountPointType? mountPointType = null,
                               Point2d?       offset         = null,
                               string         name           = null)
        { return new MountPoint(mountPointType ?? MountPointType, offset ?? Offset, name ?? Name); }

        public MountPoint Clone()
        { return new MountPoint(_mountPointType, _offset, _name); }

        public MountPoint(MountPointType mountPointType, Point2d offset, string name)
        {
            _mountPointType = mountPointType;
            _offset         = offset;
            _name           = name;
        }

        public static MountPointType GetMountPointType(ProcessType processType)
        {
            switch (processType)
            {
                case ProcessType.Mark:
                case ProcessType.Inkjet:
                case ProcessType.Print:
                    return MountPointType.Marking;
                case ProcessType.Cut:
                case ProcessType.Notch:
                case ProcessType.Crease:
                case ProcessType.Punch:
                    return MountPointType.Steering;
                case ProcessType.Drill:
                    return MountPointType.Drilling;
            }

            // Any value not listed above maps to Unused.
            return MountPointType.Unused;
        }

        protected string DebuggerDisplay
        {
            get
            {
                return string.Format("Mount point name: \"{0}\", type: {1}, offset: ({2:g2}, {3:g2})", Name, MountPointType, Offset.X, Offset.Y);
            }
        }
    }
}

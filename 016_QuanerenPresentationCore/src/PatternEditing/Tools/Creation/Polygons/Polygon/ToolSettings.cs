/*
 * Holds the polygon creation tool's settings: side count, length, how that length is measured, and
 * an Update flag beside each of the three. Each setting has a public static default and a static
 * AtomicElement that pairs the backing field's name with that default and a version-1 reader and
 * builder, all built in the static constructor. Instance fields start from those defaults, and
 * every setter goes through the base Set helper so bound views are told of changes. The LengthMode
 * setter also re-announces three boolean views of the mode so radio-style bindings stay in step.
 */
using System;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core.Properties;
using System.Linq.Expressions;
using Quaneren.Core.Serialization;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Polygon
{
    [Obfuscation(Exclude = true)]
    public class ToolSettings : ToolSettingsBase
    {
        #region Constructors

        /// <summary>
        /// Each default is assigned before its element is built because the element receives the
        /// default by value; reversing the two steps would pass the type's zero value instead of 8,
        /// true, 1 or CenterToSide.
        /// </summary>
        static ToolSettings()
        {
            SidesDefault = 8;
            // The first argument matches the instance field name _sides below, so keep the two in
            // step on any rename; version 1 pairs ToolSettingsXmlConstants.V0001.Sides with
            // ReadAsInteger and BuildAsIs.
            SidesElement =
                new AtomicElement<int>("_sides", SidesDefault,
                    new[]
                    {
                        new AtomicVersion<int>(1,
                            ToolSettingsXmlConstants.V0001.Sides,
                            AtomicReader.ReadAsInteger,
                            AtomicBuilder.BuildAsIs<int>)
                    });

            SidesUpdateDefault = true;
            SidesUpdateElement =
                new AtomicElement<bool>("_sidesUpdate", SidesUpdateDefault,
                    new[]
                    {
                        new AtomicVersion<bool>(1,
                            ToolSettingsXmlConstants.V0001.SidesUpdate,
                            AtomicReader.ReadAsBoolean,
                            AtomicBuilder.BuildAsIs<bool>)
                    });

            LengthDefault = 1;
            LengthElement =
                new AtomicElement<double>("_length", LengthDefault,
                    new[]
                    {
                        new AtomicVersion<double>(1,
                            ToolSettingsXmlConstants.V0001.Length,
                            AtomicReader.ReadAsDouble,
                            AtomicBuilder.BuildAsIs<double>)
                    });

            LengthUpdateDefault = true;
            LengthUpdateElement =
                new AtomicElement<bool>("_lengthUpdate", LengthUpdateDefault,
                    new[]
                    {
                        new AtomicVersion<bool>(1,
                            ToolSettingsXmlConstants.V0001.LengthUpdate,
                            AtomicReader.ReadAsBoolean,
                            AtomicBuilder.BuildAsIs<bool>)
                    });

            // With this default a new instance reports IsCenterToSide as true and the other two
            // mode flags as false.
            LengthModeDefault = PolygonLengthMode.CenterToSide;
            LengthModeElement =
                new AtomicElement<PolygonLengthMode>("_lengthMode", LengthModeDefault,
                    new[]
                    {
                        new AtomicVersion<PolygonLengthMode>(1,
                            ToolSettingsXmlConstants.V0001.LengthMode,
                            AtomicReader.ReadAsEnum<PolygonLengthMode>,
                            AtomicBuilder.BuildAsIs<PolygonLengthMode>)
                    });

            LengthModeUpdateDefault = true;
            LengthModeUpdateElement =
                new AtomicElement<bool>("_lengthModeUpdate", LengthModeUpdateDefault,
                    new[]
                    {
                        new AtomicVersion<bool>(1,
                            ToolSettingsXmlConstants.V0001.LengthModeUpdate,
                            AtomicReader.ReadAsBoolean,
                            AtomicBuilder.BuildAsIs<bool>)
                    });
        }

        #endregion

        /// <summary>
        /// The title and category are read from the resource file, and ToolType links these
        /// settings to the Tool type in this namespace.
        /// </summary>
        public override string Title => Resources.PolygonLabel;

        public override Type ToolType => typeof(Tool);

        public override string Category => Resources.CreateGroupLabel;

        #region Sides

        public static readonly int SidesDefault;

        public static readonly AtomicElement<int> SidesElement;

        /// <summary>
        /// Static defaults are set in the static constructor, which runs before any instance
        /// exists, so a new instance starts with 8 sides here.
        /// </summary>
        private int _sides = SidesDefault;

        public int Sides
        {
            get => _sides;
            // Routed through Set with a property expression so the change notification carries the
            // name Sides.
            set => Set(() => Sides, ref _sides, value);
        }

        #endregion

        #region SidesUpdate

        public static readonly bool SidesUpdateDefault;

        public static readonly AtomicElement<bool> SidesUpdateElement;

        private bool _sidesUpdate = SidesUpdateDefault;

        public bool SidesUpdate
        {
            get => _sidesUpdate;
            set => Set(() => SidesUpdate, ref _sidesUpdate, value);
        }

        #endregion

        #region Length

        public static readonly double LengthDefault;

        public static readonly AtomicElement<double> LengthElement;

        private double _length = LengthDefault;

        public double Length
        {
            get => _length;
            set => Set(() => Length, ref _length, value);
        }

        #endregion

        #region LengthUpdate

        public static readonly bool LengthUpdateDefault;

        public static readonly AtomicElement<bool> LengthUpdateElement;

        private bool _lengthUpdate = LengthUpdateDefault;

        public bool LengthUpdate
        {
            get => _lengthUpdate;
            set => Set(() => LengthUpdate, ref _lengthUpdate, value);
        }

        #endregion

        #region LengthMode

        public static readonly PolygonLengthMode LengthModeDefault;

        public static readonly AtomicElement<PolygonLengthMode> LengthModeElement;

        private PolygonLengthMode _lengthMode = LengthModeDefault;

        /// <summary>
        /// The three Is* properties derive from this value and have no backing fields, so they are
        /// only refreshed when this setter announces them.
        /// </summary>
        public PolygonLengthMode LengthMode
        {
            get => _lengthMode;
            set
            {
                // Set's result is not checked, so the three notifications below fire on every
                // assignment, even when the value is unchanged.
                Set(() => LengthMode, ref _lengthMode, value);
                RaisePropertyChanged(() => IsSideLength);
                RaisePropertyChanged(() => IsCenterToSide);
                RaisePropertyChanged(() => IsCenterToPoint);
            }
        }

        /// <summary>
        /// Radio-style view of LengthMode: it reads true only for SideLength, and assigning false
        /// does nothing, so clearing one option never leaves the mode unset. Setting it true while
        /// the mode is CenterToSide moves the mode to SideLength, and the notifications then make
        /// IsCenterToSide read false.
        /// </summary>
        public bool IsSideLength
        {
            get => LengthMode == PolygonLengthMode.SideLength;
            set
            {
                if (value)
                {
                    LengthMode = PolygonLengthMode.SideLength;
                }
            }
        }

        /// <summary>
        /// Same pattern for CenterToSide: only a true assignment changes the mode.
        /// </summary>
        public bool IsCenterToSide
        {
            get => LengthMode == PolygonLengthMode.CenterToSide;
            set
            {
                if (value)
                {
                    LengthMode = PolygonLengthMode.CenterToSide;
                }
            }
        }

        /// <summary>
        /// Same pattern for CenterToPoint; the three getters are mutually exclusive because each
        /// compares against one enum member.
        /// </summary>
        public bool IsCenterToPoint
        {
            get => LengthMode == PolygonLengthMode.CenterToPoint;
            set
            {
                if (value)
                {
                    LengthMode = PolygonLengthMode.CenterToPoint;
                }
            }
        }

        #endregion

        #region LengthModeUpdate

        /// <summary>
        /// Like the other defaults, this is assigned in the static constructor rather than inline.
        /// </summary>
        public static readonly bool LengthModeUpdateDefault;

        public static readonly AtomicElement<bool> LengthModeUpdateElement;

        [DataMember(Name = "LengthModeUpdate")]
        private bool _lengthModeUpdate = LengthModeUpdateDefault;

        /// <summary>
        /// Plain flag with change notification; nothing else in this class reads it.
        /// </summary>
        public bool LengthModeUpdate
        {
            get => _lengthModeUpdate;
            set => Set(() => LengthModeUpdate, ref _lengthModeUpdate, value);
        }

        #endregion
    }
}

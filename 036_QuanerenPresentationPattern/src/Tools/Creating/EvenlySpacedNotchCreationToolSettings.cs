/*
 * Holds the user-editable options for the evenly spaced notch tool and describes how each one is
 * stored. Instance properties raise change notifications through the base Set. Every distance is
 * kept as text and is reformatted whenever either the text or its units change. A block of static
 * AtomicElement fields supplies both the defaults the instance fields start from and the version-1
 * mapping of each field to its XML name, reader and builder. Mode and its two boolean views share
 * the single _mode field.
 */
using System;
using System.Reflection;

using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class EvenlySpacedNotchCreationToolSettings : EditingToolSettings
    {
        /// <summary>
        /// Links these settings to the tool type they configure.
        /// </summary>
        public override Type ToolType => typeof(EvenlySpacedNotchCreationTool);

        #region -- Mode --

        /// <summary>
        /// Reads ModeDefault, which is only assigned inside the ModeElement initializer. Static
        /// initialization finishes before any instance exists, so this sees RepeatEvenlyBetween
        /// rather than the enum's zero value.
        /// </summary>
        private EvenlySpacedNotchCreationMode _mode = ModeDefault;

        public EvenlySpacedNotchCreationMode Mode
        {
            get => _mode;
            // Changing Mode through this setter goes via Set, unlike the two boolean views below,
            // which write _mode directly.
            set => Set(() => Mode, ref _mode, value);
        }

        public bool IsRepeatEvenlyBetween
        {
            get => _mode == EvenlySpacedNotchCreationMode.RepeatEvenlyBetween;
            set
            {
                // Assigning true switches _mode directly, bypassing Set, so only this property's
                // notification is raised. Assigning false leaves _mode as it is.
                if (value)
                    _mode = EvenlySpacedNotchCreationMode.RepeatEvenlyBetween;

                RaisePropertyChanged(() => IsRepeatEvenlyBetween);
            }
        }
        public bool IsRepeatStartingFrom
        {
            get => _mode == EvenlySpacedNotchCreationMode.RepeatStartingFrom;
            set
            {
                // Same rule as IsRepeatEvenlyBetween: true selects RepeatStartingFrom, while false
                // changes nothing but still raises the notification.
                if (value)
                    _mode = EvenlySpacedNotchCreationMode.RepeatStartingFrom;

                RaisePropertyChanged(() => IsRepeatStartingFrom);
            }
        }

        #endregion

        
        #region -- DistanceFromStart --

        private string _distanceFromStart = DistanceFromStartDefault;

        public string DistanceFromStart
        {
            get => _distanceFromStart;
            // Incoming text is reformatted for the current _distanceFromStartUnits before it is
            // stored, so text entered here is kept in the form the selected units call for.
            set => Set(() => DistanceFromStart, ref _distanceFromStart, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _distanceFromStartUnits));
        }
        private DistanceUnits _distanceFromStartUnits = DistanceFromStartUnitsDefault;

        public DistanceUnits DistanceFromStartUnits
        {
            get => _distanceFromStartUnits;
            set
            {
                // Units are stored first so the reformat on the next line uses the new units;
                // swapping the two calls would format the distance with the old ones.
                Set(() => DistanceFromStartUnits, ref _distanceFromStartUnits, value);
                Set(() => DistanceFromStart, ref _distanceFromStart, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(_distanceFromStart, _distanceFromStartUnits));
            }
        }
        #endregion

        #region -- DistanceFromEnd --

        private string _distanceFromEnd = DistanceFromEndDefault;
        public string DistanceFromEnd
        {
            get => _distanceFromEnd;
            // Same pattern as DistanceFromStart, using _distanceFromEndUnits.
            set => Set(() => DistanceFromEnd, ref _distanceFromEnd, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _distanceFromEndUnits));
        }
        private DistanceUnits _distanceFromEndUnits = DistanceFromEndUnitsDefault;
        public DistanceUnits DistanceFromEndUnits
        {
            get => _distanceFromEndUnits;
            set
            {
                // Order matters as for DistanceFromStartUnits: update the units, then reformat the
                // existing text.
                Set(() => DistanceFromEndUnits, ref _distanceFromEndUnits, value);
                Set(() => DistanceFromEnd, ref _distanceFromEnd, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(_distanceFromEnd, _distanceFromEndUnits));
            }
        }
        #endregion
        #region -- Count --

        /// <summary>
        /// Starts at CountDefault, which is 2, and the setter stores any value unchanged.
        /// </summary>
        private int _count = CountDefault;

        public int Count
        {
            get => _count;
            set => Set(() => Count, ref _count, value);
        }

        #endregion

        /// <summary>
        /// Declared without an initializer; the value is assigned as a side effect inside the next
        /// field's initializer. Static initializers run in textual order, so any static code that
        /// read ModeDefault before ModeElement is built would see the enum's zero value.
        /// </summary>
        public static readonly EvenlySpacedNotchCreationMode ModeDefault;
        /// <summary>
        /// Each element names a backing field, its default and a version-1 entry giving the XML
        /// constant plus the reader and builder delegates for that type. Enums use ReadAsEnum,
        /// strings use ReadAsString, and every builder passes the value through as is.
        /// </summary>
        public static readonly AtomicElement<EvenlySpacedNotchCreationMode> ModeElement = new AtomicElement<EvenlySpacedNotchCreationMode>("_mode", ModeDefault = EvenlySpacedNotchCreationMode.RepeatEvenlyBetween,
               new AtomicVersion<EvenlySpacedNotchCreationMode>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.Mode, AtomicReader.ReadAsEnum<EvenlySpacedNotchCreationMode>, AtomicBuilder.BuildAsIs<EvenlySpacedNotchCreationMode>)
               );
        public static readonly string DistanceFromStartDefault;
        /// <summary>
        /// Distance defaults are the text "0.000", not numbers, matching the string properties they
        /// seed.
        /// </summary>
        public static readonly AtomicElement<string> DistanceFromStartElement = new AtomicElement<string>("_distanceFromStart", DistanceFromStartDefault = "0.000",
            new AtomicVersion<string>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.DistanceFromStart, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>)
            );
        public static readonly DistanceUnits DistanceFromStartUnitsDefault;
        public static readonly AtomicElement<DistanceUnits> DistanceFromStartUnitsElement = new AtomicElement<DistanceUnits>("_distanceFromStartUnits", DistanceFromStartUnitsDefault = DistanceUnits.Native,
            new AtomicVersion<DistanceUnits>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.DistanceFromStartUnits, AtomicReader.ReadAsEnum<DistanceUnits>, AtomicBuilder.BuildAsIs<DistanceUnits>)
            );
        public static readonly string DistanceFromEndDefault;
        public static readonly AtomicElement<string> DistanceFromEndElement = new AtomicElement<string>("_distanceFromEnd", DistanceFromEndDefault = "0.000",
            new AtomicVersion<string>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.DistanceFromEnd, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>)
            );
        public static readonly DistanceUnits DistanceFromEndUnitsDefault;
        public static readonly AtomicElement<DistanceUnits> DistanceFromEndUnitsElement = new AtomicElement<DistanceUnits>("_distanceFromEndUnits", DistanceFromEndUnitsDefault = DistanceUnits.Native,
            new AtomicVersion<DistanceUnits>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.DistanceFromEndUnits, AtomicReader.ReadAsEnum<DistanceUnits>, AtomicBuilder.BuildAsIs<DistanceUnits>)
            );
        public static readonly int CountDefault;
        public static readonly AtomicElement<int> CountElement = new AtomicElement<int>("_count", CountDefault = 2,
            new AtomicVersion<int>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.Count, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>)
            );
        /// <summary>
        /// From, IsBothDirections, Position and Every follow the same default-and-element pattern.
        /// Their instance fields are declared below these statics but still read the assigned
        /// defaults, because all static initialization completes before instance construction.
        /// </summary>
        public static readonly Placement FromDefault;
        public static readonly AtomicElement<Placement> FromElement = new AtomicElement<Placement>("_from", FromDefault = Placement.Start,
            new AtomicVersion<Placement>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.From, AtomicReader.ReadAsEnum<Placement>, AtomicBuilder.BuildAsIs<Placement>)
            );
        public static readonly bool IsBothDirectionsDefault;
        public static readonly AtomicElement<bool> IsBothDirectionsElement = new AtomicElement<bool>("_isBothDirections", IsBothDirectionsDefault = false,
            new AtomicVersion<bool>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.IsBothDirections, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>)
            );
        public static readonly string PositionDefault;
        public static readonly AtomicElement<string> PositionElement = new AtomicElement<string>("_position", PositionDefault = "0.000",
            new AtomicVersion<string>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.Position, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>)
            );
        public static readonly DistanceUnits PositionUnitsDefault;
        public static readonly AtomicElement<DistanceUnits> PositionUnitsElement = new AtomicElement<DistanceUnits>("_positionUnits", PositionUnitsDefault = DistanceUnits.Native,
            new AtomicVersion<DistanceUnits>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.PositionUnits, AtomicReader.ReadAsEnum<DistanceUnits>, AtomicBuilder.BuildAsIs<DistanceUnits>)
            );
        public static readonly string EveryDefault;
        public static readonly AtomicElement<string> EveryElement = new AtomicElement<string>("_every", EveryDefault = "0.000",
            new AtomicVersion<string>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.Every, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>)
            );
        public static readonly DistanceUnits EveryUnitsDefault;
        public static readonly AtomicElement<DistanceUnits> EveryUnitsElement = new AtomicElement<DistanceUnits>("_everyUnits", EveryUnitsDefault = DistanceUnits.Native,
            new AtomicVersion<DistanceUnits>(1, EvenlySpacedNotchCreationToolSettingsXml.Constants.V0001.EveryUnits, AtomicReader.ReadAsEnum<DistanceUnits>, AtomicBuilder.BuildAsIs<DistanceUnits>)
            );

        /// <summary>
        /// From has no unit or formatting step; it is stored as given.
        /// </summary>
        private Placement _from = FromDefault;
        public Placement From
        {
            get => _from;
            set => Set(() => From, ref _from, value);
        }

        #region -- IsBothDirections --

        private bool _isBothDirections = IsBothDirectionsDefault;

        public bool IsBothDirections
        {
            get => _isBothDirections;
            set => Set(() => IsBothDirections, ref _isBothDirections, value);
        }
        #endregion
        #region -- Position --

        private string _position = PositionDefault;

        public string Position
        {
            get => _position;
            // Reformatted with the current _positionUnits, like the other distances.
            set => Set(() => Position, ref _position, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _positionUnits));
        }

        private DistanceUnits _positionUnits = PositionUnitsDefault;

        public DistanceUnits PositionUnits
        {
            get => _positionUnits;
            set
            {
                // Units first, then _position is reformatted with them.
                Set(() => PositionUnits, ref _positionUnits, value);
                Set(() => Position, ref _position, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(_position, _positionUnits));
            }
        }

        #endregion
        #region -- Every --

        private string _every = EveryDefault;

        public string Every
        {
            get => _every;
            // Every follows the same text-plus-units rule as Position.
            set => Set(() => Every, ref _every, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _everyUnits));
        }

        private DistanceUnits _everyUnits = EveryUnitsDefault;

        public DistanceUnits EveryUnits
        {
            get => _everyUnits;
            set
            {
                // Again the units are set before the stored text is reformatted.
                Set(() => EveryUnits, ref _everyUnits, value);
                Set(() => Every, ref _every, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(_every, _everyUnits));
            }
        }

        #endregion
    }
}

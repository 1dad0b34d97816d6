/*
 * Places a series of evenly spaced notches on the single selected continuous entity, in one of two
 * modes: a fixed count between a start offset and an end offset, or a repeat at a fixed interval
 * from a position measured from the start, middle or end. Each property setter stores its value
 * and calls RebuildVisualPreview, which runs GetNotches, then GetDistances, then the mode-specific
 * distance generators. It draws the resulting notches and sets the warning visibilities that
 * CanAccept checks. Accept rebuilds the same notch list and replaces the entity with a copy that
 * carries them, while RemoveAll and the mouse-up profiles take existing notches off. The
 * constructor copies saved settings into fields and Cleanup writes them back, so edits survive
 * from one use of the tool to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Tools.Guides;
using GalaSoft.MvvmLight.CommandWpf;
using DistanceUnits = Quaneren.Core.Entities.Notches.DistanceUnits;
using SharpDX;
using System.Reflection;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Position = Quaneren.Core.Entities.Notches.Position;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public sealed class EvenlySpacedNotchCreationTool : NotchCreationTool
    {
        /// <summary>
        /// Mirrors the labels setting; RebuildVisualPreview passes it into the preview parameter,
        /// and Cleanup writes it back to Settings.
        /// </summary>
        private bool _isLabelsVisible;
        /// <summary>
        /// Chooses which group of fields drives GetDistances: the start/end/count fields for
        /// RepeatEvenlyBetween, or the from/position/every fields for RepeatStartingFrom.
        /// </summary>
        private EvenlySpacedNotchCreationMode _mode;
        /// <summary>
        /// Distances are kept as the entered text, reformatted for their units on set, and parsed
        /// with the current culture only when notches are computed. Text that fails to parse counts
        /// as zero.
        /// </summary>
        private string _distanceFromStart;
        private DistanceUnits _distanceFromStartUnits;
        private string _distanceFromEnd;
        private DistanceUnits _distanceFromEndUnits;
        private int _notchCount;
        /// <summary>
        /// Start, Middle or End: the reference point that Position is measured from in
        /// RepeatStartingFrom mode.
        /// </summary>
        private Placement _from;
        private bool _isBothDirections;
        private string _position;
        private DistanceUnits _positionUnits;
        private string _every;
        private DistanceUnits _everyUnits;
        private RelayCommand _removeAllCommand;
        /// <summary>
        /// Set only by RebuildVisualPreview. Visible means the selected entity gives no notches at
        /// all in the current mode, and while either warning is Visible, CanAccept returns false.
        /// </summary>
        private Visibility _repeatEvenlyWarningVisibility = Visibility.Collapsed;
        private Visibility _repeatStartingFromWarningVisibility = Visibility.Collapsed;

        public EvenlySpacedNotchCreationTool(IEditor editor)
            : base(
                editor,
                "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/notches?section=evenly-spaced-notches",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DimUnusableEntityTypes)
        {
            // Left-button releases, with or without modifier keys, are routed to RemoveNotches;
            // see RemoveNotchesProfiles.
            ProfileManager.AddProfiles(RemoveNotchesProfiles, RemoveNotches);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            SelectionAssistant.ClosestInteractivePointChanged += SelectionAssistant_ClosestInteractivePointChanged;

            // Limits selection to one entity and sets the remove cursor for the marquee; Cleanup
            // undoes both.
            SelectionCenterPoint.IsEnabled = false;
            MaximumSelectionCount = 1;
            MarqueeCursorOverride = GetCursor(NormalGuideTool.RemoveGuideCursorName);

            InstallAction(new CutEntities(editor));
            InstallAction(new CopyEntities(editor));
            InstallAction(new PasteEntities(editor));
            InstallAction(new ClearPseudoClipboard(editor));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // The fields must be filled from the saved settings before RebuildVisualPreview at the
            // end of the constructor, because the preview reads them.
            EvenlySpacedSettings = GetSettings<EvenlySpacedNotchCreationToolSettings>();
            _mode = EvenlySpacedSettings.Mode;
            _distanceFromStart = EvenlySpacedSettings.DistanceFromStart;
            _distanceFromStartUnits = EvenlySpacedSettings.DistanceFromStartUnits;
            _distanceFromEnd = EvenlySpacedSettings.DistanceFromEnd;
            _distanceFromEndUnits = EvenlySpacedSettings.DistanceFromEndUnits;
            _notchCount = EvenlySpacedSettings.Count;
            _from = EvenlySpacedSettings.From;
            _isBothDirections = EvenlySpacedSettings.IsBothDirections;
            _position = EvenlySpacedSettings.Position;
            _positionUnits = EvenlySpacedSettings.PositionUnits;
            _every = EvenlySpacedSettings.Every;
            _everyUnits = EvenlySpacedSettings.EveryUnits;
            _isLabelsVisible = Settings.IsLabelsVisible;

            RebuildVisualPreview();
        }

        /// <summary>
        /// Reverses the constructor's changes. It lifts the selection limit to Int32.MaxValue,
        /// detaches the hover handler and copies every field back into the settings objects before
        /// the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            MarqueeCursorOverride = null;
            MaximumSelectionCount = Int32.MaxValue;
            SelectionAssistant.ClosestInteractivePointChanged -= SelectionAssistant_ClosestInteractivePointChanged;

            EvenlySpacedSettings.Mode = _mode;
            EvenlySpacedSettings.DistanceFromStart = _distanceFromStart;
            EvenlySpacedSettings.DistanceFromStartUnits = _distanceFromStartUnits;
            EvenlySpacedSettings.DistanceFromEnd = _distanceFromEnd;
            EvenlySpacedSettings.DistanceFromEndUnits = _distanceFromEndUnits;
            EvenlySpacedSettings.Count = _notchCount;
            EvenlySpacedSettings.From = _from;
            EvenlySpacedSettings.IsBothDirections = _isBothDirections;
            EvenlySpacedSettings.Position = _position;
            EvenlySpacedSettings.PositionUnits = _positionUnits;
            EvenlySpacedSettings.Every = _every;
            EvenlySpacedSettings.EveryUnits = _everyUnits;
            Settings.IsLabelsVisible = _isLabelsVisible;

            base.Cleanup();
        }

        public override String Name { get { return Resources.EvenlySpacedNotchesTool; } }
        public override String Description { get { return Resources.EvenlySpacedNotchesToolDescription; } }
        public override string ImageName { get { return "NotchMultiple"; } }

        /// <summary>
        /// Saved settings for this tool. They are read once in the constructor and written once in
        /// Cleanup; between those calls, only the private fields change.
        /// </summary>
        public EvenlySpacedNotchCreationToolSettings EvenlySpacedSettings { get; }

        /// <summary>
        /// This tool keeps per-field units (DistanceFromStartUnits, PositionUnits and so on), so
        /// the shared units selector is hidden.
        /// </summary>
        public override Visibility SelectedDistanceUnitsVisibility { get { return Visibility.Collapsed; } }

        /// <summary>
        /// Toggling labels only changes how the preview is drawn, so the preview is rebuilt right
        /// away.
        /// </summary>
        public bool IsLabelsVisible
        {
            get { return _isLabelsVisible; }
            set
            {
                Set(() => IsLabelsVisible, ref _isLabelsVisible, value);
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// The first selected ContinuousEntity, or null when none is selected. Because the
        /// constructor sets MaximumSelectionCount to 1, all the notch logic works on this one
        /// entity.
        /// </summary>
        public ContinuousEntity SelectedEntity
        {
            get { return GetSelectedEntities<ContinuousEntity>().FirstOrDefault(); }
        }

        /// <summary>
        /// Arc length of the selected entity, or 0 with no selection. GetNotches uses it for
        /// placement and for converting to notch distances.
        /// </summary>
        public Double ElementLength
        {
            get { return SelectedEntity?.GetArcLength() ?? 0; }
        }

        /// <summary>
        /// Acts as one half of a radio pair with IsRepeatStartingFrom. Setting true switches the
        /// mode and rebuilds the preview; setting false leaves the mode alone but still raises the
        /// change, so the binding reads back the real state.
        /// </summary>
        public bool IsRepeatEvenlyBetween
        {
            get { return _mode == EvenlySpacedNotchCreationMode.RepeatEvenlyBetween; }
            set
            {
                if (value)
                {
                    _mode = EvenlySpacedNotchCreationMode.RepeatEvenlyBetween;
                    RebuildVisualPreview();
                }

                RaisePropertyChanged(() => IsRepeatEvenlyBetween);
            }
        }

        /// <summary>
        /// Counterpart of IsRepeatEvenlyBetween. Only a true value changes _mode, so the two flags
        /// can never both be true.
        /// </summary>
        public bool IsRepeatStartingFrom
        {
            get { return _mode == EvenlySpacedNotchCreationMode.RepeatStartingFrom; }
            set
            {
                if (value)
                {
                    _mode = EvenlySpacedNotchCreationMode.RepeatStartingFrom;
                    RebuildVisualPreview();
                }

                RaisePropertyChanged(() => IsRepeatStartingFrom);
            }
        }

        public Visibility RepeatEvenlyWarningVisibility
        {
            get { return _repeatEvenlyWarningVisibility; }
            set { Set(() => RepeatEvenlyWarningVisibility, ref _repeatEvenlyWarningVisibility, value); }
        }

        public Visibility RepeatStartingFromWarningVisibility
        {
            get { return _repeatStartingFromWarningVisibility; }
            set { Set(() => RepeatStartingFromWarningVisibility, ref _repeatStartingFromWarningVisibility, value); }
        }

        /// <summary>
        /// The entered text is normalised for the current units before it is stored, then the
        /// preview is rebuilt from the new value.
        /// </summary>
        public String DistanceFromStart
        {
            get { return _distanceFromStart; }
            set
            {
                Set(() => DistanceFromStart, ref _distanceFromStart, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _distanceFromStartUnits));
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Changing units converts the existing distance text as well, so the notch stays at the
        /// same spot when possible. The conversion uses the selected entity's length to go between
        /// native and percentage values.
        /// </summary>
        public DistanceUnits DistanceFromStartUnits
        {
            get { return _distanceFromStartUnits; }
            set
            {
                // The old units must be captured before Set overwrites the field, because
                // GetReformattedDistance converts from the old units to the new ones.
                var oldValue = _distanceFromStartUnits;
                Set(() => DistanceFromStartUnits, ref _distanceFromStartUnits, value);

                Set(() => DistanceFromStart, ref _distanceFromStart, DistanceUnitsUtilities.GetReformattedDistance(_distanceFromStart, oldValue, _distanceFromStartUnits, SelectedEntity));
                // The tooltip depends on the units, so its binding is told to refresh.
                RaisePropertyChanged(() => DistanceFromStartUnitsToolTip);
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Any units other than Native are shown as percent; Native shows the current length-units
        /// tooltip.
        /// </summary>
        public String DistanceFromStartUnitsToolTip
        {
            get { return _distanceFromStartUnits != DistanceUnits.Native ? Resources.Percent : SettingsSource.LengthUnitsToolTip; }
        }

        /// <summary>
        /// Same pattern as DistanceFromStart, used for the end offset in RepeatEvenlyBetween mode.
        /// </summary>
        public String DistanceFromEnd
        {
            get { return _distanceFromEnd; }
            set
            {
                Set(() => DistanceFromEnd, ref _distanceFromEnd, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _distanceFromEndUnits));
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Same conversion sequence as DistanceFromStartUnits: capture old units, store new units,
        /// convert the text, refresh the tooltip, rebuild.
        /// </summary>
        public DistanceUnits DistanceFromEndUnits
        {
            get { return _distanceFromEndUnits; }
            set
            {
                var oldValue = _distanceFromEndUnits;
                Set(() => DistanceFromEndUnits, ref _distanceFromEndUnits, value);

                Set(() => DistanceFromEnd, ref _distanceFromEnd, DistanceUnitsUtilities.GetReformattedDistance(_distanceFromEnd, oldValue, _distanceFromEndUnits, SelectedEntity));
                RaisePropertyChanged(() => DistanceFromEndUnitsToolTip);
                RebuildVisualPreview();
            }
        }

        public String DistanceFromEndUnitsToolTip
        {
            get { return _distanceFromEndUnits != DistanceUnits.Native ? Resources.Percent : SettingsSource.LengthUnitsToolTip; }
        }

        /// <summary>
        /// Number of notches requested in RepeatEvenlyBetween mode; it is passed unchanged to
        /// ContinuousEntity.GetEvenlySpacedDistances.
        /// </summary>
        public Int32 NotchCount
        {
            get { return _notchCount; }
            set
            {
                Set(() => NotchCount, ref _notchCount, value);
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// BothDirectionsVisibility is computed from From, so its binding is refreshed along with
        /// the preview.
        /// </summary>
        public Placement From
        {
            get { return _from; }
            set
            {
                Set(() => From, ref _from, value);
                RaisePropertyChanged(() => BothDirectionsVisibility);
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Read only by GetRepeatingDistancesFromMiddle, where it adds a second run of notches
        /// going back toward the start.
        /// </summary>
        public Boolean IsBothDirections
        {
            get { return _isBothDirections; }
            set
            {
                Set(() => IsBothDirections, ref _isBothDirections, value);
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Shown only for Middle, the one placement where IsBothDirections has any effect.
        /// </summary>
        public Visibility BothDirectionsVisibility
        {
            get { return GetVisibility(_from == Placement.Middle); }
        }

        /// <summary>
        /// In RepeatStartingFrom mode this is the first notch's offset from the chosen placement;
        /// for Middle it may be negative.
        /// </summary>
        public String Position
        {
            get { return _position; }
            set
            {
                Set(() => Position, ref _position, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _positionUnits));
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Same conversion sequence as the other units setters, applied to Position.
        /// </summary>
        public DistanceUnits PositionUnits
        {
            get { return _positionUnits; }
            set
            {
                var oldValue = _positionUnits;
                Set(() => PositionUnits, ref _positionUnits, value);

                Set(() => Position, ref _position, DistanceUnitsUtilities.GetReformattedDistance(_position, oldValue, _positionUnits, SelectedEntity));
                RaisePropertyChanged(() => PositionUnitsToolTip);
                RebuildVisualPreview();
            }
        }

        public String PositionUnitsToolTip
        {
            get { return _positionUnits != DistanceUnits.Native ? Resources.Percent : SettingsSource.LengthUnitsToolTip; }
        }

        /// <summary>
        /// Interval between repeated notches. A value that parses to zero gives a single notch at
        /// Position instead of a series.
        /// </summary>
        public String Every
        {
            get { return _every; }
            set
            {
                Set(() => Every, ref _every, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, _everyUnits));
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Same conversion sequence as the other units setters, applied to Every.
        /// </summary>
        public DistanceUnits EveryUnits
        {
            get { return _everyUnits; }
            set
            {
                var oldValue = _everyUnits;
                Set(() => EveryUnits, ref _everyUnits, value);

                Set(() => Every, ref _every, DistanceUnitsUtilities.GetReformattedDistance(_every, oldValue, _everyUnits, SelectedEntity));
                RaisePropertyChanged(() => EveryUnitsToolTip);
                RebuildVisualPreview();
            }
        }

        public String EveryUnitsToolTip
        {
            get { return _everyUnits != DistanceUnits.Native ? Resources.Percent : SettingsSource.LengthUnitsToolTip; }
        }

        /// <summary>
        /// Passes the current mode to the base Focus overload, so focus lands on the fields that
        /// belong to that mode.
        /// </summary>
        public override void Focus()
        {
            base.Focus(_mode);
        }

        /// <summary>
        /// Selection runs in detection-only mode and also detects NotchPoint interactive points, so
        /// hovering an existing notch shows the remove cursor and raises
        /// ClosestInteractivePointChanged.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                FilterFunction = IsEntityTypeUsable,
                DetectInteractivePoints = true,
                DetectInteractivePointTypes = new[] { typeof(NotchPoint) },
                InteractivePointCursorOverride = GetCursor(NormalGuideTool.RemoveGuideCursorName)
            };
        }

        /// <summary>
        /// Draws a one-point preview at the hovered notch, using a translation matrix built from
        /// its position. When the closest point is not a NotchPoint, it passes null instead.
        /// </summary>
        private void SelectionAssistant_ClosestInteractivePointChanged(object sender, EventArgs e)
        {
            var p = SelectionAssistant.ClosestInteractivePoint as NotchPoint;
            ShowPointPreview(p != null ? new[] { SharpDX.Matrix3x2.Translation(p.Position.ToVector2()) }.ToList() : null);
        }

        /// <summary>
        /// A new selection changes ElementLength, whether Accept and RemoveAll are enabled, and the
        /// candidate notches, so all of them are refreshed.
        /// </summary>
        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => ElementLength);
            AcceptCommand.RaiseCanExecuteChanged();
            RemoveAllCommand.RaiseCanExecuteChanged();

            RebuildVisualPreview();
        }

        /// <summary>
        /// Splits the length into thirds: under one third is Start, two thirds or more is End, and
        /// anything between is Middle. For a length of 90: distance 20 gives Start, 30 gives Middle
        /// and 60 gives End. A zero length puts distance 0 at End.
        /// </summary>
        public static Placement GetPlacement(Double elementLength, Double distance)
        {
            var threshold = elementLength / 3;
            if (threshold > distance)
                return Placement.Start;

            if (distance >= threshold * 2)
                return Placement.End;

            return Placement.Middle;
        }

        /// <summary>
        /// Native text is parsed as a number in the user's length units and converted with
        /// ToNative. Percentage text is returned as parsed, on a 0–100 scale. Text that fails to
        /// parse gives 0, and any other units throw.
        /// </summary>
        private static Double ParseDistanceString(String distance, DistanceUnits units)
        {
            switch (units)
            {
                case DistanceUnits.Native:
                    Double nativeValue;
                    if (!Double.TryParse(distance, NumberStyles.Any, CultureInfo.CurrentCulture, out nativeValue))
                        return 0;

                    return LengthUnitsConverter.CurrentConverter.ToNative(nativeValue);
                case DistanceUnits.Percentage:
                    Double percentageValue;
                    if (!Double.TryParse(distance, NumberStyles.Any, CultureInfo.CurrentCulture, out percentageValue))
                        return 0;

                    return percentageValue;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// For example, 25 percent of a length of 80 gives 20.
        /// </summary>
        private static Double ConvertPercentageToNative(Double value, Double length)
        {
            return value / 100.0 * length;
        }

        /// <summary>
        /// Ordinary double division: a zero length gives infinity or NaN rather than throwing.
        /// </summary>
        private static Double ConvertNativeToPercentage(Double value, Double length)
        {
            return value / length * 100.0;
        }

        /// <summary>
        /// Returns a native distance in both cases; a percentage is first parsed and then scaled by
        /// the length.
        /// </summary>
        private static Double GetNativeDistanceFrom(String distance, DistanceUnits units, Double length)
        {
            switch (units)
            {
                case DistanceUnits.Native:
                    return ParseDistanceString(distance, units);
                case DistanceUnits.Percentage:
                    return ConvertPercentageToNative(ParseDistanceString(distance, units), length);
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Turns the interval text into native units whichever units it was entered in. As in
        /// ParseDistanceString, text that fails to parse gives 0.
        /// </summary>
        private static Double GetEveryInNative(String everyString, DistanceUnits everyUnits, Double length)
        {
            switch (everyUnits)
            {
                case DistanceUnits.Native:
                    Double nativeValue;
                    if (!Double.TryParse(everyString, NumberStyles.Any, CultureInfo.CurrentCulture, out nativeValue))
                        return 0;

                    return LengthUnitsConverter.CurrentConverter.ToNative(nativeValue);
                case DistanceUnits.Percentage:
                    Double percentageValue;
                    if (!Double.TryParse(everyString, NumberStyles.Any, CultureInfo.CurrentCulture, out percentageValue))
                        return 0;

                    return ConvertPercentageToNative(percentageValue, length);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Turns the interval into a percentage of the length. Native text goes through ToNative
        /// first, so an interval of 10 native units on a length of 200 gives 5.
        /// </summary>
        private static Double GetEveryInPercentage(String everyString, DistanceUnits everyUnits, Double length)
        {
            switch (everyUnits)
            {
                case DistanceUnits.Native:
                    Double nativeValue;
                    if (!Double.TryParse(everyString, NumberStyles.Any, CultureInfo.CurrentCulture, out nativeValue))
                        return 0;

                    return ConvertNativeToPercentage(LengthUnitsConverter.CurrentConverter.ToNative(nativeValue), length);
                case DistanceUnits.Percentage:
                    Double percentageValue;
                    if (!Double.TryParse(everyString, NumberStyles.Any, CultureInfo.CurrentCulture, out percentageValue))
                        return 0;

                    return percentageValue;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Works in the units of Position. Native positions and steps are compared with the length;
        /// percentage ones are compared with 0–100 and converted to native only as each distance is
        /// yielded. A position outside the range yields nothing.
        /// </summary>
        private static IEnumerable<Double> GetRepeatingDistancesFromStart(EvenlySpacedNotchProperties properties)
        {
            var positionNative = ParseDistanceString(properties.PositionString, properties.PositionUnits);
            Double everyNative;
            switch (properties.PositionUnits)
            {
                case DistanceUnits.Native:
                    if (positionNative < 0 || positionNative > properties.Length)
                        yield break;

                    everyNative = GetEveryInNative(properties.EveryString, properties.EveryUnits, properties.Length);
                    // A zero interval, which includes unparsed text, gives exactly one notch at
                    // the position rather than an endless loop.
                    if (everyNative == 0)
                    {
                        yield return positionNative;
                        yield break;
                    }

                    // Steps until the value leaves 0..Length. With length 100, position 10 and
                    // every 30, this yields 10, 40, 70 and 100. A negative interval walks back
                    // toward 0 instead.
                    for (var i = positionNative; i >= 0 && i <= properties.Length; i += everyNative)
                        yield return i;

                    break;
                case DistanceUnits.Percentage:
                    if (positionNative < 0 || positionNative > 100)
                        yield break;

                    var everyPercentage = GetEveryInPercentage(properties.EveryString, properties.EveryUnits, properties.Length);
                    if (everyPercentage == 0)
                    {
                        yield return ConvertPercentageToNative(positionNative, properties.Length);
                        yield break;
                    }

                    // Same walk on the 0–100 scale. With position 20 and every 40 percent, it
                    // yields 20 and 60 percent of the length; 100 percent is not reached.
                    for (var i = positionNative; i >= 0 && i <= 100; i += everyPercentage)
                        yield return ConvertPercentageToNative(i, properties.Length);

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Position is an offset from the midpoint and may be negative, within minus half to plus
        /// half of the range. The first run walks forward from the midpoint plus the offset. With
        /// IsBothDirections, a second run walks backward.
        /// </summary>
        private static IEnumerable<Double> GetRepeatingDistancesFromMiddle(EvenlySpacedNotchProperties properties)
        {
            var positionNative = ParseDistanceString(properties.PositionString, properties.PositionUnits);
            Double everyNative;
            switch (properties.PositionUnits)
            {
                case DistanceUnits.Native:
                    var middle = properties.Length / 2;
                    if (positionNative < -middle || positionNative > middle)
                        yield break;

                    everyNative = GetEveryInNative(properties.EveryString, properties.EveryUnits, properties.Length);
                    if (everyNative == 0)
                    {
                        yield return middle + positionNative;
                        yield break;
                    }

                    // With length 100, position 0 and every 20, the forward run yields 50, 70 and
                    // 90.
                    for (var i = middle + positionNative; i >= 0 && i <= properties.Length; i += everyNative)
                        yield return i;

                    // The backward run starts one step before the starting point, so that point is
                    // not yielded twice. Continuing the example above, it adds 30 and 10.
                    if (properties.IsBothDirections)
                    {
                        everyNative = -everyNative;
                        for (var i = middle + positionNative + everyNative; i >= 0 && i <= properties.Length; i += everyNative)
                            yield return i;
                    }

                    break;
                case DistanceUnits.Percentage:
                    // In this branch, the constant named everyPercentage holds the midpoint on the
                    // 0–100 scale, and positions are range-checked against plus and minus 50.
                    const Double everyPercentage = 50;
                    if (positionNative < -everyPercentage || positionNative > everyPercentage)
                        yield break;

                    var everyPercentageCalculated = GetEveryInPercentage(properties.EveryString, properties.EveryUnits, properties.Length);
                    if (everyPercentageCalculated == 0)
                    {
                        yield return ConvertPercentageToNative(everyPercentage + positionNative, properties.Length);
                        yield break;
                    }

                    for (var i = everyPercentage + positionNative; i >= 0 && i <= 100; i += everyPercentageCalculated)
                        yield return ConvertPercentageToNative(i, properties.Length);

                    // Same two-run scheme as the native branch, carried out in percentages and
                    // converted to native as each value is yielded.
                    if (properties.IsBothDirections)
                    {
                        everyPercentageCalculated = -everyPercentageCalculated;
                        for (var i = everyPercentage + positionNative + everyPercentageCalculated; i >= 0 && i <= 100; i += everyPercentageCalculated)
                            yield return ConvertPercentageToNative(i, properties.Length);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Position is measured back from the end, so the first distance is Length minus Position
        /// and each step subtracts the interval. With length 100, position 10 and every 30, this
        /// yields 90, 60, 30 and 0.
        /// </summary>
        private static IEnumerable<Double> GetRepeatingDistancesFromEnd(EvenlySpacedNotchProperties properties)
        {
            var positionNative = ParseDistanceString(properties.PositionString, properties.PositionUnits);
            Double everyNative;
            switch (properties.PositionUnits)
            {
                case DistanceUnits.Native:
                    if (positionNative < 0 || positionNative > properties.Length)
                        yield break;

                    everyNative = GetEveryInNative(properties.EveryString, properties.EveryUnits, properties.Length);
                    if (everyNative == 0)
                    {
                        yield return properties.Length - positionNative;
                        yield break;
                    }

                    for (var i = properties.Length - positionNative; i >= 0 && i <= properties.Length; i -= everyNative)
                        yield return i;

                    break;
                case DistanceUnits.Percentage:
                    if (positionNative < 0 || positionNative > 100)
                        yield break;

                    var everyPercentage = GetEveryInPercentage(properties.EveryString, properties.EveryUnits, properties.Length);
                    if (everyPercentage == 0)
                    {
                        yield return ConvertPercentageToNative(100 - positionNative, properties.Length);
                        yield break;
                    }

                    // The same backward walk on the 0–100 scale, each step converted to a native
                    // distance as it is yielded.
                    for (var i = 100 - positionNative; i >= 0 && i <= 100; i -= everyPercentage)
                        yield return ConvertPercentageToNative(i, properties.Length);

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Chooses the generator that matches the From placement; any other value throws.
        /// </summary>
        private static IEnumerable<Double> GetRepeatingDistancesFromPlacement(EvenlySpacedNotchProperties properties)
        {
            switch (properties.From)
            {
                case Placement.Start:
                    return GetRepeatingDistancesFromStart(properties);
                case Placement.Middle:
                    return GetRepeatingDistancesFromMiddle(properties);
                case Placement.End:
                    return GetRepeatingDistancesFromEnd(properties);
                default:
                    throw new ArgumentOutOfRangeException(nameof(properties.From));
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="Double"/> representing the distance from the start of <paramref name="entity"/> to notches as defined
        /// by <paramref name="properties"/>. Note that these notches are "evenly spaced" as in they are to be generated evenly along the entire
        /// <paramref name="entity"/>.
        /// </summary>
        public static IEnumerable<Double> GetDistances(ContinuousEntity entity, EvenlySpacedNotchProperties properties)
        {
            switch (properties.Mode)
            {
                case EvenlySpacedNotchCreationMode.RepeatEvenlyBetween:
                    // Count mode hands all spacing to ContinuousEntity.GetEvenlySpacedDistances,
                    // passing the closed-shape flag and both offsets already converted to native
                    // distances.
                    return ContinuousEntity.GetEvenlySpacedDistances(
                        properties.IsStartAndEndSame,
                        properties.Length,
                        properties.Count,
                        GetNativeDistanceFrom(properties.DistanceFromStart, properties.DistanceFromStartUnits, properties.Length),
                        GetNativeDistanceFrom(properties.DistanceFromEnd, properties.DistanceFromEndUnits, properties.Length));
                case EvenlySpacedNotchCreationMode.RepeatStartingFrom:
                    // The generator output is materialised so that its Count can size the trimming
                    // below.
                    var list = GetRepeatingDistancesFromPlacement(properties).ToList();
                    switch (entity)
                    {
                        // For circles and ellipses the last distance is dropped, so a run such as
                        // 0, 25, 50, 75 and 100 percent keeps 0 through 75. An empty list gives
                        // Take(-1), which yields nothing.
                        case CircleEntity _:
                        case EllipseEntity _:
                            return list.Take(list.Count - 1);
                        case RectangleEntity _:
                            // For rectangles the first and last distances are dropped, along with
                            // any distance exactly equal to half the length. Except also removes
                            // duplicates, and lists with fewer than two items yield nothing.
                            return list.Skip(1).Take(list.Count - 2).Except(new[] { properties.Length / 2 });
                        default:
                            return list;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Lazy: each enumeration rebuilds the property snapshot from the current fields and
        /// recomputes every notch. RebuildVisualPreview and Accept therefore always see the current
        /// settings.
        /// </summary>
        private IEnumerable<Notch> GetNotches(bool isSkippingExisting = true)
        {
            var entity = SelectedEntity;
            if (entity == null)
                yield break;

            var layer = EditingSource.ToolMap.GetLayer(SelectedTool);
            // Template notch on the layer mapped to the current tool; every generated notch is a
            // copy with only its position changed.
            var notch = Notch.WithLayer(layer);
            var properties = new EvenlySpacedNotchProperties(
                entity.GetArcLength(),
                ContinuousEntity.AreStartAndEndPointSame(entity),
                _mode,
                _notchCount,
                _distanceFromStart,
                _distanceFromStartUnits,
                _distanceFromEnd,
                _distanceFromEndUnits,
                _from,
                _isBothDirections,
                _position,
                _positionUnits,
                _every,
                _everyUnits);
            var distances = GetDistances(entity, properties);
            foreach (var distance in distances)
            {
                // In repeat mode, each notch keeps the placement the user picked. In count mode,
                // the placement comes from the thirds rule in GetPlacement; for example, a
                // distance of 70 on a length of 90 is placed from the End.
                var placement = _mode == EvenlySpacedNotchCreationMode.RepeatStartingFrom ? _from : GetPlacement(ElementLength, distance);
                var n = notch.WithPosition(new Position(ContinuousEntity.ConvertToNotchDistance(placement, notch.Position.DistanceUnits, ElementLength, distance), placement, notch.Position.DistanceUnits, notch.Position.Side, ElementLength));
                var startDistance = entity.GetDistanceFromStart(n);
                // A candidate within 0.0195 of an existing notch's distance from start is skipped,
                // so accepting twice does not stack duplicate notches. Passing false turns this
                // check off.
                if (isSkippingExisting && entity.DynamicEntities.OfType<Notch>().Select(existing => entity.GetDistanceFromStart(existing)).Any(d => Math.Abs(d - startDistance) < 0.0195))
                    continue;

                yield return n;
            }
        }

        protected override void RebuildVisualPreview()
        {
            var notches = GetNotches().ToList();
            // With no candidates, an empty parameter is sent, so the canvas is still asked to
            // redraw.
            var parameter = notches.Any()
                ? new RebuildNotchPreviewParameter(Canvas, Brushes, new[] { new NotchBundle(SelectedEntity, notches) }, EditingSource.ToolMap, EditingSource.SettingsSource, DefaultFontFamily, DefaultFontSize, DefaultFontPadding, _isLabelsVisible, _mode == EvenlySpacedNotchCreationMode.RepeatStartingFrom)
                : new RebuildNotchPreviewParameter();
            // Notches already on the entity count as fitting, so the warning stays hidden after an
            // Accept.
            var isNotFitting = SelectedEntity != null && !notches.Any() && !GetNotches(false).Any();
            // Only the warning for the active mode can be Visible; the other is always collapsed.
            // CanAccept relies on this.
            switch (_mode)
            {
                case EvenlySpacedNotchCreationMode.RepeatEvenlyBetween:
                    RepeatEvenlyWarningVisibility = isNotFitting ? Visibility.Visible : Visibility.Collapsed;
                    RepeatStartingFromWarningVisibility = Visibility.Collapsed;
                    break;
                case EvenlySpacedNotchCreationMode.RepeatStartingFrom:
                    RepeatStartingFromWarningVisibility = isNotFitting ? Visibility.Visible : Visibility.Collapsed;
                    RepeatEvenlyWarningVisibility = Visibility.Collapsed;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The preview request is made last, after the warning visibilities have been updated.
            Canvas.RequestChanges(parameter);
        }

        /// <summary>
        /// Recomputes the notches rather than reusing the preview. It returns early when CanAccept
        /// fails or when every candidate matches an existing notch, so nothing is replaced in that
        /// case.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
                return;

            var notches = GetNotches().ToArray();
            if (!notches.Any())
                return;

            var entityWithNotches = GetEntityWithNotches(SelectedEntity, notches);
            // The report records the inputs of the active mode only: start/end offsets and count,
            // or position and interval.
            var report = _mode == EvenlySpacedNotchCreationMode.RepeatEvenlyBetween
                ? new EvenlySpacedNotchCreationToolReport(SelectedEntity,
                    Notch,
                    EditingSource.SettingsSource.LengthUnitsLabel,
                    _distanceFromStart,
                    _distanceFromStartUnits,
                    _distanceFromEnd,
                    _distanceFromEndUnits,
                    _notchCount)
                : new EvenlySpacedNotchCreationToolReport(SelectedEntity,
                    Notch,
                    EditingSource.SettingsSource.LengthUnitsLabel,
                    _position,
                    _positionUnits,
                    _every,
                    _everyUnits);
            // The entity is swapped for a copy with the new notches in a single replacement,
            // together with the report built above.
            ReplaceEntity(SelectedEntity, entityWithNotches, report);
        }

        /// <summary>
        /// The warning values come from the last RebuildVisualPreview, so Accept depends on the
        /// preview having been rebuilt after the latest change.
        /// </summary>
        protected override Boolean CanAccept()
        {
            return View != null
                && SelectedEntity != null
                && RepeatEvenlyWarningVisibility == Visibility.Collapsed
                && RepeatStartingFromWarningVisibility == Visibility.Collapsed;
        }

        /// <summary>
        /// Takes every notch off the selected entity in one replacement, and the report lists all
        /// the removed notches.
        /// </summary>
        private void RemoveAll()
        {
            if (!CanRemoveAll())
                return;

            var notches = SelectedEntity.DynamicEntities.OfType<Notch>().ToArray();
            var entityWithNotches = GetEntityWithoutNotches(SelectedEntity, notches);
            var report = new RemoveNotchesReport(SelectedEntity, notches);
            ReplaceEntity(SelectedEntity, entityWithNotches, report);
        }

        /// <summary>
        /// True only when the selected entity has at least one Notch; with no selection, the
        /// null-conditional makes this false.
        /// </summary>
        private Boolean CanRemoveAll()
        {
            return SelectedEntity?.DynamicEntities.Any(d => d is Notch) == true;
        }

        /// <summary>
        /// Created on first use; Editor_SelectedChanged re-queries CanRemoveAll through it.
        /// </summary>
        public RelayCommand RemoveAllCommand
        {
            get { return _removeAllCommand ?? (_removeAllCommand = new RelayCommand(RemoveAll, CanRemoveAll)); }
        }

        /// <summary>
        /// On the release that ends a marquee drag, collects the notch points of every interactive
        /// visual inside the dragged box, grouped by owning entity, and removes them. Otherwise it
        /// removes the single notch under the pointer on the selected entity, if there is one.
        /// </summary>
        private void RemoveNotches(ProfileData data)
        {
            if (CurrentState is MarqueeSelecting state)
            {
                // The marquee's start point is converted into canvas coordinates, so it can be
                // compared with the tracked canvas point where the drag ends.
                var canvasMarqueeStart = Canvas.Viewer.GetCanvasPoint(state.ClickPoint.ToVector2());
                var canvasMarqueeEnd = InputEventManager.TrackedCanvasPoint;
                var bounds = new RectangularBounds(canvasMarqueeStart.ToPoint2d(), canvasMarqueeEnd.ToPoint2d());

                var notches = EntityVisuals.Interactive.SelectMany(e => EntityVisuals[e].NotchPoints).Where(p => bounds.Contains(p.Position)).GroupBy(p => p.ParentVisual.Entity).ToList();
                // If the grouped removal reports false, the tool returns to idle. The marquee is
                // hidden and mouse capture released in either case.
                if (!RemoveNotches(state, notches))
                    Idle();

                SelectionMarquee.Hide();
                ReleaseMouseCapture();
                return;
            }

            var notchPoint = DetectNotchPointHover(SelectedEntity);
            if (notchPoint == null)
                return;

            var entityWithoutNotches = GetEntityWithoutNotches(SelectedEntity, new[] { notchPoint.Notch });
            var report = new SingleNotchCreationToolReport(SelectedEntity, notchPoint.Notch, NotchCreationToolAction.Removed);
            ReplaceEntity(SelectedEntity, entityWithoutNotches, report);
        }

        /// <summary>
        /// Four profiles for a left-button release: one with no modifier, and three that cover
        /// modifier key states One, Two and Three over the Shift, Ctrl and Alt keys. All four call
        /// RemoveNotches.
        /// </summary>
        public IEnumerable<Profile> RemoveNotchesProfiles
        {
            get
            {
                yield return new MouseProfile(nameof(RemoveNotches), MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile(nameof(RemoveNotches), MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.One);
                yield return new ModifierMouseProfile(nameof(RemoveNotches), MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Two);
                yield return new ModifierMouseProfile(nameof(RemoveNotches), MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift, Key.LeftCtrl, Key.RightCtrl, Key.LeftAlt, Key.RightAlt }, Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// Status-bar hints for the left mouse button, Tab and Esc, in that order.
        /// </summary>
        protected override IEnumerable<Object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Quaneren.Presentation.Pattern.Properties.Resources.EvenlySpacedNotchCreationToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Quaneren.Presentation.Pattern.Properties.Resources.ActivateSelectorHelpText);
        }
    }
}

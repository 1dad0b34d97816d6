/*
 * View model for one notch on a continuous entity, shown as a row in a notch property list.
 * Getters read from the immutable Notch and convert its distance between start, middle and end
 * anchors, measured against a length that depends on the distance units. Every edit builds a new
 * Position and calls Notch.WithPosition. The new notch goes to PatternManager.Replace inside one
 * undo step. Two static callbacks then rebuild the entity's notch list and swap the visual in the
 * host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Quaneren.Core;
using IContextWithBindImage = Quaneren.Core.IContextWithBindImage;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Notches
{
    /// <summary>
    /// Holds one notch along with the visual, host and manager it belongs to. The cached element
    /// length is used for all distance conversions.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Item : ObservableObject, IContextWithBindImage
    {
        /// <summary>
        /// Any null dependency throws before anything is stored. The entity must be a
        /// ContinuousEntity, otherwise the cast throws. Its arc length is read once here and never
        /// refreshed.
        /// </summary>
        public Item(AllProperties manager, IToolHost host, EntityVisual visual, Notch notch)
        {
            if (manager == null || host == null || visual == null || notch == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            _manager = manager;
            _host = host;
            _host.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSourceOnLengthUnitsChanged;
            _visual = visual;
            _notch = notch;

            var continuousEntity = (ContinuousEntity)visual.Entity;
            _elementLength = continuousEntity.GetArcLength();
        }

        /// <summary>
        /// Raises a change notification whenever length units change, so that bindings can re-read
        /// their values.
        /// </summary>
        private void SettingsSourceOnLengthUnitsChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged();
        }

        private readonly AllProperties _manager;
        private readonly IToolHost _host;
        private readonly EntityVisual _visual;
        private readonly Notch _notch;

        /// <summary>
        /// Only these four styles have an image, so ImageName throws KeyNotFoundException for any
        /// other style.
        /// </summary>
        private static readonly Dictionary<Style, string> ImageNames = new Dictionary<Style, string>()
        {
            { Style.V, "NotchVeeFill" },
            { Style.Slit, "NotchSlitFill" },
            { Style.T, "NotchTeeFill" },
            { Style.Castle, "NotchCastleFill" },
        };

        public Notch Notch { get { return _notch; } }

        public string ImageName { get { return ImageNames[_notch.Style]; } }

        public int ImageWidth { get { return 16; } }

        public int ImageHeight { get { return 16; } }

        public Tool ProcessTool { get { return _host.GetProcessTool(_notch.Layer); } }

        /// <summary>
        /// A layer with no process tool is labelled "Reference".
        /// </summary>
        public string ToolName { get { return ProcessTool == null ? "Reference" : ProcessTool.Name; } }

        public Brush ToolBrush { get { return _host.EditingSource.ToolMap[_notch.Layer].Color.Brush; } }

        /// <summary>
        /// Fixed order of the choices offered for a notch's anchor: start, middle, end.
        /// </summary>
        public IEnumerable<Placement> Placements
        {
            get
            {
                yield return Placement.Start;
                yield return Placement.Middle;
                yield return Placement.End;
            }
        }

        /// <summary>
        /// The setter moves the anchor but keeps the notch at the same physical point. It then
        /// notifies all four placement properties, even when the placement was unchanged and
        /// nothing was replaced.
        /// </summary>
        public Placement SelectedPlacement
        {
            get
            {
                return _notch.Position.Placement;
            }

            set
            {
                ReplaceNotch(value);

                RaisePropertyChanged(() => SelectedPlacement);
                RaisePropertyChanged(() => IsPlacementStart);
                RaisePropertyChanged(() => IsPlacementMiddle);
                RaisePropertyChanged(() => IsPlacementEnd);
            }
        }

        /// <summary>
        /// Only a true value acts, so a false written for a deselected option changes nothing.
        /// </summary>
        public bool IsPlacementStart
        {
            get
            {
                return _notch.Position.Placement == Placement.Start;
            }

            set
            {
                if (!value)
                {
                    return;
                }

                ReplaceNotch(Placement.Start);
            }
        }

        public bool IsPlacementMiddle
        {
            get
            {
                return _notch.Position.Placement == Placement.Middle;
            }

            set
            {
                if (!value)
                {
                    return;
                }

                ReplaceNotch(Placement.Middle);
            }
        }

        public bool IsPlacementEnd
        {
            get
            {
                return _notch.Position.Placement == Placement.End;
            }

            set
            {
                if (!value)
                {
                    return;
                }

                ReplaceNotch(Placement.End);
            }
        }

        public bool IsNotchDistanceUnitsPercent { get { return _notch.Position.DistanceUnits == DistanceUnits.Percentage; } }

        /// <summary>
        /// The full length in the notch's own units: the cached arc length for Native, 1 for
        /// Fractional and 100 for Percentage. Any other unit throws.
        /// </summary>
        public double ElementLength
        {
            get
            {
                switch (_notch.Position.DistanceUnits)
                {
                    case DistanceUnits.Native:
                        return _elementLength;
                    case DistanceUnits.Fractional:
                        return 1;
                    case DistanceUnits.Percentage:
                        return 100.0;
                    default:
                        throw new NotSupportedException("Distance units not supported.");
                }
            }
        }

        /// <summary>
        /// The notch is currently measured from the start. For example, with length 100 and
        /// distance 30: middle gives 30 - 50 = -20, so distances from the middle are signed, and
        /// end gives 100 - 30 = 70.
        /// </summary>
        private double GetDistanceFromStart(Placement placement)
        {
            switch (placement)
            {
                case Placement.Start:
                    return _notch.Position.Distance;
                case Placement.Middle:
                    return _notch.Position.Distance - (ElementLength / 2.0);
                case Placement.End:
                    return ElementLength - _notch.Position.Distance;
                default:
                    throw new ArgumentOutOfRangeException("placement");
            }
        }

        /// <summary>
        /// The notch is currently measured from the middle. With length 100 and distance -20: start
        /// gives 50 + (-20) = 30, and end gives 100 - 30 = 70.
        /// </summary>
        private double GetDistanceFromMiddle(Placement placement)
        {
            switch (placement)
            {
                case Placement.Start:
                    return (ElementLength / 2) + _notch.Position.Distance;
                case Placement.Middle:
                    return _notch.Position.Distance;
                case Placement.End:
                    return ElementLength - ((ElementLength / 2) + _notch.Position.Distance);
                default:
                    throw new ArgumentOutOfRangeException("placement");
            }
        }

        /// <summary>
        /// The notch is currently measured from the end. With length 100 and distance 70: start
        /// gives 30, and middle gives 100 - 70 - 50 = -20.
        /// </summary>
        private double GetDistanceFromEnd(Placement placement)
        {
            switch (placement)
            {
                case Placement.Start:
                    return ElementLength - _notch.Position.Distance;
                case Placement.Middle:
                    return ElementLength - _notch.Position.Distance - (ElementLength / 2);
                case Placement.End:
                    return _notch.Position.Distance;
                default:
                    throw new ArgumentOutOfRangeException("placement");
            }
        }

        /// <summary>
        /// Chooses the converter by the notch's current anchor and returns the same point measured
        /// from the requested anchor.
        /// </summary>
        private double GetDistanceFrom(Placement placement)
        {
            switch (_notch.Position.Placement)
            {
                case Placement.Start:
                    return GetDistanceFromStart(placement);
                case Placement.Middle:
                    return GetDistanceFromMiddle(placement);
                case Placement.End:
                    return GetDistanceFromEnd(placement);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Does nothing if the entity is no longer in the editable pattern. Record and Stop wrap
        /// the replacement in a single undo step. Replace receives the state object plus the two
        /// static callbacks below, one that builds the new entity and one that installs it.
        /// </summary>
        private void ReplaceNotch(Notch notch)
        {
            if (!_host.PatternManager.EditingSource.EditablePattern.Entities.Contains(_visual.Entity))
            {
                return;
            }

            _host.UndoRedo.Record();

            // Create a new entity with the notch replaced.

            _host.PatternManager.Replace(_visual.Entity, new ReplaceNotchSource(_visual, _host, _notch, notch), ReplaceNotch, AddToHost);

            _host.UndoRedo.Stop("Notch Properties Changed");
        }

        /// <summary>
        /// A re-anchor keeps the point fixed: the distance is converted to the new anchor, and
        /// units and side are copied.
        /// </summary>
        private void ReplaceNotch(Placement placement)
        {
            if (_notch.Position.Placement == placement)
            {
                return;
            }

            double distance = GetDistanceFrom(placement);

            var position = new Position(distance, placement, _notch.Position.DistanceUnits, _notch.Position.Side, -1);

            ReplaceNotch(_notch.WithPosition(position));
        }

        /// <summary>
        /// The 0.001 tolerance avoids a replacement and an undo step when an edited value matches
        /// the current one after rounding.
        /// </summary>
        private void ReplaceNotch(Placement placement, double distance)
        {
            if ((_notch.Position.Placement == placement) && (Math.Abs(_notch.Position.Distance - distance) < 0.001))
            {
                return;
            }

            var position = new Position(distance, placement, _notch.Position.DistanceUnits, _notch.Position.Side, ElementLength);

            ReplaceNotch(_notch.WithPosition(position));
        }

        /// <summary>
        /// Copies the entity's notch list and puts the new notch at the old notch's index, so notch
        /// order is kept. If the old notch is not in the list, IndexOf returns -1 and Insert
        /// throws. The result is a new entity; the current one is not modified.
        /// </summary>
        private static Entity ReplaceNotch(object state)
        {
            var options = (ReplaceNotchSource)state;
            var continuousEntity = (ContinuousEntity)options.Visual.Entity;

            var notches = continuousEntity.DynamicEntities.ToList();
            var index = notches.IndexOf(options.OldNotch);

            notches.Remove(options.OldNotch);
            notches.Insert(index, options.NewNotch);

            var replacedContinuous = continuousEntity.With(dynamicEntities: notches.AsReadOnly());

            return replacedContinuous;
        }

        /// <summary>
        /// Swaps the visual for the rebuilt entity, then raises the selection change and rebuilds
        /// paths, in that order.
        /// </summary>
        private static void AddToHost(object state, Entity entity)
        {
            var options = (ReplaceNotchSource)state;
            options.Host.ReplaceVisual(options.Visual, entity, true);
            options.Host.OnSelectedChanged();
            options.Host.RebuildPaths();
        }

        /// <summary>
        /// Forwards to the property that matches the notch's current anchor, so this value is
        /// always the notch's own stored distance.
        /// </summary>
        public double Distance
        {
            get
            {
                switch (_notch.Position.Placement)
                {
                    case Placement.Start:
                        return StartDistance;

                    case Placement.Middle:
                        return MiddleDistance;

                    case Placement.End:
                        return EndDistance;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            set
            {
                switch (_notch.Position.Placement)
                {
                    case Placement.Start:

                        StartDistance = value;

                        break;

                    case Placement.Middle:

                        MiddleDistance = value;

                        break;

                    case Placement.End:

                        EndDistance = value;

                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Reads the stored distance when the notch is anchored at the start, otherwise a converted
        /// one. The setter always writes a start-anchored position, so setting it on a middle- or
        /// end-anchored notch also re-anchors the notch to the start.
        /// </summary>
        public double StartDistance
        {
            get
            {
                var distance = IsPlacementStart ? _notch.Position.Distance : GetDistanceFrom(Placement.Start);

                return _notch.Position.DistanceUnits == DistanceUnits.Percentage ? distance : distance;
            }

            set
            {
                var distance = _notch.Position.DistanceUnits == DistanceUnits.Percentage ? value : value;

                ReplaceNotch(Placement.Start, distance);
            }
        }

        /// <summary>
        /// Same pattern as StartDistance; setting it re-anchors the notch to the middle.
        /// </summary>
        public double MiddleDistance
        {
            get
            {
                var distance = IsPlacementMiddle ? _notch.Position.Distance : GetDistanceFrom(Placement.Middle);

                return _notch.Position.DistanceUnits == DistanceUnits.Percentage ? distance : distance;
            }

            set
            {
                var distance = _notch.Position.DistanceUnits == DistanceUnits.Percentage ? value : value;

                ReplaceNotch(Placement.Middle, distance);
            }
        }

        /// <summary>
        /// Same pattern as StartDistance; setting it re-anchors the notch to the end.
        /// </summary>
        public double EndDistance
        {
            get
            {
                var distance = IsPlacementEnd ? _notch.Position.Distance : GetDistanceFrom(Placement.End);

                return _notch.Position.DistanceUnits == DistanceUnits.Percentage ? distance : distance;
            }

            set
            {
                var distance = _notch.Position.DistanceUnits == DistanceUnits.Percentage ? value : value;

                ReplaceNotch(Placement.End, distance);
            }
        }

        /// <summary>
        /// ConsolidateProperties is called on every set, whether or not the value changed.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                Set(() => IsSelected, ref _isSelected, value);
                _manager.ConsolidateProperties();
            }
        }

        private bool _isSelected;

        /// <summary>
        /// Assigned from outside; the setter notifies bindings of the new command.
        /// </summary>
        public RelayCommand<Item> RemoveCommand
        {
            get
            {
                return _removeCommand;
            }

            set
            {
                _removeCommand = value;
                RaisePropertyChanged(() => RemoveCommand);
            }
        }

        private RelayCommand<Item> _removeCommand;
        /// <summary>
        /// Set once in the constructor from the entity's arc length; ElementLength returns it for
        /// Native units.
        /// </summary>
        private readonly double _elementLength;

        public LengthConverter LengthConverter { get { return _host.EditingSource.SettingsSource.LengthConverter; } }

        public IToolHost Host { get { return _host; } }
    }
}

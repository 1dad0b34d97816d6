/*
 * Holds an editable copy of one notch's settings for the presentation layer, seeded from the notch
 * and a tool map in the constructor. Each setter raises change notifications through
 * ObservableObject. Style, side and tool also notify their wrapper item properties, which build a
 * new item from the current value on every read. HasChanged compares the edited values with the
 * untouched original notch so a caller can tell whether they differ.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Project.Features
{
    public class NotchProperties : ObservableObject
    {
        public NotchProperties(Notch notch, ContinuousEntity parentEntity, ToolMap toolMap)
        {
            // The check runs before any property is set, so a notch outside the parent's
            // DynamicEntities throws ArgumentException and no object is built.
            if (!parentEntity.DynamicEntities.Contains(notch))
            {
                throw new ArgumentException("The parent entity does not contain the given notch.");
            }
            OriginalNotch = notch;
            ParentEntity = parentEntity;
            SelectedNotchStyle = OriginalNotch.Style;
            SelectedSide = OriginalNotch.Position.Side;
            // Width and depth are assigned through their setters, so the minimum clamp applies on
            // load: an original width of 0 becomes 0.0195, which HasChanged then reports as a
            // change because the gap exceeds 0.01.
            Width = OriginalNotch.Width;
            Depth = OriginalNotch.Depth;
            SelectedDistanceUnits = OriginalNotch.Position.DistanceUnits;
            SelectedTool = toolMap[OriginalNotch.Layer];
        }

        public Notch OriginalNotch { get; }
        public ContinuousEntity ParentEntity { get; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(() => IsSelected, ref _isSelected, value); }
        }

        private Style _selectedNotchStyle;
        public Style SelectedNotchStyle
        {
            get { return _selectedNotchStyle; }
            set
            {
                Set(() => SelectedNotchStyle, ref _selectedNotchStyle, value);
                // The item is derived from the style, so bindings to it are told to read it again.
                RaisePropertyChanged(() => SelectedNotchStyleItem);
            }
        }

        public NotchStyleItem SelectedNotchStyleItem
        {
            get { return new NotchStyleItem(_selectedNotchStyle); }
        }

        private Side _selectedSide;
        public Side SelectedSide
        {
            get { return _selectedSide; }
            set
            {
                Set(() => SelectedSide, ref _selectedSide, value);
                RaisePropertyChanged(() => SelectedSideItem);
            }
        }

        public NotchSideItem SelectedSideItem
        {
            get { return new NotchSideItem(_selectedSide); }
        }

        private double _width;
        public double Width
        {
            get { return _width; }
            // Inputs below 0.0195 are raised to it; for example, setting 0.01 stores 0.0195.
            set { Set(() => Width, ref _width, Math.Max(value, 0.0195)); }
        }

        private double _depth;
        public double Depth
        {
            get { return _depth; }
            set { Set(() => Depth, ref _depth, Math.Max(value, 0.0195)); }
        }

        private DistanceUnits _selectedDistanceUnits;
        public DistanceUnits SelectedDistanceUnits
        {
            get { return _selectedDistanceUnits; }
            set { Set(() => SelectedDistanceUnits, ref _selectedDistanceUnits, value); }
        }

        private Tool _selectedTool;
        public Tool SelectedTool
        {
            get { return _selectedTool; }
            set
            {
                Set(() => SelectedTool, ref _selectedTool, value);
                RaisePropertyChanged(() => SelectedToolItem);
            }
        }

        public ProcessToolItem SelectedToolItem
        {
            get { return new ProcessToolItem(_selectedTool, false); }
        }

        public static bool IsSame(double val1, double val2)
        {
            // 2.000 and 2.005 count as the same, while 2.00 and 2.02 do not.
            return Math.Abs(val1 - val2) < 0.01;
        }

        public bool HasChanged(ToolMap toolMap)
        {
            // The tool is compared with what the given map returns for the notch's layer, so
            // passing a map other than the constructor's can report a change even when the tool
            // was never edited.
            return
                SelectedNotchStyle != OriginalNotch.Style ||
                SelectedSide != OriginalNotch.Position.Side ||
                !IsSame(Width, OriginalNotch.Width) ||
                !IsSame(Depth, OriginalNotch.Depth) ||
                SelectedDistanceUnits != OriginalNotch.Position.DistanceUnits ||
                SelectedTool != toolMap[OriginalNotch.Layer];
        }
    }
}

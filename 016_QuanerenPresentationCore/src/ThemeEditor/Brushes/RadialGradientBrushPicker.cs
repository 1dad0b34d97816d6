/*
 * Edits a radial gradient brush as a view model. The constructor copies each setting and gradient
 * stop of a given RadialGradientBrush into fields and GradientStopItem objects, and every stop
 * item shares one ColorPicker. Each property setter, stop edit, stop addition or confirmed removal
 * raises a change notification for SelectedBrush. GetNewResource builds a fresh
 * RadialGradientBrush from the current field values. Cleanup detaches the stop handlers and
 * empties the stop list, so after it GetNewResource yields a brush without stops.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core.ThemeEditor.Colors;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    [Obfuscation(Exclude = true)]
    public class RadialGradientBrushPicker : BrushPicker
    {
        /// <summary>
        /// One colour picker shared by every stop item, so all stops edit colour through the same
        /// instance.
        /// </summary>
        private readonly ColorPicker _picker;
        /// <summary>
        /// Stop items in the order they were read from the source brush or added; GetNewResource
        /// turns them into gradient stops in this same order.
        /// </summary>
        private readonly ObservableCollection<GradientStopItem> _gradientStopItems;
        private RelayCommand _addGradientStopCommand;
        private RelayCommand<GradientStopItem> _removeGradientStopCommand;
        private double _gradientOriginX;
        private double _gradientOriginY;
        private double _centerX;
        private double _centerY;
        private double _radiusX;
        private double _radiusY;
        private BrushMappingMode _selectedMappingMode;
        private GradientSpreadMethod _selectedSpreadMethod;
        private ColorInterpolationMode _selectedColorInterpolationMode;

        public RadialGradientBrushPicker(Brush originalBrush, RadialGradientBrush selectedBrush)
            : base(originalBrush)
        {
            // Every field below is read from this brush, so it must be supplied.
            if(selectedBrush == null)
                throw new ArgumentNullException("selectedBrush");

            // The shared colour picker starts from the first stop's colour; a brush with no stops
            // starts from the default colour.
            _picker = new ColorPicker(originalBrush,
                selectedBrush.GradientStops.Count > 0 ? selectedBrush.GradientStops[0].Color : default(Color));
            // Each source stop becomes an item that is already subscribed to offset and hex-code
            // changes.
            _gradientStopItems = new ObservableCollection<GradientStopItem>(
                from stop in selectedBrush.GradientStops
                select MakeGradientStopItem(stop));
            // Values are copied into fields and are never written back, so edits leave
            // selectedBrush untouched and only reach a new brush through GetNewResource.
            _gradientOriginX = selectedBrush.GradientOrigin.X;
            _gradientOriginY = selectedBrush.GradientOrigin.Y;
            _centerX = selectedBrush.Center.X;
            _centerY = selectedBrush.Center.Y;
            _radiusX = selectedBrush.RadiusX;
            _radiusY = selectedBrush.RadiusY;
            _selectedMappingMode = selectedBrush.MappingMode;
            _selectedSpreadMethod = selectedBrush.SpreadMethod;
            _selectedColorInterpolationMode = selectedBrush.ColorInterpolationMode;
        }

        /// <summary>
        /// Wraps a stop for editing and subscribes the two handlers that Cleanup and
        /// RemoveGradientStop later detach; a subscription left behind would keep the item
        /// referencing this picker.
        /// </summary>
        private GradientStopItem MakeGradientStopItem(GradientStop stop)
        {
            var item = new GradientStopItem(_picker, stop.Offset, stop.Color);
            item.OffsetChanged += GradientStopItem_OffsetChanged;
            item.HexCodeChanged += GradientStopItem_HexCodeChanged;
            return item;
        }
        
        /// <summary>
        /// Any stop's offset edit only needs SelectedBrush refreshed, so the sender is not
        /// inspected.
        /// </summary>
        private void GradientStopItem_OffsetChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => SelectedBrush);
        }
        
        private void GradientStopItem_HexCodeChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => SelectedBrush);
        }

        /// <summary>
        /// Handlers are detached before clearing, so the dropped items keep no delegates pointing
        /// back at this picker.
        /// </summary>
        public override void Cleanup()
        {
            foreach(var stop in _gradientStopItems)
            {
                stop.OffsetChanged -= GradientStopItem_OffsetChanged;
                stop.HexCodeChanged -= GradientStopItem_HexCodeChanged;
            }
            _gradientStopItems.Clear();
            base.Cleanup();
        }

        public override ColorPicker Picker
        {
            get { return _picker; }
        }

        public ObservableCollection<GradientStopItem> GradientStopItems
        {
            get { return _gradientStopItems; }
        }

        /// <summary>
        /// Appends a stop at offset 0 in the picker's current colour and wires the same two
        /// handlers as MakeGradientStopItem; with the picker on red, for example, the new stop is
        /// red at the start of the gradient.
        /// </summary>
        private void AddGradientStop()
        {
            var item = new GradientStopItem(_picker, 0, _picker.SelectedColor);
            item.OffsetChanged += GradientStopItem_OffsetChanged;
            item.HexCodeChanged += GradientStopItem_HexCodeChanged;
            _gradientStopItems.Add(item);
            RaisePropertyChanged(() => SelectedBrush);
        }

        public RelayCommand AddGradientStopCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always see the same command
                // instance.
                return _addGradientStopCommand
                    ?? (_addGradientStopCommand = new RelayCommand(AddGradientStop));
            }
        }


        private void RemoveGradientStop(GradientStopItem item)
        {
            // The dialog's owner is the first open ThemeEditorWindow, or null when none is open.
            MessageBoxResult results = UniformMessageBox.ShowConfirmation(
                Application.Current.Windows.OfType<ThemeEditorWindow>().FirstOrDefault(),
                "Remove gradient stop?", MessageBoxButton.YesNo);
            // Any answer other than Yes leaves the stop and its subscriptions in place.
            if(results != MessageBoxResult.Yes)
                return;

            // Unsubscribe before removing, so the detached item can no longer trigger
            // SelectedBrush notifications.
            item.OffsetChanged -= GradientStopItem_OffsetChanged;
            item.HexCodeChanged -= GradientStopItem_HexCodeChanged;
            _gradientStopItems.Remove(item);
            RaisePropertyChanged(() => SelectedBrush);
        }

        public RelayCommand<GradientStopItem> RemoveGradientStopCommand
        {
            get
            {
                return _removeGradientStopCommand
                    ?? (_removeGradientStopCommand = new RelayCommand<GradientStopItem>(RemoveGradientStop));
            }
        }

        public double GradientOriginX
        {
            get
            {
                return _gradientOriginX;
            }
            set
            {
                // Set raises GradientOriginX only when the value actually changes, but
                // SelectedBrush is notified on every assignment, even an unchanged one.
                Set(() => GradientOriginX, ref _gradientOriginX, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        public double GradientOriginY
        {
            get
            {
                return _gradientOriginY;
            }
            set
            {
                Set(() => GradientOriginY, ref _gradientOriginY, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        /// <summary>
        /// Center and radii are in the units chosen by SelectedMappingMode: under
        /// RelativeToBoundingBox, Center 0.5,0.5 with radii 0.5 spans the painted area's bounding
        /// box, while Absolute uses device-independent units.
        /// </summary>
        public double CenterX
        {
            get
            {
                return _centerX;
            }
            set
            {
                Set(() => CenterX, ref _centerX, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        public double CenterY
        {
            get
            {
                return _centerY;
            }
            set
            {
                Set(() => CenterY, ref _centerY, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        public double RadiusX
        {
            get
            {
                return _radiusX;
            }
            set
            {
                Set(() => RadiusX, ref _radiusX, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        public double RadiusY
        {
            get
            {
                return _radiusY;
            }
            set
            {
                Set(() => RadiusY, ref _radiusY, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        /// <summary>
        /// Fixed choices for a selector; each enumeration yields both WPF mapping modes in this
        /// order.
        /// </summary>
        public System.Collections.Generic.IEnumerable<BrushMappingMode> MappingModes
        {
            get
            {
                yield return BrushMappingMode.Absolute;
                yield return BrushMappingMode.RelativeToBoundingBox;
            }
        }

        public BrushMappingMode SelectedMappingMode
        {
            get
            {
                return _selectedMappingMode;
            }
            set
            {
                Set(() => SelectedMappingMode, ref _selectedMappingMode, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        /// <summary>
        /// Pad extends the end colours beyond the gradient, Reflect mirrors it and Repeat tiles it.
        /// </summary>
        public System.Collections.Generic.IEnumerable<GradientSpreadMethod> SpreadMethods
        {
            get
            {
                yield return GradientSpreadMethod.Pad;
                yield return GradientSpreadMethod.Reflect;
                yield return GradientSpreadMethod.Repeat;
            }
        }

        public GradientSpreadMethod SelectedSpreadMethod
        {
            get
            {
                return _selectedSpreadMethod;
            }
            set
            {
                Set(() => SelectedSpreadMethod, ref _selectedSpreadMethod, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        /// <summary>
        /// The gradient blends colours in either sRGB or scRGB space.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ColorInterpolationMode> ColorInterpolationModes
        {
            get
            {
                yield return ColorInterpolationMode.SRgbLinearInterpolation;
                yield return ColorInterpolationMode.ScRgbLinearInterpolation;
            }
        }

        public ColorInterpolationMode SelectedColorInterpolationMode
        {
            get
            {
                return _selectedColorInterpolationMode;
            }
            set
            {
                Set(() => SelectedColorInterpolationMode, ref _selectedColorInterpolationMode, value);
                RaisePropertyChanged(() => SelectedBrush);
            }
        }

        /// <summary>
        /// The colour comes from the item's hex-code value, not from the shared picker's current
        /// selection.
        /// </summary>
        private static GradientStop MakeGradientStop(GradientStopItem item)
        {
            return new GradientStop(item.ColorFromHexCode, item.Offset);
        }
        
        /// <summary>
        /// Builds a new brush on every call, so callers get independent instances; an empty stop
        /// list yields a brush with no gradient stops.
        /// </summary>
        public override object GetNewResource()
        {
            return new RadialGradientBrush()
            {
                GradientStops = new GradientStopCollection(GradientStopItems.Select(MakeGradientStop)),
                GradientOrigin = new Point(_gradientOriginX, _gradientOriginY),
                Center = new Point(_centerX, _centerY),
                RadiusX = _radiusX,
                RadiusY = _radiusY,
                MappingMode = _selectedMappingMode,
                SpreadMethod = _selectedSpreadMethod,
                ColorInterpolationMode = _selectedColorInterpolationMode
            };
        }
    }
}

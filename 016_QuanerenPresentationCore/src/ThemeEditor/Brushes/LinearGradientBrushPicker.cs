/*
 * Edits a LinearGradientBrush as a view model. The constructor copies the source brush's stops,
 * end points, mapping mode, spread method and interpolation mode into bindable fields, and wraps
 * each stop in a GradientStopItem. Every edit raises change notification for SelectedBrush,
 * whether it changes a field, a stop's offset or colour, or the stop list. One ColorPicker, seeded
 * from the first stop, is shared by all stop items and supplies the colour for new stops.
 * GetNewResource builds a fresh brush from the current values, and Cleanup detaches the stop
 * events before it clears the list.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using GalaSoft.MvvmLight.CommandWpf;

    using Quaneren.Presentation.Core.ThemeEditor.Colors;

    [System.Reflection.Obfuscation(Exclude = true)]
    public class LinearGradientBrushPicker : BrushPicker
    {
        private readonly ColorPicker _picker;
        /// <summary>
        /// The items are subscribed here and detached again in Cleanup or RemoveGradientStop.
        /// </summary>
        private readonly ObservableCollection<GradientStopItem> _gradientStopItems;
        private RelayCommand _addGradientStopCommand;
        private RelayCommand<GradientStopItem> _removeGradientStopCommand;

        private double _startPointX;
        private double _startPointY;
        private double _endPointX;
        private double _endPointY;
        private BrushMappingMode _selectedMappingMode;
        private GradientSpreadMethod _selectedSpreadMethod;
        private ColorInterpolationMode _selectedColorInterpolationMode;

        public LinearGradientBrushPicker(Brush originalBrush, LinearGradientBrush selectedBrush) : base(originalBrush)
        {
            if (selectedBrush == null)
            {
                throw new ArgumentNullException("selectedBrush");
            }

            // The first gradient stop's colour seeds the picker; a brush with no stops starts from
            // the default colour.
            this._picker = new ColorPicker(
                originalBrush,
                selectedBrush.GradientStops.Count > 0 ? selectedBrush.GradientStops[0].Color : default(Color));

            // This must follow the picker's creation, because MakeGradientStopItem passes
            // this._picker to each item and a null picker would make the GradientStopItem
            // constructor throw.
            this._gradientStopItems = new ObservableCollection<GradientStopItem>(
                selectedBrush.GradientStops.Select(this.MakeGradientStopItem));

            this._startPointX = selectedBrush.StartPoint.X;
            this._startPointY = selectedBrush.StartPoint.Y;
            this._endPointX = selectedBrush.EndPoint.X;
            this._endPointY = selectedBrush.EndPoint.Y;

            this._selectedMappingMode = selectedBrush.MappingMode;
            this._selectedSpreadMethod = selectedBrush.SpreadMethod;
            this._selectedColorInterpolationMode = selectedBrush.ColorInterpolationMode;
        }

        /// <summary>
        /// Wraps a source stop and subscribes to its change events so that edits inside the item
        /// update SelectedBrush; Cleanup and RemoveGradientStop undo these subscriptions.
        /// </summary>
        private GradientStopItem MakeGradientStopItem(GradientStop stop)
        {
            var item = new GradientStopItem(this._picker, stop.Offset, stop.Color);
            item.OffsetChanged += this.GradientStopItem_OffsetChanged;
            item.HexCodeChanged += this.GradientStopItem_HexCodeChanged;

            return item;
        }

        /// <summary>
        /// Any change to a stop's offset alters the resulting brush, so bindings on SelectedBrush
        /// are told to read it again.
        /// </summary>
        private void GradientStopItem_OffsetChanged(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => this.SelectedBrush);
        }

        private void GradientStopItem_HexCodeChanged(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => this.SelectedBrush);
        }

        /// <summary>
        /// Handlers are removed first so the items no longer call back into this picker. Clear runs
        /// after the loop because the loop enumerates the same collection.
        /// </summary>
        public override void Cleanup()
        {
            foreach (var item in this._gradientStopItems)
            {
                item.OffsetChanged -= this.GradientStopItem_OffsetChanged;
                item.HexCodeChanged -= this.GradientStopItem_HexCodeChanged;
            }

            this._gradientStopItems.Clear();

            base.Cleanup();
        }

        public override ColorPicker Picker
        {
            get
            {
                return this._picker;
            }
        }

        public ObservableCollection<GradientStopItem> GradientStopItems
        {
            get
            {
                return this._gradientStopItems;
            }
        }

        private void AddGradientStop()
        {
            // New stops start at offset 0 with the picker's current colour, and they get the same
            // two subscriptions that MakeGradientStopItem makes.
            var stopItem = new GradientStopItem(this._picker, 0, this._picker.SelectedColor);
            stopItem.OffsetChanged += this.GradientStopItem_OffsetChanged;
            stopItem.HexCodeChanged += this.GradientStopItem_HexCodeChanged;

            this._gradientStopItems.Add(stopItem);

            // Adding to the collection updates list bindings, but SelectedBrush needs its own
            // notification so that it includes the new stop.
            this.RaisePropertyChanged(() => this.SelectedBrush);
        }

        public RelayCommand AddGradientStopCommand
        {
            get
            {
                return this._addGradientStopCommand ??
                       (this._addGradientStopCommand = new RelayCommand(() => this.AddGradientStop()));
            }
        }

        private void RemoveGradientStop(GradientStopItem item)
        {
            // Asks for confirmation with the first open ThemeEditorWindow as owner, if there is
            // one; any answer other than Yes leaves the stop in place.
            var result = UniformMessageBox.ShowConfirmation(
                Application.Current.Windows.OfType<ThemeEditorWindow>().FirstOrDefault(), 
                "Remove gradient stop?", 
                MessageBoxButton.YesNo);

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // Handlers are detached before removal so the removed item can no longer raise
            // SelectedBrush changes.
            item.OffsetChanged -= this.GradientStopItem_OffsetChanged;
            item.HexCodeChanged -= this.GradientStopItem_HexCodeChanged;

            this._gradientStopItems.Remove(item);

            this.RaisePropertyChanged(() => this.SelectedBrush);
        }

        public RelayCommand<GradientStopItem> RemoveGradientStopCommand
        {
            get
            {
                return this._removeGradientStopCommand ??
                       (this._removeGradientStopCommand =
                           new RelayCommand<GradientStopItem>(stopItem => this.RemoveGradientStop(stopItem)));
            }
        }

        /// <summary>
        /// Coordinates of the gradient's start point, read according to SelectedMappingMode; each
        /// point setter also raises a SelectedBrush change.
        /// </summary>
        public double StartPointX
        {
            get
            {
                return this._startPointX;
            }

            set
            {
                this.Set(() => this.StartPointX, ref this._startPointX, value);

                this.RaisePropertyChanged(() => this.SelectedBrush);
            }
        }

        public double StartPointY
        {
            get
            {
                return this._startPointY;
            }

            set
            {
                this.Set(() => this.StartPointY, ref this._startPointY, value);
                this.RaisePropertyChanged(() => this.SelectedBrush);
            }
        }

        public double EndPointX
        {
            get
            {
                return this._endPointX;
            }

            set
            {
                this.Set(() => this.EndPointX, ref this._endPointX, value);
                this.RaisePropertyChanged(() => this.SelectedBrush);
            }
        }

        public double EndPointY
        {
            get
            {
                return this._endPointY;
            }

            set
            {
                this.Set(() => this.EndPointY, ref this._endPointY, value);
                this.RaisePropertyChanged(() => this.SelectedBrush);
            }
        }

        /// <summary>
        /// A fixed list of options for a selector, enumerated anew on each read and always in this
        /// order.
        /// </summary>
        public IEnumerable<BrushMappingMode> MappingModes
        {
            get
            {
                yield return BrushMappingMode.Absolute;
                yield return BrushMappingMode.RelativeToBoundingBox;
            }
        }

        /// <summary>
        /// Under RelativeToBoundingBox the points run from 0 to 1 across the painted area, so a
        /// start of (0,0) and an end of (1,1) give a diagonal gradient; under Absolute they are in
        /// the target's own coordinate units.
        /// </summary>
        public BrushMappingMode SelectedMappingMode
        {
            get
            {
                return this._selectedMappingMode;
            }

            set
            {
                this.Set(() => this.SelectedMappingMode, ref this._selectedMappingMode, value);
                this.RaisePropertyChanged(() => this.SelectedBrush);
            }
        }

        public IEnumerable<GradientSpreadMethod> SpreadMethods
        {
            get
            {
                yield return GradientSpreadMethod.Pad;
                yield return GradientSpreadMethod.Reflect;
                yield return GradientSpreadMethod.Repeat;
            }
        }

        /// <summary>
        /// Chooses what the brush paints outside the start-to-end segment: Pad extends the edge
        /// colours, Reflect mirrors the gradient and Repeat restarts it.
        /// </summary>
        public GradientSpreadMethod SelectedSpreadMethod
        {
            get
            {
                return this._selectedSpreadMethod;
            }

            set
            {
                this.Set(() => this.SelectedSpreadMethod, ref this._selectedSpreadMethod, value);
                this.RaisePropertyChanged(() => this.SelectedBrush);
            }
        }

        public IEnumerable<ColorInterpolationMode> ColorInterpolationModes
        {
            get
            {
                yield return ColorInterpolationMode.SRgbLinearInterpolation;
                yield return ColorInterpolationMode.ScRgbLinearInterpolation;
            }
        }

        /// <summary>
        /// SRgb blends in gamma-encoded sRGB and ScRgb blends in linear scRGB, which changes the
        /// colours between stops.
        /// </summary>
        public ColorInterpolationMode SelectedColorInterpolationMode
        {
            get
            {
                return this._selectedColorInterpolationMode;
            }

            set
            {
                this.Set(() => this.SelectedColorInterpolationMode, ref this._selectedColorInterpolationMode, value);
                this.RaisePropertyChanged(() => this.SelectedBrush);
            }
        }

        /// <summary>
        /// A blank hex code becomes a Transparent stop through ColorFromHexCode.
        /// </summary>
        private static GradientStop MakeGradientStop(GradientStopItem item)
        {
            return new GradientStop(item.ColorFromHexCode, item.Offset);
        }

        /// <summary>
        /// Builds a new brush from the current field values on every call. The stops keep the
        /// collection's order and are not sorted by offset, and an empty list gives a brush with no
        /// stops.
        /// </summary>
        public override object GetNewResource()
        {
            return new LinearGradientBrush
                       {
                           GradientStops = new GradientStopCollection(this.GradientStopItems.Select(MakeGradientStop)),
                           StartPoint = new Point(this._startPointX, this._startPointY),
                           EndPoint = new Point(this._endPointX, this._endPointY),
                           MappingMode = this._selectedMappingMode,
                           SpreadMethod = this._selectedSpreadMethod,
                           ColorInterpolationMode = this._selectedColorInterpolationMode,
                       };
        }
    }
}

using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Plugin.Slicer.Events;
using Plugin.Slicer.Settings;
using Plugin.Slicer.Views;
using System.Windows;

namespace Plugin.Slicer {
    /// <summary>
    /// This is the MVVM context for the SlicerWindowStatusBar
    /// </summary>
    public class SlicerWindowStatusBarContext : ObservableObject {

        private readonly SlicerView _slicerView;   // The view that raises property change events that we are listening to
        /// <summary>
        /// NaN means no position has been reported yet, so the status bar shows an empty string
        /// until the first mouse event.
        /// </summary>
        private Point _mouseCoordinates = new Point(double.NaN, double.NaN); // Saves the current mouse coordinates
        /// <summary>
        /// Both widths start as NaN so the slice width text stays empty until the first width
        /// event.
        /// </summary>
        private double _leftWidth = double.NaN; // Saves the current left slice width
        private double _rightWidth = double.NaN; // Saves the current right slice width

        /// <summary>
        /// Subscribes to the view's events here; Cleanup must run to unsubscribe, or the view keeps
        /// this context alive.
        /// </summary>
        public SlicerWindowStatusBarContext(SlicerView slicerView, SlicerSettings settings) {

            // Setup up events listener
            _slicerView = slicerView;
            _slicerView.MousePositionChanged += OnMousePositionChanged;
            _slicerView.SliceWidthChanged += OnSliceWidthChanged;

            Settings = settings;

        }

        /// <summary>
        /// Unhooks the handlers added in the constructor so the view no longer references this
        /// context.
        /// </summary>
        public override void Cleanup() {
            base.Cleanup();

            // Release event listeners
            _slicerView.MousePositionChanged -= OnMousePositionChanged;
            _slicerView.SliceWidthChanged    -= OnSliceWidthChanged;

        }

        public SlicerSettings Settings { get; }

        /// <summary>
        /// This event is called when we are notified of a change in the mouse position in the view
        /// </summary>
        private void OnMousePositionChanged(object sender, MouseCoordinateChangedEventArgs e) {

            // Save the new coordinates of the mouse position in the pattern & tell the status bar to update its data binding
            _mouseCoordinates = e.Position;
            // The event sets no bound field itself, so the computed string has to be announced for
            // the binding to read it again.
            RaisePropertyChanged(()=> MousePosition);
            
        }

        /// <summary>
        /// This event is called when we are notified of a change in the slice widths in the view
        /// </summary>
        private void OnSliceWidthChanged(object sender, SliceWidthChangedEventArgs e) {

            // Save the new slice widths to the instance variable and raise the property changed event to update the binding
            _leftWidth  = e.LeftSliceWidth;
            _rightWidth = e.RightSliceWidth;
            // Both widths are stored before one notification, so the text never pairs a new left
            // width with an old right width.
            RaisePropertyChanged(()=> SliceWidth);

        }

        #region Mouse Coordinates

        /// <summary>
        /// Shown in the user's length units: native coordinates go through the settings' converter,
        /// then are formatted with the shared length format.
        /// </summary>
        public string MousePosition {

            get {

                // Simple exit condition if we don't have a position value yet
                if (double.IsNaN(_mouseCoordinates.X) || double.IsNaN(_mouseCoordinates.Y)) {
                    return "";
                }

                var lengthConverter       = Settings.LengthConverter;         // Pull the length converter
                string lengthFormat       = LengthUnitsConverter.GetFormat(); // Format for rounding length values
                string mouseXTrimmedResult = lengthConverter.FromNative(_mouseCoordinates.X).ToString(lengthFormat); // Get X position value to a few fewer decimals
                string mouseYTrimmedResult = lengthConverter.FromNative(_mouseCoordinates.Y).ToString(lengthFormat); // Get Y position value to a few fewer decimals
                
                // Return X:<x value>, Y:<y value>
                return Quaneren.Presentation.Core.Properties.Resources.XColonLabel + " " + mouseXTrimmedResult + " " + Quaneren.Presentation.Core.Properties.Resources.YColonLabel + " " + mouseYTrimmedResult;
            }
        }

        #endregion
        #region Slice Width

        /// <summary>
        /// Left and right widths are joined by a double arrow; empty while either width is still
        /// unknown.
        /// </summary>
        public string SliceWidth {

            get {

                // Simple exit condition if we don't have a slice width value yet
                if (double.IsNaN(_leftWidth) || double.IsNaN(_rightWidth)) {
                    return "";
                }
                
                var lengthConverter       = Settings.LengthConverter;         // Pull the length converter
                string lengthFormat       = LengthUnitsConverter.GetFormat(); // Format for rounding length values
                string leftWidthString    = lengthConverter.FromNative(_leftWidth).ToString(lengthFormat);  // Get left slice width value to a few fewer decimals
                string rightWidthString   = lengthConverter.FromNative(_rightWidth).ToString(lengthFormat); // Get right slice width value to a few fewer decimals

                // Return numbers with arrows in between to show sign of values match
                return leftWidthString + " ⇿ " + rightWidthString;

            }
        }

        #endregion
    }
}

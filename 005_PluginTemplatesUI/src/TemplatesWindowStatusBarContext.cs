/*
 * Turns the templates editor's selection, mouse position and status into bindable display strings
 * for the status bar. The constructor subscribes to four editor events and Cleanup removes the
 * same four handlers, so Cleanup must run before the context is dropped or the editor keeps
 * calling it. A selection change copies the selected patterns into a list and raises a
 * parameterless change notification, while location, status and mouse events each notify only
 * their own property. Name, location, rotation and the count properties need exactly one selected
 * pattern; perimeter and area sum over any non-empty selection; otherwise they return empty
 * strings.
 */
using System;
using Quaneren.Presentation.Core;
using Plugin.Templates.UI.Settings;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Converters;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Templates.Engine.Controls.Extenders;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Templates.Engine.Controls.Constraints;
using Quaneren.Presentation.Core.Properties;

namespace Plugin.Templates.UI
{
    public class TemplatesWindowStatusBarContext : ObservableObject
    {
        public TemplatesWindowStatusBarContext(TemplatesEditor editor)
        {
            // A null editor is accepted here, and the registration helper then skips subscribing.
            _editor = editor;
            RegisterTemplatesEditorEvents(true);
        }


        public override void Cleanup()
        {
            // Detaching must mirror the constructor's subscription, otherwise the editor's events
            // keep referencing this context and keep invoking its handlers.
            RegisterTemplatesEditorEvents(false);
            base.Cleanup();
        }


        private void InputEventManager_CanvasCoordinatesChanged(object sender, MouseCoordinateChangedEventArgs e)
        {
            // Kept in native canvas units; conversion to display units happens each time
            // MousePosition is read.
            _canvasCoordinates = e.Position;
            RaisePropertyChanged(() => MousePosition);
        }


        private void TemplatesEditor_SelectedChanged(object sender, EventArgs e)
        {
            // ToList takes a snapshot, so later getters see the selection as it was at this event
            // rather than a live enumeration.
            _selectedPatterns = _editor.Patterns.Selected.ToList();
            RaisePropertyChanged();
        }


        private void TemplatesEditor_SelectedLocationChanged(object sender, EventArgs e)
        {
            // Only Location is re-notified; the other selection-based values refresh through
            // SelectedChanged.
            RaisePropertyChanged(() => Location);
        }


        private void TemplatesEditor_StatusChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => EditorStatus);
        }


        /// <summary>
        /// One method serves both directions so the subscribe and unsubscribe sets stay identical;
        /// with a null editor it does nothing.
        /// </summary>
        private void RegisterTemplatesEditorEvents(bool register)
        {
            if (_editor == null)
                return;

            if (register)
            {
                _editor.InputEventManager.CanvasCoordinatesChanged += InputEventManager_CanvasCoordinatesChanged;
                _editor.SelectedChanged += TemplatesEditor_SelectedChanged;
                _editor.SelectedLocationChanged += TemplatesEditor_SelectedLocationChanged;
                _editor.StatusChanged += TemplatesEditor_StatusChanged;
            }
            else
            {
                _editor.InputEventManager.CanvasCoordinatesChanged -= InputEventManager_CanvasCoordinatesChanged;
                _editor.SelectedChanged -= TemplatesEditor_SelectedChanged;
                _editor.SelectedLocationChanged -= TemplatesEditor_SelectedLocationChanged;
                _editor.StatusChanged -= TemplatesEditor_StatusChanged;
            }
        }


        public TemplatesSettings SettingsSource => _editor.Settings;


        public string EditorStatus => _editor.Status;


        private bool IsOnePatternSelected
        {
            // The list stays null until the first SelectedChanged, so every selection-based
            // property returns an empty string before that.
            get { return _selectedPatterns != null && _selectedPatterns.Count == 1; }
        }


        private bool AnyPatternsSelected
        {
            get { return _selectedPatterns != null && _selectedPatterns.Any(); }
        }


        public string Name
        {
            get
            {
                if (IsOnePatternSelected)
                    return _selectedPatterns.First().Name;
                return "";
            }
        }


        public string Perimeter
        {
            get
            {
                if (!AnyPatternsSelected)
                    return "";
                // Arc lengths of all selected patterns are added and printed with invariant
                // culture, without the settings converters used by Area and Location; perimeters
                // 10 and 4.5 give "14.5".
                return _selectedPatterns.Sum(p => p.GetPerimeter().GetArcLength()).ToString(CultureInfo.InvariantCulture);
            }
        }


        private string GetTemplatesEditorArea(AreaConverter converter)
        {
            if (!AnyPatternsSelected)
                return "";

            // Areas are summed in native units first, then converted once by the settings' area
            // converter and formatted.
            double totalArea = _selectedPatterns.Sum(p => p.GetArea());

            return converter.FromNative(totalArea).ToString(AreaUnitsConverter.GetFormat());
        }


        public string Area
        {
            get
            {
                var converter = _editor.Settings.AreaConverter;
                return GetTemplatesEditorArea(converter);
            }
        }


        private string GetTemplatesEditorLocation(LengthConverter converter)
        {
            if (!IsOnePatternSelected)
                return "";

            // Index 0 here and First() elsewhere refer to the same pattern, because exactly one is
            // selected.
            Point2d location = _selectedPatterns[0].Location;

            string x = converter.FromNative(location.X).ToString(LengthUnitsConverter.GetFormat());
            string y = converter.FromNative(location.Y).ToString(LengthUnitsConverter.GetFormat());

            // The result is the X label, x value, Y label and y value joined by single spaces;
            // MousePosition builds the same shape.
            return Resources.XColonLabel + " " + x + " " + Resources.YColonLabel + " " + y;

        }


        public string Location
        {
            get
            {
                var converter = _editor.Settings.LengthConverter;
                return GetTemplatesEditorLocation(converter);
            }
        }


        public string Rotation
        {
            get { return GetTemplatesEditorRotation(); }
        }

        private string GetTemplatesEditorRotation()
        {
            if (!IsOnePatternSelected)
                return "";

            // The rotation goes through ToDegrees, is rounded to one decimal, and is then printed
            // with two, so 30.456 degrees becomes "30.50°".
            double rotationInDegrees = Math.Round(CallabexMath.ToDegrees(_selectedPatterns.First().Rotation), 1);
            return string.Format("{0:F2}°", rotationInDegrees);
        }

        public string Points
        {
            get
            {
                if (!IsOnePatternSelected)
                    return "";

                return _selectedPatterns.First().TemplatePoints.Count.ToString();
            }
        }


        public string Extenders
        {
            get
            {
                if (!IsOnePatternSelected)
                    return "";

                // Counts the extenders found among the pattern's two-point controls.
                return _selectedPatterns.First().Controls.TwoPointControls.GetExtenders().Count()
                    .ToString();
            }
        }
        

        public string Constraints
        {
            get
            {
                if (!IsOnePatternSelected)
                    return "";

                // Directional and angle constraints from the two-point controls are combined into
                // one count; 2 directional and 3 angle show "5".
                return (_selectedPatterns.First().Controls.TwoPointControls.GetDirectionalConstraints().Count()
                            + _selectedPatterns.First().Controls.TwoPointControls.GetAngleConstraints().Count())
                    .ToString();
            }
        }


        public string Expanders
        {
            get
            {
                if (!IsOnePatternSelected)
                    return "";

                return _selectedPatterns.First().Controls.Expanders.Count.ToString();
            }
        }


        public string Adjusters
        {
            get
            {
                if (!IsOnePatternSelected)
                    return "";

                return _selectedPatterns.First().Controls.Adjusters.Count.ToString();
            }
        }


        public string Enhancers
        {
            get
            {
                if (!IsOnePatternSelected)
                    return "";

                return _selectedPatterns.First().Controls.Enhancers.Count.ToString();
            }
        }


        public string MousePosition
        {
            get
            {
                // Unlike the other values this ignores the selection; before any mouse event the
                // default point (0, 0) is converted and shown.
                var converter = _editor.Settings.LengthConverter;
                string unitSuffix = LengthUnitsConverter.GetFormat();

                string x = converter.FromNative(_canvasCoordinates.X).ToString(unitSuffix);
                string y = converter.FromNative(_canvasCoordinates.Y).ToString(unitSuffix);

                return Resources.XColonLabel + " " + x + " " + Resources.YColonLabel + " " + y;
            }
        }


        /// <summary>
        /// Replaced as a whole on each selection change and read by every selection-based getter.
        /// </summary>
        private List<TemplatePattern> _selectedPatterns;

        private readonly TemplatesEditor _editor;

        /// <summary>
        /// Last canvas coordinates from the input manager's event, in native units.
        /// </summary>
        private System.Windows.Point _canvasCoordinates;
    }
}

/*
 * Status-bar view model that shows the current editor's mouse position, the location of the
 * selected element, the selection count and the editor status. Before a screen change it detaches
 * its handlers from the old editor; after the change it attaches them to the new editor and raises
 * a change for every property. Editor events then raise changes only for the properties they
 * affect. Cleanup detaches it from both the host and the editor.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Quaneren.Core;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Screens;
using Quaneren.Presentation.Core;

namespace Quaneren.CadShotVision
{
    public class MainWindowStatusBarContext : ObservableObject
    {
        #region Constructors

        public MainWindowStatusBarContext(IEditorScreenHost host)
        {
            Host = host;

            Host.CurrentScreenChanging += Host_CurrentScreenChanging;
            Host.CurrentScreenChanged += Host_CurrentScreenChanged;

            // Attaches to the editor that exists at construction; this does nothing if the first
            // screen has no editor.
            RegisterEditorEvents(true);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Must run while the old screen is still current, because Editor reads the host's current
        /// screen; after the change it would return the new editor, and the old editor's handlers
        /// would stay attached.
        /// </summary>
        private void Host_CurrentScreenChanging(object sender, System.EventArgs e)
        {
            RegisterEditorEvents(false);
        }

        private void Host_CurrentScreenChanged(object sender, System.EventArgs e)
        {
            RegisterEditorEvents(true);
            RaisePropertyChanged(""); // force all edit fields to be updated
        }

        #endregion

        #region Properties

        public IEditorScreenHost Host { get; }

        public ICadShotEditor Editor => Host.Editor;

        public bool HasEditor => Editor != null;

        /// <summary>
        /// Coordinates are formatted with the UI culture, not the thread's formatting culture.
        /// </summary>
        private static CultureInfo CurrentCulture => CultureInfo.CurrentUICulture;

        public string EditorStatus => Editor?.Status;

        /// <summary>
        /// The last canvas position in native units, updated only by the CanvasCoordinatesChanged
        /// handler and converted whenever it is read.
        /// </summary>
        private Point _canvasCoordinates;
        /// <summary>
        /// Converts both axes with the configured length converter and formats them to two
        /// decimals. For converted values of 1.5 and 2, this gives "1.50, 2.00" under an English UI
        /// culture and "1,50, 2,00" under German.
        /// </summary>
        public string MousePosition
        {
            get
            {
                var converter = CadShotVision.Settings.Settings.Default.LengthConverter;
                return string.Format(CurrentCulture, "{0:F2}, {1:F2}",
                                     converter.FromNative(_canvasCoordinates.X),
                                     converter.FromNative(_canvasCoordinates.Y));
            }
        }

        /// <summary>
        /// Returns an empty string unless exactly one element is selected; otherwise it rounds each
        /// converted coordinate to two places and formats the pair like MousePosition.
        /// </summary>
        private string GetEditorLocation(Quaneren.Core.LengthConverter converter)
        {
            if (Editor == null || Editor.Elements.Selected.Count != 1)
                return "";

            var point = Editor.Elements.Selected[0].Location;
            var x = Math.Round(converter.FromNative(point.X), 2);
            var y = Math.Round(converter.FromNative(point.Y), 2);

            return string.Format(CurrentCulture, "{0:F2}, {1:F2}", x, y);
        }

        public string Location
        {
            get
            {
                var converter = CadShotVision.Settings.Settings.Default.LengthConverter;
                return GetEditorLocation(converter);
            }
        }

        /// <summary>
        /// Returns 0 when the current screen has no editor.
        /// </summary>
        public int SelectedCount => Editor?.Elements.Selected.Count ?? 0;

        #endregion

        #region Editor Events

        /// <summary>
        /// Stores the new position and raises a change only for MousePosition, keeping frequent
        /// mouse moves from refreshing the other fields.
        /// </summary>
        private void InputEventManager_CanvasCoordinatesChanged(object sender, MouseCoordinateChangedEventArgs e)
        {
            _canvasCoordinates = e.Position;
            RaisePropertyChanged(() => MousePosition);
        }

        /// <summary>
        /// A change in selection affects Location, SelectedCount and HasEditor-dependent fields, so
        /// every property is refreshed.
        /// </summary>
        private void Editor_SelectedChanged(object sender, System.EventArgs e)
        {
            RaisePropertyChanged("");
        }

        private void Editor_SelectedLocationChanged(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(() => Location);
        }

        private void Editor_StatusChanged(object sender, System.EventArgs eventArgs)
        {
            RaisePropertyChanged(() => EditorStatus);
        }

        private void Editor_ElementChanged(object sender, System.EventArgs eventArgs)
        {
            RaisePropertyChanged("");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Does nothing without an editor. The attach and detach lists must stay identical, so that
        /// detaching removes exactly the handlers that attaching added.
        /// </summary>
        private void RegisterEditorEvents(bool register)
        {
            if (Editor == null)
                return;

            if (register)
            {
                Editor.InputEventManager.CanvasCoordinatesChanged += InputEventManager_CanvasCoordinatesChanged;
                Editor.SelectedChanged += Editor_SelectedChanged;
                Editor.SelectedLocationChanged += Editor_SelectedLocationChanged;
                Editor.StatusChanged += Editor_StatusChanged;
                Editor.ElementCollectionChanged += Editor_ElementChanged;
            }
            else
            {
                Editor.InputEventManager.CanvasCoordinatesChanged -= InputEventManager_CanvasCoordinatesChanged;
                Editor.SelectedChanged -= Editor_SelectedChanged;
                Editor.SelectedLocationChanged -= Editor_SelectedLocationChanged;
                Editor.StatusChanged -= Editor_StatusChanged;
                Editor.ElementCollectionChanged -= Editor_ElementChanged;
            }
        }

        /// <summary>
        /// The host handlers are removed first so that no later screen change can reattach the
        /// editor handlers, which are removed next.
        /// </summary>
        public override void Cleanup()
        {
            Host.CurrentScreenChanging -= Host_CurrentScreenChanging;
            Host.CurrentScreenChanged -= Host_CurrentScreenChanged;
            RegisterEditorEvents(false);

            base.Cleanup();
        }

        #endregion
    }
}

using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;
using Quaneren.PrintedGraphics;
using Quaneren.PrintedGraphics.Editor;
using Quaneren.PrintedGraphics.Editor.Tools;
using Quaneren.PrintedGraphics.Editor.Tools.Separators;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// Holds the printed graphics editor of a document while PrintShot runs: the editor is built
    /// on the table image with the marks found in it, its tools (markers, master marker,
    /// separators, margin) are offered as commands, and the confirmed entities are handed on for
    /// plotting.
    /// </summary>
    public class PrintShotEditingHost : ObservableObject
    {
        private Bitmap _image;
        private bool _setupMasterMarkerSelection;

        public PrintShotEditor Editor { get; private set; }

        public GraphicsConfirmationHelper Helper { get; private set; }

        /// <summary>
        /// Raised when the editor takes the keyboard focus.
        /// </summary>
        public event EventHandler EditorFocused;

        /// <summary>
        /// Raised with the entities of the confirmed print; a handler may cancel.
        /// </summary>
        public event EventHandler<PlotPrintedPatternEventArgs> PlotPatternRequested;

        /// <summary>
        /// A new editor for the image. setupMasterMarkerSelection starts it with the circles found
        /// in the image, for the user to pick the master marks; otherwise it starts with the marks
        /// matched to the pattern.
        /// </summary>
        public void Setup(GraphicsConfirmationHelper helper, Bitmap image, bool setupMasterMarkerSelection)
        {
            Cleanup();

            Helper = helper;
            _image = image;
            _setupMasterMarkerSelection = setupMasterMarkerSelection;

            Editor = new PrintShotEditor(helper);
            Editor.Loaded += Editor_Loaded;
            Editor.GotFocus += Editor_GotFocus;

            RaisePropertyChanged(() => Editor);
            RaisePropertyChanged(() => Helper);
        }

        private void Editor_Loaded(object sender, RoutedEventArgs e)
        {
            Editor.Loaded -= Editor_Loaded;

            // The editor starts its canvas in its own Loaded handler; the image and the elements
            // are added once that has run.
            Editor.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Editor == null)
                    return;

                Editor.RebuildBackgroundVisual(_image, false);

                var settings = Helper.Settings;
                if (_setupMasterMarkerSelection)
                {
                    Editor.AddInitialFoundCircles(Helper.FindCirclesInImage(), settings.VerticalSeparatorLocations, settings.HorizontalSeparatorLocations);
                    Editor.EnterTool(typeof(AddMasterMarkerTool));
                }
                else
                {
                    Editor.AddInitialElements(settings.VerticalSeparatorLocations, settings.HorizontalSeparatorLocations);
                }

                Editor.ZoomAll();
            }), DispatcherPriority.Background);
        }

        private void Editor_GotFocus(object sender, RoutedEventArgs e)
        {
            EditorFocused?.Invoke(this, EventArgs.Empty);
        }

        private bool HasEditor() => Editor != null;

        private void EnterTool(Type toolType)
        {
            Editor?.EnterTool(toolType);
        }

        private RelayCommand _addRemoveMarkersCommand;

        public RelayCommand AddRemoveMarkersCommand => _addRemoveMarkersCommand ??= new RelayCommand(() => EnterTool(typeof(AddRemoveMarkersTool)), HasEditor);

        private RelayCommand _addMasterMarkerCommand;

        public RelayCommand AddMasterMarkerCommand => _addMasterMarkerCommand ??= new RelayCommand(() => EnterTool(typeof(AddMasterMarkerTool)), HasEditor);

        private RelayCommand _addHorizontalSeparatorCommand;

        public RelayCommand AddHorizontalSeparatorCommand => _addHorizontalSeparatorCommand ??= new RelayCommand(() => EnterTool(typeof(AddHorizontalSeparatorTool)), HasEditor);

        private RelayCommand _addVerticalSeparatorCommand;

        public RelayCommand AddVerticalSeparatorCommand => _addVerticalSeparatorCommand ??= new RelayCommand(() => EnterTool(typeof(AddVerticalSeparatorTool)), HasEditor);

        private RelayCommand _addMarginCommand;

        public RelayCommand AddMarginCommand => _addMarginCommand ??= new RelayCommand(() => EnterTool(typeof(AddMarginTool)), HasEditor);

        private RelayCommand _removeMarginCommand;

        public RelayCommand RemoveMarginCommand => _removeMarginCommand ??= new RelayCommand(() => Editor?.RemoveMargin(), HasEditor);

        private RelayCommand _addApproximateMarkersCommand;

        public RelayCommand AddApproximateMarkersCommand => _addApproximateMarkersCommand ??= new RelayCommand(() => Editor?.AddApproximateFiducialMarkers(), HasEditor);

        private RelayCommand _removeFalsePositiveMarkersCommand;

        public RelayCommand RemoveFalsePositiveMarkersCommand => _removeFalsePositiveMarkersCommand ??= new RelayCommand(() => Editor?.RemoveFalsePositiveFiducialMarkers(), HasEditor);

        private RelayCommand _zoomAllCommand;

        public RelayCommand ZoomAllCommand => _zoomAllCommand ??= new RelayCommand(() => Editor?.ZoomAll(), HasEditor);

        /// <summary>
        /// Hands the entities placed by the confirmed marks on for plotting.
        /// </summary>
        private void Plot()
        {
            if (Editor == null)
                return;

            var masterLocations = Editor.Markers.Where(m => m.IsMaster).Select(m => m.Location).ToList();
            PlotPatternRequested?.Invoke(this, new PlotPrintedPatternEventArgs(Editor.GetPatternEntities(), masterLocations));
        }

        private RelayCommand _plotCommand;

        public RelayCommand PlotCommand => _plotCommand ??= new RelayCommand(Plot, HasEditor);

        public override void Cleanup()
        {
            if (Editor != null)
            {
                Editor.Loaded -= Editor_Loaded;
                Editor.GotFocus -= Editor_GotFocus;
                Editor.Cleanup();
                Editor = null;
                Helper = null;
                RaisePropertyChanged(() => Editor);
                RaisePropertyChanged(() => Helper);
            }

            _image = null;
        }
    }
}

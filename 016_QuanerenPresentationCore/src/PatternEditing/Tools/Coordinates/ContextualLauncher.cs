/*
 * Shows a small overlay menu on an entity's visual, with commands for the geometry and, when any
 * handle is a notch, for notch placement. The constructor stores the host, visual and handles,
 * works out the option flags and creates the view with itself as data context. ShowSticky places
 * the view and subscribes to host focus, host selection change and view focus loss. Each of these,
 * and each command, calls HideSticky, which detaches the handlers and removes the overlay.
 * ImageName maps the entity's runtime type to an image name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Quaneren.Core;
using IContextWithBindImage = Quaneren.Core.IContextWithBindImage;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.GeometryBuilders.Notches;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;
using System.Linq;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Coordinates
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ContextualLauncher : ObservableObject, IContextWithBindImage
    {
        private readonly IToolHost _host;
        private readonly EntityVisual _visual;
        private readonly ReadOnlyCollection<GeometryHandle> _handles;

        private readonly ContextualLauncherOptions _options;

        private readonly ContextualLauncherView _view;

        /// <summary>
        /// Lookup is by exact runtime type, so a subclass of a listed type gets no image; both
        /// Bezier entity types share one name.
        /// </summary>
        private readonly Dictionary<Type, string> _entityTypeImageSources = new Dictionary<Type, string>
                                                                                {
                                                                                    {typeof (LineEntity), "Line"},
                                                                                    {typeof (PolyEntity), "Polyline"},
                                                                                    {typeof (SplineEntity), "Spline"},
                                                                                    {typeof (BezierEntity), "Bezier"},
                                                                                    {typeof (BezierGroupEntity), "Bezier"},
                                                                                    {typeof (ArcEntity), "Arc"},
                                                                                    {typeof (CircleEntity), "Circle"},
                                                                                    {typeof (EllipseEntity), "Ellipse"},
                                                                                    {typeof (RectangleEntity), "Rectangle"},
                                                                                    {typeof (TextEntity), "Text"},
                                                                                    {typeof (FontEntity), "Font"}
                                                                                };
        
        #region Constructors
        public ContextualLauncher(IToolHost host, EntityVisual visual, IEnumerable<GeometryHandle> handles)
        {
            if (host == null || visual == null)
                throw new NullReferenceException("A required dependency was null or no options were specified.");

            _host = host;
            _visual = visual;
            // Copies the handles once, so later reads use a fixed list; an empty sequence is
            // allowed, and ShowSticky then anchors at the clicked point.
            _handles = handles.ToList().AsReadOnly();

            // Geometry is always set; Notch is OR-ed in for each NotchHandle, so two notch handles
            // give the same flags as one.
            _options = ContextualLauncherOptions.Geometry;
            foreach (var handle in _handles)
            {
                if (handle is NotchHandle) _options |= ContextualLauncherOptions.Notch;
            }

            // The view binds to this instance, so Options, the commands and the image properties
            // are what its bindings read.
            _view = new ContextualLauncherView {DataContext = this};
        }

        /// <summary>
        /// Utility method to associate the launcher with the containing tool host.
        /// </summary>
        /// <param name="host">The containing tool host.</param>
        /// <param name="visual">The visual to attatch the launcher to.</param>
        /// <param name="handles">The handles available for this visual.</param>
        public static void ShowSticky(IToolHost host, EntityVisual visual, IEnumerable<GeometryHandle> handles)
        {
            // The host holds the handlers that ShowSticky attaches, which keeps this launcher
            // reachable until HideSticky detaches them.
            var launcher = new ContextualLauncher(host, visual, handles);
            launcher.ShowSticky();
        }
        #endregion

        #region Events
        /// <summary>
        /// Host focus, selection change and view focus loss all close the launcher the same way.
        /// </summary>
        private void Host_Focused(object sender, EventArgs e)
        {
            HideSticky();
        }

        private void Host_SelectedChanged(object sender, EventArgs e)
        {
            HideSticky();
        }

        private void View_LostFocus(object sender, RoutedEventArgs e)
        {
            HideSticky();
        }
        #endregion

        #region Methods
        public void ShowSticky()
        {
            // Anchors at the first handle's point; with no handles it converts the host's clicked
            // point through the canvas manager, so the view appears where the user clicked.
            var point = _handles.Count > 0 ?
                _handles[0].Point :
                _host.CanvasManager.GetPosition(_host.ClickedPoint);

            _host.AddStickyOverlay(_view, point);
            // These three subscriptions are exactly the ones HideSticky removes.
            _host.Focused += Host_Focused;
            _host.SelectedChanged += Host_SelectedChanged;
            _view.LostFocus += View_LostFocus;
        }

        public void HideSticky()
        {
            // Undoes ShowSticky: detaches all three handlers so no later event reaches this
            // launcher, then removes the view from the host's overlays.
            _view.LostFocus -= View_LostFocus;
            _host.SelectedChanged -= Host_SelectedChanged;
            _host.Focused -= Host_Focused;
            _host.RemoveStickyOverlay(_view);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the flags computed in the constructor: Geometry always, plus Notch only when a
        /// NotchHandle was passed.
        /// </summary>
        public ContextualLauncherOptions Options
        {
            get { return _options; }
        }
        #endregion

        #region Commands
        #region ConfigueNotchPlacement
        private void SelectNotch()
        {
            // Hides first so the overlay and its handlers are gone before Launcher acts; passes
            // the first NotchHandle, or null if there is none.
            HideSticky();
            Launcher.SelectNotch(_host, _handles.FirstOrDefault(h => h is NotchHandle));
        }

        private RelayCommand _selectNotchCommand;
        public RelayCommand SelectNotchCommand
        {
            // Created on first read and reused after that.
            get { return _selectNotchCommand ?? (_selectNotchCommand = new RelayCommand(SelectNotch)); }
        }
        #endregion

        #region Focus Geometry
        private void FocusGeometry()
        {
            HideSticky();
            // Passes the first handle that is not a NotchHandle, or null when every handle is one
            // or the list is empty.
            Launcher.FocusGeometry(_host, _handles.FirstOrDefault(h => !(h is NotchHandle)));
        }

        private RelayCommand _focusGeometryCommand;
        public RelayCommand FocusGeometryCommand
        {
            get { return _focusGeometryCommand ?? (_focusGeometryCommand = new RelayCommand(FocusGeometry)); }
        }
        #endregion
        #endregion

        #region IContextWithBindImage Support
        public string ImageName
        {
            get
            {
                // Entity types missing from the table yield null.
                var type = _visual.Entity.GetType();
                return _entityTypeImageSources.ContainsKey(type) ?
                    _entityTypeImageSources[type] :
                    null;
            }
        }

        /// <summary>
        /// Width and height are fixed at 32.
        /// </summary>
        public int ImageWidth
        {
            get { return 32; }
        }

        public int ImageHeight
        {
            get { return 32; }
        }
        #endregion
    }
}

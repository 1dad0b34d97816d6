/*
 * Defines an abstract base for editor actions that each expose an Id and a set of Profiles and run
 * through Execute with ProfileData. When built with registerLoaded set, it waits for the inherited
 * Loaded event once and then listens to the inherited Canvas's ChangesRequested event, which
 * Cleanup detaches again. It also has helpers to draw a cross guide on the canvas and to place a
 * bitmap at the tracked input point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.Tools;
using Quaneren.Presentation.Pattern.Tools.Creating;
using Quaneren.Presentation.Pattern.Visuals;

namespace Quaneren.Presentation.Pattern
{
    public abstract class Action : InterfaceWrapper
    {
        #region Properties
        public abstract string Id { get; }

        public abstract IEnumerable<Profile> Profiles { get; }
        #endregion

        #region Constructor
        protected Action(IEditor editor, bool registerLoaded = false) : base(editor)
        {
            // Only in this case does the subscription to canvas change requests happen, so
            // Canvas_ChangesRequested overrides are never called unless registerLoaded is true.
            if (registerLoaded)
                Loaded += Editor_Loaded;
        }
        #endregion

        #region Methods
        public abstract void Execute(ProfileData data);

        public override void Cleanup()
        {
            Canvas.ChangesRequested -= Canvas_ChangesRequested;
            base.Cleanup();
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to react to canvas change requests.
        /// </summary>
        protected virtual void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            return;
        }

        protected virtual void Editor_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself first, so the canvas handler is attached only once even if Loaded
            // fires again.
            Loaded -= Editor_Loaded;
            Canvas.ChangesRequested += Canvas_ChangesRequested;
        }

        /// <summary>
        /// Prefixes the Id with '#', so an Id of "Offset" gives "#Offset".
        /// </summary>
        protected string SetupId => "#" + Id;

        public bool IsCreatingEntities
        {
            get
            {
                // True only while the current editing tool is a CreationTool that is creating and
                // has PreventUndoWhenCreating set; any other tool gives false.
                if(EditingSource.EditingTool is CreationTool editingTool)
                    return editingTool.IsCreating && editingTool.PreventUndoWhenCreating;
                return false;
            }
        }

        public virtual List<RenderDescription> AddCrossGuide(Quaneren.Core.Geometry.Point2d position)
        {
            // The descriptions are added to the canvas with no flags and also returned to the
            // caller.
            var descriptions = GuideVisualCollection.GetRenderDescriptions(new CrossGuideParameter(Editor, position, 0d, 0d, 1f)).ToList();
            Canvas.AddRenderDescriptions(
                descriptions,
                RenderDescriptionFlags.None);
            return descriptions;

        }

        protected void TranslateBitmapDescriptionByTrackedPoint(BitmapDescription bitmapDescription)
        {
            var trackedPoint = new SharpDX.Vector2((float)(InputEventManager.TrackedPoint.X * WindowScaleManager.CurrentDpiScale.DpiScaleX), (float)(InputEventManager.TrackedPoint.Y * WindowScaleManager.CurrentDpiScale.DpiScaleX));
            var half = new SharpDX.Vector2((float)(Canvas.ActualWidth * WindowScaleManager.CurrentDpiScale.DpiScaleX) / 2, (float)(Canvas.ActualHeight * WindowScaleManager.CurrentDpiScale.DpiScaleY) / 2);
            // Translates by the point's offset from the canvas centre; at a DPI scale of 1 on an
            // 800x600 canvas, point (500,400) gives a translation of (100,100).
            bitmapDescription.Transform = SharpDX.Matrix3x2.Translation(trackedPoint - half);
        }
        #endregion
    }
}

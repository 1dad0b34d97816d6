/*
 * Tool that creates a rectangle, either by dragging on the canvas or by typing StartX, StartY,
 * Width, Height and Rotation into bound properties that rebuild the preview. The first click
 * (EnterCreation) fixes the start corner, and mouse movement (UpdateVisual) derives the width,
 * height and rotation from the opposite corner. EndCreation or Accept then hands a final corner to
 * ExitCreation, which builds a RectangleEntity and adds either it or one LineEntity per polygon
 * segment. Width, height, rotation, auto-closing and the line-element flag are read from Settings
 * in the constructor and written back in Cleanup. Pressing Tab while StartY is focused can start
 * creation from the typed coordinates alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq.Expressions;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Elements;
using Quaneren.Presentation.Pattern.Elements.Rectangle;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using IEditor = Quaneren.Presentation.Core.IPatternEditor;
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public sealed class RectangleCreationTool : CreationTool, IKeyboardFocusState, IExplicitBindingSource
    {
        /// <summary>
        /// Filled lazily on first access of the Settings property.
        /// </summary>
        private RectangleCreationToolSettings _settings;
        /// <summary>
        /// Start corner, kept equal to FirstCreatedPoint by SetStartPoint and by the StartX/StartY
        /// setters.
        /// </summary>
        private double _startX;
        private double _startY;
        /// <summary>
        /// Written directly by UpdateVisual while dragging, which skips the setters' minimum clamp
        /// and preview rebuild.
        /// </summary>
        private double _width;
        private double _height;
        private double _rotation;
        private bool _isCreatingLineElements;
        /// <summary>
        /// Set and cleared by GotKeyboardFocus/LostKeyboardFocus and read when Tab is pressed.
        /// </summary>
        private bool _isXPropertyFocused;
        private bool _isYPropertyFocused;

        public RectangleCreationTool(IEditor editor)
            : base(editor, "https://help.example/docs/product/pattern-editor/design-tab/create-tools/polygons?section=rectangle")
        {
            // Passes the stored last plotting tool reference, which Cleanup overwrites with the
            // current selection.
            GetAvailablePlottingTools(typeof(RectangleEntity), SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference);
            _width = Settings.Width;
            _height = Settings.Height;
            _rotation =  Settings.Rotation;
            // The base field is loaded here, while Cleanup saves the IsAutomaticallyClosing
            // property.
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
            _isCreatingLineElements = Settings.IsCreatingLineElements;
        }

        /// <summary>
        /// Persists the current values so the next instance of the tool starts with the last used
        /// size, rotation and options.
        /// </summary>
        public override void Cleanup()
        {
            SettingsSource.PatternEditorSettings.LastContinuousEntityPlottingToolReference = SettingsSource.ToolCollection.GetToolReference(SelectedPlottingTool);

            Settings.Width = _width;
            Settings.Height = _height;
            Settings.Rotation = _rotation;
            Settings.IsAutomaticallyClosing = IsAutomaticallyClosing;
            Settings.IsCreatingLineElements = IsCreatingLineElements;
            base.Cleanup();
        }

        /// <inheritdoc />
        public override string Name => Quaneren.Presentation.Core.Properties.Resources.RectangleCreationTool;

        /// <inheritdoc />
        public override string Description => Quaneren.Presentation.Core.Properties.Resources.RectangleCreationToolDescription;

        /// <inheritdoc />
        public override string ImageName => "Rectangle";

        public override Type ElementType => typeof(RectangleEntity);

        /// <summary>
        /// Gets the settings associated with the <see cref="RectangleCreationTool"/>.
        /// </summary>
        public RectangleCreationToolSettings Settings =>
            _settings ?? (_settings = this.GetSettings<RectangleCreationToolSettings>(true));

        /// <summary>
        /// Uses Set on the backing fields instead of the StartX/StartY setters, so no preview
        /// rebuild is triggered here.
        /// </summary>
        private void SetStartPoint(Point2d point)
        {
            Set(() => StartX, ref _startX, point.X);
            Set(() => StartY, ref _startY, point.Y);
            FirstCreatedPoint = point;
        }

        protected override void UpdateCreation(ProfileData data = null)
        {
            base.UpdateCreation(data); 
            // Before the first click the start point follows the last mutation point, so
            // StartX/StartY show the cursor position.
            if(!IsCreating)
            SetStartPoint(LastMutationCanvasPoint);
           
        }
    

        /// <summary>
        /// The second point is offset by 0.0195 in X and -0.0195 in Y and rotated about the first;
        /// e.g. first (10,10) at rotation 0 gives (10.0195, 9.9805), so the two points never
        /// coincide.
        /// </summary>
        protected override IEnumerable<Point2d> GetCreationPoints()
        {
             yield return FirstCreatedPoint;
             //Fixes issue with rotation = 0 when 2 points are the same
             yield return (new Point2d(FirstCreatedPoint.X + 0.0195, FirstCreatedPoint.Y - 0.0195)).RotateAbout(FirstCreatedPoint, _rotation);
        }


        /// <inheritdoc/>
        protected override GeometryPoint MutationGeometryPoint => Visual?.GetGeometryPoint(RectangleGeometryPointProperty.B);

        /// <inheritdoc />
        protected override Entity BuildEntity(IList<Point2d> points)
        {
            // Any other count yields null; ExitCreation casts the result and always passes two
            // points.
            if (points.Count != 2)
                return null;

            // The layout tuple is used as width (Item1), height (Item2) and rotation (Item3).
            var rectLayout = RectangleGeometryPointBuilder.GetRectangleLayout(points[0], points[1], _rotation);

            // Falls back to the editor's reference layer when no plotting layer is selected.
            var layer = GetSelectedPlottingLayer() ?? EditingSource.ReferenceLayer;

            // Corner a comes from _startX/_startY while creating, otherwise from the last clicked
            // point; points[0] itself is not used for it.
            return new RectangleEntity(
                layer: layer,
                secondaryLayers: new List<Layer>().AsReadOnly(),
                seam: new Seam(layer, 0),
                dynamicEntities: new DynamicEntityCollection().AsReadOnly(),
                a: (IsCreating) ? new Point2d(_startX, _startY) : LastClickedCanvasPoint,
                width: new PositiveDouble(rectLayout.Item1),
                height: new PositiveDouble(rectLayout.Item2),
                rotation: rectLayout.Item3);
           
            
        }

        /// <summary>
        /// Splits the rectangle into one LineEntity per segment of its polygon geometry, each
        /// carrying the rectangle's layers, seam, dynamic entities, extension styles and order.
        /// </summary>
        private static IEnumerable<Entity> BuildLineEntities(RectangleEntity e)
            => e.AsPoly.Geometry.Segments.Select(s => new LineEntity(e.Layer, e.SecondaryLayers, s, e.Seam, e.DynamicEntities, e.ExtensionStyles, e.Order));


        /// <inheritdoc />
        protected override EntityVisualBuildOptions VisualPreviewBuildOptions => EntityVisualBuildOptions.GeometryPoints;

        protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true)
        {

            base.EnterCreation(point, isCreatingVisualPreview);
            SetStartPoint(point);
            // Layout of a rectangle whose corners are both the click point, used to reset Width
            // and Height at the start of a drag.
            var rectLayout = RectangleGeometryPointBuilder.GetRectangleLayout(point, point, _rotation);
            Set(() => Width, ref _width, rectLayout.Item1);
            Set(() => Height, ref _height, rectLayout.Item2);
        }



        /// <inheritdoc />
        protected override void EndCreation(ProfileData data)
        {
            // Ignored when no rectangle is being created.
            if (!IsCreating)
                return;

            // A modifier-key profile ends at the last mutation point, which is the squared corner
            // while in AxisDrag; otherwise the last clicked point is used.
            if (data.Profile is ModifierKeyProfile)
            {
                ExitCreation(LastMutationCanvasPoint);
                return;
            }

           

            ExitCreation(LastClickedCanvasPoint);
        }

        /// <inheritdoc />
        protected override void ExitCreation(Point2d point)
        {
            // The corner is rebuilt as start plus (width, height) rotated by the layout rotation;
            // e.g. start (0,0), width 3, height 2, rotation 0 gives (3,2).
            var rectLayout = RectangleGeometryPointBuilder.GetRectangleLayout(FirstCreatedPoint, point, _rotation);
            point = FirstCreatedPoint + new Point2d(rectLayout.Item1, rectLayout.Item2).Rotate(rectLayout.Item3);


            var e = (RectangleEntity)BuildEntity(new[] { FirstCreatedPoint, point });
             

            if (!IsCreatingLineElements)
            {
                // The report takes only the rectangle here, while the line-element branch gives it
                // both the segments and the rectangle.
                var report = new RectangleCreationToolReport(e);
                AddEntity(e, report, false, IsAutomaticallyClosing);
            }
            else
            {
                var childEntities = new ReadOnlyCollection<Entity>(BuildLineEntities(e).ToList());          
                var report = new RectangleCreationToolReport(childEntities, e);
                AddEntities(childEntities, report, false, IsAutomaticallyClosing);
            }

            // Runs after the entities have been added.
            base.ExitCreation(point);
           
        }

        /// <inheritdoc />
        protected override void UpdateVisual(Point2d point)
        {
            var rectLayout = RectangleGeometryPointBuilder.GetRectangleLayout(FirstCreatedPoint, point, _rotation);
            point = FirstCreatedPoint + new Point2d(rectLayout.Item1, rectLayout.Item2).Rotate(rectLayout.Item3);
            // _rotation is replaced by the layout rotation, so later layout calls during this drag
            // use the updated angle.
            _width = rectLayout.Item1;
            _height = rectLayout.Item2;
            _rotation = rectLayout.Item3;

            // Change notifications are raised through BeginInvokeOnBackground, because the fields
            // were set without Set.
            BeginInvokeOnBackground(() =>
            {
                RaisePropertyChanged(() => Width);
                RaisePropertyChanged(() => Height);
                RaisePropertyChanged(() => Rotation);
            });

            base.UpdateVisual(point);
        }


        /// <inheritdoc />
        protected override void OnSelectedPlottingToolChanged()
        {
            base.OnSelectedPlottingToolChanged();

            // Only a live preview with a chosen tool is recoloured.
            if (!IsCreating || SelectedPlottingTool == null)
                return;

            var brush = Editor.Brushes.Tools[SelectedPlottingTool];

            // Only GeometryElement descriptions get the selected tool's brush; the canvas is then
            // re-rendered to show it.
            foreach (var description in Visual.EntityRenderDescriptions)
            {
                if (description.Element is GeometryElement element)
                    element.Brush = brush;
            }

            Canvas.Render();
        }

        /// <summary>
        /// Builds a square corner from the larger of the two axis distances to the tracked point;
        /// e.g. start (0,0) and tracked (4,-1) give distance 4, so the corner is (4,4) rotated by
        /// the layout rotation.
        /// </summary>
        private Point2d GetEqualizedRectanglePoint()
        {
            var _equalizedDistance = Math.Max(Math.Abs(InputEventManager.TrackedCanvasPoint.X - FirstCreatedPoint.X), Math.Abs(InputEventManager.TrackedCanvasPoint.Y - FirstCreatedPoint.Y));

            var rectLayout = RectangleGeometryPointBuilder.GetRectangleLayout(FirstCreatedPoint, InputEventManager.TrackedCanvasPoint.ToPoint2d(),_rotation);
            return FirstCreatedPoint + new Point2d(_equalizedDistance, _equalizedDistance).Rotate(rectLayout.Item3);
        }
        
        protected override Point2d LastMutationCanvasPoint
        {
            get
            {
                // In the AxisDrag state every mutation point is replaced by the squared corner.
                return CurrentState is AxisDrag ? GetEqualizedRectanglePoint() : base.LastMutationCanvasPoint;
            }
        }

        public override void Focus()
        {
            // During creation focus goes to Width, since the start point is already fixed.
            if (IsCreating)
            {
                Focus(RectangleCreationToolFocusProperty.Width);
                return;
            }

            Focus(RectangleCreationToolFocusProperty.StartX);
        }

        /// <summary>
        /// Start corner and opposite corner from the typed properties; e.g. start (1,1), width 2,
        /// height 3, rotation 0 give (3,4).
        /// </summary>
        private IEnumerable<Point2d> GetPropertyPoints()
        {
            var p1 = new Point2d(_startX, _startY);
            var p2 = new Point2d(_startX + _width, _startY + _height).RotateAbout(p1, _rotation);
            yield return p1;
            yield return p2;
        }

        ///Update visual preview from changeset/updated properties
        protected override void RebuildVisualPreview()
        {
            if (!IsCreating)
                return;

            var data = GetVisualDataSource();
            // Uses the property-derived points, so typed values drive the preview instead of the
            // mouse.
            var entity = BuildEntity(GetPropertyPoints().ToList());
            Canvas.RequestChanges(new RebuildVisualPreviewParameter(data, entity, VisualPreviewBuildOptions));
        }

      
        /// <summary> 
        /// Gets or sets the x coordinate value.
        /// </summary>
        public double StartX
        {
            get { return _startX; }
            set
            {
                // Differences below float.Epsilon count as no change, so no notification or
                // rebuild happens.
                if (Math.Abs(_startX - value) < float.Epsilon)
                    return;

                Set(() => StartX, ref _startX, value);
                // Keeps FirstCreatedPoint in step so later layout calculations start from the
                // typed X.
                FirstCreatedPoint = new Point2d(value, FirstCreatedPoint.Y);
                RebuildVisualPreview();
            }
        }

        /// <summary> 
        /// Gets or sets the y coordinate value.
        /// </summary>
        public double StartY
        {
            get { return _startY; }
            set
            {
                if (Math.Abs(_startY - value) < float.Epsilon)
                    return;

                Set(() => StartY, ref _startY, value);
                FirstCreatedPoint = new Point2d(FirstCreatedPoint.X, value);
                RebuildVisualPreview();
            }
        }

        /// <summary> 
        /// Gets or sets the width value.
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                if (Math.Abs(_width - value) < float.Epsilon)
                    return;

                // Values under 0.0195, including zero and negatives, are stored as 0.0195; the
                // equality check above compares the unclamped value.
                Set(() => Width, ref _width, Math.Max(value, 0.0195));
                RebuildVisualPreview();
            }
        }

        /// <summary> 
        /// Gets or sets the height value.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set
            {
                if (Math.Abs(_height - value) < float.Epsilon)
                    return;

                Set(() => Height, ref _height, Math.Max(value, 0.0195));
                RebuildVisualPreview();
            }
        }

        /// <summary> 
        /// Gets or sets the rotation value.
        /// </summary>
        public double Rotation
        {
            get { return _rotation; }
            set
            {
                // The angle goes through ConstrainAngle before the comparison, so an input that
                // constrains to the current angle causes no rebuild.
                var rotation = value.ConstrainAngle(true);

                if (Math.Abs(_rotation - rotation) < float.Epsilon)
                    return;

                Set(() => Rotation, ref _rotation, rotation);
                RebuildVisualPreview();
            }
        }

        public bool IsCreatingLineElements
        {
            get { return _isCreatingLineElements; }
            set{ Set(() => IsCreatingLineElements, ref _isCreatingLineElements, value);}
        }

        public void GotKeyboardFocus(object source)
        {
            // Other focus sources are ignored.
            if (source.Equals(RectangleCreationToolFocusProperty.StartX))
                _isXPropertyFocused = true;

            if (source.Equals(RectangleCreationToolFocusProperty.StartY))
                _isYPropertyFocused = true;
        }

        public void LostKeyboardFocus(object source)
        {
            if (source.Equals(RectangleCreationToolFocusProperty.StartX))
                _isXPropertyFocused = false;

            if (source.Equals(RectangleCreationToolFocusProperty.StartY))
                _isYPropertyFocused = false;
        }

        /// <summary>
        /// Raised with the focused property so the view can push that field's pending input into
        /// its binding.
        /// </summary>
        public event EventHandler<EventArgs<object>> BindingSourceUpdate;

        /// <summary>
        /// Shift held does nothing. With StartX focused, only X is pushed. With StartY focused, Y
        /// is pushed and, if not yet creating, creation starts at the typed point. Width and Height
        /// are then reset to the Settings defaults, overriding the values EnterCreation computed.
        /// </summary>
        private void UpdatePropertySourcesAndCreationMode()
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                return;

            if (_isXPropertyFocused)
            {
                BindingSourceUpdate?.Invoke(this, new EventArgs<object>(RectangleCreationToolFocusProperty.StartX));
                return;
            }

            if (!_isYPropertyFocused)
                return;

            BindingSourceUpdate?.Invoke(this, new EventArgs<object>(RectangleCreationToolFocusProperty.StartY));

            if (!IsCreating)
            {
                EnterCreation(new Point2d(_startX, _startY), true);
                Set(() => Width, ref _width, Settings.Width);
                Set(() => Height, ref _height, Settings.Height);
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Tab is handled after the base key processing.
        /// </summary>
        protected override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);

            if (e.Key == Key.Tab)
                UpdatePropertySourcesAndCreationMode();
        }


        /// <inheritdoc/>
        protected override bool CanAccept() => IsCreating && _width > 0.01 && _height > 0.01;

        /// <inheritdoc/>
        protected override void Accept(ProfileData data = null)
        {
            if (!IsCreating)
                return;

            // With the view focused the mouse-derived point is used; otherwise the corner comes
            // from the typed properties.
            var newPoint = View.IsKeyboardFocused ? LastMutationCanvasPoint : GetPropertyPoints().Last();
            ExitCreation(newPoint);
        }

        /// <summary>
        /// The Ctrl and Shift entries carry modifier flags; the others have none.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
             yield return new HelpTextItem("LMB", Quaneren.Presentation.Pattern.Properties.Resources.RectangleCreationToolHelpTextForLmb);  
             yield return new HelpTextItem("Ctrl", Quaneren.Presentation.Pattern.Properties.Resources.RectangleCreationToolHelpTextForCtrl, ModifierFlags.Ctrl);
             yield return new HelpTextItem("Shift", Quaneren.Presentation.Pattern.Properties.Resources.RectangleCreationToolHelpTextForShift, ModifierFlags.Shift);
             yield return new HelpTextItem("Tab", Quaneren.Presentation.Pattern.Properties.Resources.FocusPropertiesHelpText);
             yield return new HelpTextItem("Esc", Quaneren.Presentation.Pattern.Properties.Resources.CancelElementCreationHelpText);
        }
        

    }
}

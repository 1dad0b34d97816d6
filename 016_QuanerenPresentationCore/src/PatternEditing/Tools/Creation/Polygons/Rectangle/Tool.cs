/*
 * Lets the user create a rectangle entity in two ways: by dragging from a corner, or by typing
 * start X, start Y, width, height and rotation into a panel whose data context is the tool. Both
 * ways meet in GetSource, which turns two corner points into an anchor, a positive width and
 * height and a rotation, and in MakeEntity, which builds the entity from that source. While
 * creating, each typed edit rebuilds the preview, and Navigate moves focus, starts creation or
 * accepts it. Width, height and rotation are loaded from the stored settings on construction and
 * written back on Cleanup where their update flags are set.
 */
using Quaneren.Core.Entities;
using Layer = Quaneren.Core.Layer;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.GeometryBuilders.Polygons;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Polygons.Rectangle
{
    /// <summary>
    /// Tool to create rectangles.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public sealed class Tool : CreationTool
    {
        #region Private Fields

        /// <summary>
        /// Created on the first read of View. Focus and the navigation methods use its text boxes,
        /// so View must have been read before they run.
        /// </summary>
        private ToolPanelView _view;

        /// <summary>
        /// Corner where creation starts. It is typed in, or it follows the cursor through
        /// TrackPosition while the tool is idle and nothing is selected.
        /// </summary>
        private double _startX;

        private double _startY;

        /// <summary>
        /// Applied about the start corner by GetPoints, and compared against multiples of pi once
        /// constrained in GetSource.
        /// </summary>
        private double _rotation;

        /// <summary>
        /// Width and height start at 1.0 and keep that value when no stored settings exist.
        /// </summary>
        private double _width = 1.0D;

        private double _height = 1.0D;

        #endregion Private Fields

        #region Public Constructors

        /// <inheritdoc />
        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Object" /> class.
        /// </summary>
        public Tool(IToolHost host, Branch branch) :
            base(host, branch)
        {
            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            // A null settings object leaves the field defaults in place.
            if (settings == null)
                return;

            _width = settings.Width;
            _height = settings.Height;
            _rotation = settings.Rotation;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <inheritdoc />
        public override string Name
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.RectangleCreationTool; }
        }

        /// <inheritdoc />
        public override string Description
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.RectangleCreationToolDescription; }
        }

        /// <inheritdoc />
        public override Type ElementType => typeof(RectangleEntity);

        /// <summary>
        /// Created only once and given this tool as its data context.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });


        public override string ImageName => "Rectangle";

        #endregion Public Properties

        #region Public Methods

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Only values whose update flag is set are copied back. Save runs only when a settings
            // object exists, and base cleanup runs either way.
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (settings != null)
            {

                if (settings.WidthUpdate)
                {
                    settings.Width = Width;
                }

                if (settings.HeightUpdate)
                {
                    settings.Height = Height;
                }

                if (settings.RotationUpdate)
                {
                    settings.Rotation = Rotation;
                }
                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }


        public override void Focus()
        {
            // While creating, focus goes to the width box so dimensions can be typed next.
            // Otherwise the selection is cleared and focus goes to the start X box to begin a
            // typed rectangle.
            base.Focus();

            if (IsCreating)
            {
                _view.WidthTextBox.Focus();
            }
            else
            {
                Host.DeselectAll();
                _view.StartXTextBox.Focus();
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <inheritdoc />
        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            yield return InitialCreationPoint;
            // The second point is offset by 0.01 on both axes, so the first preview has a non-zero
            // size before any drag.
            yield return InitialCreationPoint + new Point2d(0.01, 0.01);
        }

        /// <inheritdoc />
        protected override CreationSource GetSource(IEnumerable<Point2d> points)
        {
            var pointArray = points.ToArray();

            // Anything other than exactly two points gives no source, and callers then skip the
            // preview or the creation.
            if (pointArray.Length != 2)
                return null;

            var actualRotation = _rotation.ConstrainAngle(true);
            var pointA = pointArray[0];
            var pointB = pointArray[1];
            // Rotating B about A by the negative rotation puts the offset into the rectangle's own
            // axes, so its X and Y are the signed side lengths.
            var point = (pointB.RotateAbout(pointA, -actualRotation) - pointA);
            var actualWidth = System.Math.Abs(point.X);
            var actualHeight = System.Math.Abs(point.Y);

            // Sides below 0.001 are raised to 0.001, so the entity always gets a positive width
            // and height.
            var width = actualWidth < 0.001 ? 0.001 : actualWidth;
            var height = actualHeight < 0.001 ? 0.001 : actualHeight;
            // The angle of the offset picks the quadrant of B around A. Example: rotation 0, A
            // (0,0), B (-2,1) gives an angle of about 153 degrees. The rotation then becomes 90
            // degrees, and width 2 and height 1 swap to width 1 and height 2. The rectangle
            // anchored at A, with its local x axis pointing up, then reaches B.
            var rotation = point.Angle.ConstrainAngle(true);

            // Depending on the quadrant of B relative to A, the polygon rotation is offset by 90, 180 or 270 degrees
            // and for 90 and 270 degrees the width and height need to be swapped.
            if (rotation >= System.Math.PI / 2 && rotation < System.Math.PI)
            {
                actualRotation = actualRotation + System.Math.PI / 2;
                width = width.Swap(ref height);
            }
            else if (rotation >= System.Math.PI && rotation < 3 * System.Math.PI / 2)
            {
                // In the third quadrant a 180-degree turn flips both axes, so the sides keep their
                // order.
                actualRotation = actualRotation + System.Math.PI;
            }
            else if (rotation >= 3 * System.Math.PI / 2 && rotation < 2 * System.Math.PI)
            {
                actualRotation = actualRotation + 3 * System.Math.PI / 2;
                width = width.Swap(ref height);
            }

            // A stays the anchor in every quadrant; only the rotation and the order of the sides
            // change.
            return new RectangleCreationSource(Visual, GetLayer(), pointA, width, height, actualRotation);
        }

        /// <inheritdoc />
        protected override Entity MakeEntity(object state)
        {
            // state must be a RectangleCreationSource, as produced by GetSource.
            var source = (RectangleCreationSource)state;
            // The entity starts with no extra layers, a zero seam on its own layer and no dynamic
            // entities. Width and height are positive because of the 0.001 floor applied earlier.
            return new RectangleEntity(source.Layer, new List<Layer>().AsReadOnly(), new Seam(source.Layer, 0.0D), new DynamicEntityCollection().AsReadOnly(), source.Start, new PositiveDouble(source.Width), new PositiveDouble(source.Height), source.Rotation);
        }

        /// <inheritdoc />
        protected override IEnumerable<GeometryHandle> MutationHandles
        {
            get
            {
                // Without a preview visual there is no handle to drag.
                if (Visual == null)
                    yield break;

                // Only the opposite-corner handle is exposed, so a drag resizes the rectangle
                // while A stays fixed.
                yield return Visual.Handles.GetHandle(RectangleHandleProperty.PointB);
            }
        }

        /// <inheritdoc />
        protected override bool ForceVisualMutation(Point point)
        {
            var goodness = base.ForceVisualMutation(point);

            var entity = (RectangleEntity)Visual.Entity;

            var pointA = InitialCreationPoint;
            var pointB = GetLastMutationPoint();
            // Recomputes the sides from the dragged point in the entity's own rotation, with the
            // same 0.001 floor as GetSource.
            var notRotatedPoint = (pointB.RotateAbout(pointA, -entity.Rotation) - pointA);
            var actualWidth = System.Math.Abs(notRotatedPoint.X);
            var actualHeight = System.Math.Abs(notRotatedPoint.Y);

            var width = actualWidth < 0.001 ? 0.001 : actualWidth;
            var height = actualHeight < 0.001 ? 0.001 : actualHeight;

            // Calling Set on the backing fields instead of the Width and Height setters avoids
            // RebuildVisual and Navigate during a drag.
            Set(() => Width, ref _width, width);
            Set(() => Height, ref _height, height);

            return goodness;
        }

        /// <inheritdoc />
        protected override void TrackPosition(ProfileData data)
        {
            base.TrackPosition(data);

            // The start fields follow the cursor only while idle with nothing selected, so they
            // stop changing once creation begins or something is selected.
            if (IsCreating || Host.Visuals.SelectedInteractable.Any())
                return;

            var point = GetLastMutationPoint();
            Set(() => StartX, ref _startX, point.X);
            Set(() => StartY, ref _startY, point.Y);
        }

        /// <inheritdoc />
        protected override void EnterCreation(Point2d point)
        {
            base.EnterCreation(point);

            // Seeds the start fields with the creation point, so the panel values and GetPoints
            // agree.
            Set(() => StartX, ref _startX, point.X);
            Set(() => StartY, ref _startY, point.Y);
        }

        /// <inheritdoc />
        protected override void ExitCreation(Point2d point)
        {
            base.ExitCreation(point);

            // A release within 0.0001 of the start produces no rectangle: the preview is removed
            // and nothing is added. With typed input, a width and height of 0 make B equal A and
            // end here too.
            if (point.DistanceTo(InitialCreationPoint) < 0.0001)
            {
                Host.RemoveVisual(Visual);
                Visual = null;
                return;
            }

            var source = GetSource(new[] { InitialCreationPoint, point });

            if (source == null)
                return;

            // The add sits between Record and Stop, labelled as creating a rectangle.
            Host.UndoRedo.Record(new[] { Visual });
            Host.PatternManager.Add(source, MakeEntity, AddToHost, true);
            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.CreatedRectangleElement);
            // Clearing Visual detaches the finished preview, so the next creation builds a new
            // one.
            Visual = null;
        }

        /// <inheritdoc />
        protected override void OnCloseRequested(CloseToolEventArgs e)
        {
            // this should close the tool unless we are currently creating
            if (IsCreating)
            {
                // If the tool has been closed we need to abort all of our work.
                Cancel(null);
                return;
            }

            base.OnCloseRequested(e);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Turns the typed start into a creation: it enters creation at StartX and StartY, builds
        /// the preview from the current sizes and moves focus to width.
        /// </summary>
        private void StartKeyNavigation()
        {
            EnterCreation(new Point2d(_startX, _startY));
            RebuildVisual();
            _view.WidthTextBox.Focus();
        }


        private void EndKeyNavigation()
        {
            // Accept does nothing unless the tool is creating.
            Accept();
        }


        /// <summary>
        /// Called after each panel value is set, with the box it came from. With Shift held, focus
        /// steps back one box, and X has no earlier box. Going forward, finishing Y while idle
        /// starts creation and finishing Rotation while creating accepts; other forward cases do
        /// nothing here.
        /// </summary>
        private void Navigate(LastTextBoxFocused last)
        {
            // Navigate backwards
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                switch (last)
                {
                    case LastTextBoxFocused.Y:
                        _view.StartXTextBox.Focus();
                        break;
                    case LastTextBoxFocused.Width:
                        _view.StartYTextBox.Focus();
                        break;
                    case LastTextBoxFocused.Height:
                        _view.WidthTextBox.Focus();
                        break;
                    case LastTextBoxFocused.Rotation:
                        _view.HeightTextBox.Focus();
                        break;
                }
            }
            // Navigate forwards
            else
            {
                if (last == LastTextBoxFocused.Y && !IsCreating)
                {
                    StartKeyNavigation();
                }
                else if (last == LastTextBoxFocused.Rotation && IsCreating)
                {
                    EndKeyNavigation();
                }
            }
        }


        /// <inheritdoc />
        protected override void KeyDown(KeyEventArgs e)
        {
            // Return goes to EndKeyNavigation and Escape cancels. Both are marked handled, and
            // other keys are left alone.
            switch (e.Key)
            {
                case Key.Return:
                    EndKeyNavigation();
                    e.Handled = true;
                    break;

                case Key.Escape:
                    Cancel(null);
                    e.Handled = true;
                    break;
            }
        }



        private IEnumerable<Point2d> GetPoints()
        {
            var pointA = new Point2d(_startX, _startY);
            // B is the corner diagonal from A, rotated about A. Example: start (0,0), width -2,
            // height 1, rotation 0 gives B (-2,1), which GetSource turns into rotation 90 degrees,
            // width 1 and height 2.
            var pointB = new Point2d(_startX + _width, _startY + _height).RotateAbout(pointA, _rotation);

            yield return pointA;
            yield return pointB;
        }

        private void RebuildVisual()
        {
            // A preview exists only while creating; before that, edits just change the fields.
            if (!IsCreating)
                return;

            var source = GetSource(GetPoints());

            if (source == null)
                return;

            var entity = MakeEntity(source) as RectangleEntity;

            if (entity == null)
                return;

            // Remove any previous preview that we were using
            if (Visual != null)
                Host.RemoveVisual(Visual);

            // A new visual is added on every rebuild instead of changing the old one, then
            // OnSelectedChanged is raised on the host.
            Visual = Host.AddVisual(entity, true, true);
            Host.OnSelectedChanged();
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// Gets or sets the key creation x co-ordinate.
        /// </summary>
        public double StartX
        {
            get { return _startX; }
            // Each setter stores the value, rebuilds the preview while creating, then passes its
            // box to Navigate.
            set
            {
                Set(() => StartX, ref _startX, value);
                RebuildVisual();
                Navigate(LastTextBoxFocused.X);
            }
        }

        /// <summary>
        /// Gets or sets the key creation y co-ordinate.
        /// </summary>
        public double StartY
        {
            get { return _startY; }
            set
            {
                Set(() => StartY, ref _startY, value);
                RebuildVisual();
                Navigate(LastTextBoxFocused.Y);
            }
        }

        /// <summary>
        /// Gets or sets the key x length.
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                Set(() => Width, ref _width, value);
                RebuildVisual();
                Navigate(LastTextBoxFocused.Width);
            }
        }

        /// <summary>
        /// Gets or sets the key y length.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set
            {
                Set(() => Height, ref _height, value);
                RebuildVisual();
                Navigate(LastTextBoxFocused.Height);
            }
        }

        /// <summary>
        /// Gets or sets the rotation.
        /// </summary>
        public double Rotation
        {
            get { return _rotation; }
            // Setting rotation while creating also accepts the rectangle through Navigate.
            set
            {
                Set(() => Rotation, ref _rotation, value);
                RebuildVisual();
                Navigate(LastTextBoxFocused.Rotation);
            }
        }

        protected override bool CanAccept()
        {
            // Accept is offered only during creation.
            return IsCreating;
        }

        protected override void Accept()
        {
            if (!IsCreating)
                return;

            // The points come from the typed fields rather than the mouse, so accepting uses
            // exactly the values entered.
            var points = GetPoints().ToList();
            var pointA = points[0];
            var pointB = points[1];

            // First assign the point. Now the original point won't be the mouse point.
            InitialCreationPoint = pointA;

            // Now finish it off.
            ExitCreation(pointB);
        }

        #endregion Public Properties

        /// <summary>
        /// Identifies which panel value was just set, so Navigate can choose the next focus or
        /// action.
        /// </summary>
        private enum LastTextBoxFocused
        {
            X,
            Y,
            Width,
            Height,
            Rotation
        }
    }
}

/*
 * Creates an angle constraint at a template point, measured between its first two connected
 * points. In state None, mouse moves activate a point set and the first click fixes an initial
 * offset, measures the angle into NativeValue, enters Initial and adds a preview. In Initial,
 * mouse moves feed a clamped Offset, and offset changes redraw the preview through
 * OffsetChangedAction; a second click accepts and returns to None. The properties allow offset
 * edits only in Initial, and the State setter notifies them on every state change.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Constraints.Angle;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Constraints;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Plugin.Templates.UI.Tools.Creation.Constraints.Angle
{
    internal sealed class Tool : MultiEntityControlCreationTool
    {
        public Tool(IEditor editor) : base(editor)
        {
            // The properties redraw the preview through ModifyVisual when the offset changes, and
            // allow offset edits only while State is Initial.
            Properties = new AngleConstraintProperties(editor, null, ControlType)
            {
                OffsetChangedAction = ModifyVisual,
                CanChangeOffsetFunction = () => State == ToolState.Initial
            };
            SetStatusText(Resources.SelectAngleStatus);
        }

        public AngleConstraintProperties Properties { get; }
        protected override ControlProperties ControlProperties { get { return Properties; } }
        public override bool CanBeCreatedWithoutSelection { get { return false; } }
        public override string Name { get { return Resources.CreateAngleConstraint; } }

        protected override ToolState State
        {
            get { return base.State; }
            set
            {
                base.State = value;
                // The notification follows base.State so CanChangeOffsetFunction reads the new
                // state.
                Properties.RaiseCanChangeOffsetChanged();
            }
        }

        public override Type ElementType { get { return typeof(AngleConstraint); } }
        protected override ControlPositionerType ControlType { get { return ControlPositionerType.Angle; } }
        protected override Cursor SubsequentStateCursor { get { return Cursors.SizeAll; } }

        private double Offset
        {
            set
            {
                // A change smaller than 1e-05 from the current offset is ignored.
                if (System.Math.Abs(Properties.NativeOffset - value) < 1e-05) return;

                var point = ActiveSet.Point.Point;
                // GetControl, GetControlValue and MakeControlVisual all use ConnectedPoints[0] and
                // [1] as the two arms, in the same order.
                var p1 = SelectedPattern.Pattern.TemplatePoints[point.ConnectedPoints[0]];
                var p2 = SelectedPattern.Pattern.TemplatePoints[point.ConnectedPoints[1]];
                var maxDistance1 = point.DistanceTo(p1);
                var maxDistance2 = point.DistanceTo(p2);

                // The sign is dropped, and the offset is capped at the shorter arm. Example: arms
                // 10 and 4, value -7 gives 7, which exceeds 4, so the offset becomes 4; value 3
                // stays 3.
                var val = System.Math.Abs(value);
                if (val > maxDistance1 || val > maxDistance2)
                    val = maxDistance1 > maxDistance2 ? maxDistance2 : maxDistance1;

                Properties.SetOffset(val);
            }
        }

        public override global::Templates.Engine.Controls.Control GetControl()
        {
            var point = ActiveSet.Point.Point;
            return new AngleConstraint(point.Id, point.ConnectedPoints[0], point.ConnectedPoints[1],
                Properties.VariableName, Properties.NativeValue, Properties.NativeOffset);
        }

        protected override double GetControlValue()
        {
            var point = ActiveSet.Point.Point;
            // The angle at the point between its two neighbours, in degrees, as the engine measures
            // it (its ControlValueProvider is internal to Templates.Engine).
            return Quaneren.Core.Mathematics.CallabexMath.ToDegrees(global::Templates.Engine.Utilities.EngineUtilities.FindAngleBetweenPoints(
                SelectedPattern.Pattern.TemplatePoints[point.ConnectedPoints[0]],
                point, SelectedPattern.Pattern.TemplatePoints[point.ConnectedPoints[1]]));
        }

        /// <summary>
        /// The preview draws the current NativeOffset between the two arm points, with an empty
        /// label, scaled by the viewer's ScaleFactor.
        /// </summary>
        private RenderDescriptions MakeControlVisual()
        {
            var point = SelectedPattern.Pattern.TemplatePoints[ActiveSet.Point.Point.ConnectedPoints[0]];
            var endPoint = SelectedPattern.Pattern.TemplatePoints[ActiveSet.Point.Point.ConnectedPoints[1]];
            return ControlVisualBuilder.BuildAngleConstraintRenderDescriptions(
                Editor.GetVisualDependencies(),
                PatternLocationTransform,
                Properties.NativeOffset,
                ActiveSet.Point.Point,
                point,
                endPoint,
                "",
                Canvas.Viewer.ScaleFactor,
                Brush);
        }

        protected override void ModifyVisual()
        {
            // The canvas swaps the old descriptions for the new ones, and CreationVisual keeps the
            // same list instance, refilled, so the next replace finds what is currently drawn.
            var control = MakeControlVisual();
            Canvas.ReplaceRenderDescriptions(CreationVisual, control);
            CreationVisual.Clear();
            CreationVisual.AddRange(control);
        }

        protected override bool IsPointValid(TemplatePoint point)
        {
            return ToolUtilities.IsPointValidForAngle(point, SelectedPattern.Pattern);
        }

        protected override bool IsValidEntityNeighbor(TemplatePoint point, Entity entity)
        {
            return ToolUtilities.PointIsOnEntity(point, entity);
        }

        protected override void HandleMouseMove(ProfileData data)
        {
            var point = Editor.InputEventManager.TrackedPoint;
            switch (State)
            {
                case ToolState.None:
                    SetViewCursor(TryActivateSet(point.ToVector2()) ? Cursors.Hand : null);
                    break;
                case ToolState.Initial:
                    // Both position arguments are the point shifted by the pattern Location into
                    // canvas space; the result passes through the Offset setter's clamp.
                    Offset = ControlOffsetProvider.GetOffset(Canvas.Viewer, ControlType, point.ToPoint(),
                        ActiveSet.Point.Point, ActiveSet.Point.Point.Point + SelectedPattern.Pattern.Location,
                        ActiveSet.Point.Point.Point + SelectedPattern.Pattern.Location, ActiveSet.Point.Point, ActiveSet.Point.Point, 0);
                    break;
            }
        }

        protected override void HandleMouseDown(ProfileData data)
        {
            switch (State)
            {
                case ToolState.None:
                    if (ActiveSet == null) return;
                    // The initial offset is the distance from the cursor to the point in canvas
                    // space. It is set directly, bypassing the Offset setter's clamp, and then
                    // announced with RaiseOffsetChanged.
                    Properties.DirectSetOffset(GetCanvasPoint(Editor.InputEventManager.TrackedPoint.ToVector2()).DistanceTo(
                        ActiveSet.Point.Point + SelectedPattern.Pattern.Location));
                    Properties.RaiseOffsetChanged();
                    // The angle is measured once, at this click; later mouse moves change only the
                    // offset.
                    Properties.NativeValue = GetControlValue();
                    State = ToolState.Initial;
                    SetStatusText(Resources.DragControlStatus);
                    SetViewCursor(SubsequentStateCursor);
                    // This preview is the one ModifyVisual later replaces in place.
                    CreationVisual = MakeControlVisual();
                    Canvas.AddRenderDescriptions(CreationVisual);
                    break;
                case ToolState.Initial:
                    // Accepting comes first; switching back to None then notifies the properties,
                    // which stop offset edits.
                    Accept();
                    State = ToolState.None;
                    break;
            }
        }

        protected override void ChangeStateVisuals(ToolState newState)
        {
        }

        protected override void RequestFocus(object state)
        {
            Properties.Focus(state);
        }
    }
}

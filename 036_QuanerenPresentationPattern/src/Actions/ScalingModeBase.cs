/*
 * Base for scaling-mode actions that decides which entities show geometry points during scaling
 * and sets their selection flags. IsEntityTypeSupported filters by entity type and by whether the
 * shape is closed. SetupInteractivePoints applies the flags to every interactive entity. The
 * instance overload then re-renders the canvas.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Tools;

namespace Quaneren.Presentation.Pattern.Actions
{
    public abstract class ScalingModeBase : Action
    {
        protected ScalingModeBase(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        /// Open shapes are supported, and so are the listed types whatever their shape. A poly or
        /// spline that EditingTool reports as closed is excluded. So is any bezier, bezier group or
        /// arc whose start lies within 0.011 of its end. Any type not listed returns false.
        /// </summary>
        protected static bool IsEntityTypeSupported(Entity entity)
        {
            switch (entity)
            {
                case LineEntity _:
                    return true;
                case PolyEntity polyEntity when !EditingTool.IsClosedEntity(polyEntity):
                    return true;
                case SplineEntity splineEntity when !EditingTool.IsClosedEntity(splineEntity):
                    return true;
                case BezierEntity bezierEntity when !bezierEntity.Start.IsWithinCircle(bezierEntity.End, 0.011):
                    return true;
                case BezierGroupEntity bezierGroupEntity when !bezierGroupEntity.Start.IsWithinCircle(bezierGroupEntity.End, 0.011):
                    return true;
                case ArcEntity arcEntity when !arcEntity.Start.IsWithinCircle(arcEntity.End, 0.011):
                    return true;
                case CircleEntity _:
                    return true;
                case EllipseEntity _:
                    return true;
                case RectangleEntity _:
                    return true;
                case PointEntity _:
                    return true;
                case TextEntity _:
                    return true;
                case FontEntity _:
                    return true;
                case BarcodeEntity _:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// When isConfigured is true, supported entities show only their other geometry points and
        /// unsupported ones show none. When it is false, every interactive entity shows its other,
        /// start and end points, whatever its type.
        /// </summary>
        public static void SetupInteractivePoints(EntityVisualDictionary dictionary, bool isConfigured)
        {
            foreach (var entity in dictionary.Interactive)
            {
                dictionary[entity].IsSelectedFlags = isConfigured
                    ? IsEntityTypeSupported(entity)
                        ? SelectionVisibilityFlags.OtherGeometryPoints
                        : SelectionVisibilityFlags.None
                    : SelectionVisibilityFlags.OtherGeometryPoints
                                                               | SelectionVisibilityFlags.StartGeometryPoint | SelectionVisibilityFlags.EndGeometryPoint;
            }
        }

        protected void SetupInteractivePoints(bool isConfigured)
        {
            SetupInteractivePoints(EntityVisuals, isConfigured);

            // Rendering is needed because changing the flags alone does not redraw the visuals.
            Canvas.Render();
        }
    }
}

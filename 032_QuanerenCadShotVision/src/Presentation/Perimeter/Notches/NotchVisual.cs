/*
 * Draws one notch element. The constructor first adds the notch's own primitives, generated
 * against the parent entity, and then adds a square handle at the element's location. Both sets go
 * through the base visual's load option. The visual takes part in hit-testing only in
 * PerimeterConfirmation mode, which is also the rendering group of its handle.
 */
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.CadShotVision.Settings;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging;
using SharpDX;
using SharpDX.Direct2D1;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.CadShotVision.Presentation.Perimeter.Notches
{
    public sealed class NotchVisual : CadShotVisual
    {
        public NotchVisual( NotchElement element, ContinuousEntity parent, ICadShotEditor editor, Matrix3x2 transform, bool isVisible = true, RenderDescriptionLoadOption loadOption = RenderDescriptionLoadOption.AddToCanvas ) : base( element, editor, transform, isVisible, loadOption )
        {
            AddRenderDescriptions( CreateNotchDescriptions( element.Notch, parent, transform ) );

            AddRenderDescriptions( CreateHandleDescriptions( element, transform ) );
        }

        /// <summary>
        /// The primitives are computed from the notch and the entity it sits on, so the entity
        /// passed here must be the notch's parent. Each primitive becomes one description drawn in
        /// the configured notch color.
        /// </summary>
        private RenderDescriptions CreateNotchDescriptions( Core.Entities.Notches.Notch notch, ContinuousEntity entity, Matrix3x2 transform )
        {
            return new RenderDescriptions( notch.GetNotchPrimitives( entity )
                                                .Select( primitive => VisualBuilderHelper.CreateEntityDescription( Editor, primitive, transform, Settings.Settings.Default.NotchColor ) ) );
        }

        private IEnumerable<RenderDescription> CreateHandleDescriptions( NotchElement element, Matrix3x2 transform )
        {
            // A 6 by 6 square centred on the location, offset by half its size. Example: location
            // (10,20) gives a square from (7,17) to (13,23).
            var rectangle = new RectangleF( (float) element.Location.X - 3, (float) element.Location.Y - 3, 6, 6 );

            // The handle is stroked only, in the default perimeter color, and carries the same
            // bypass alternate as the perimeter point descriptions.
            yield return new RenderDescription( new RectangleElement( rectangle, transform, Editor.Brushes.User[ GetDefaultPerimeterColor() ],
                                                                      -1, BasicElementFlags.None,
                                                                      GeometryDrawMethod.Stroked ),
                new[]
                {
                    new AlternateElement( new BypassElement(),
                                          10f,
                                          LogicComparison.GreaterThan )
                } )
            {
                RenderingGroup = CadShotEditorMode.PerimeterConfirmation,
                ZOrder         = CadShotRenderingZOrders.Perimeter
            };
        }

        public override bool InHitTestableMode( CadShotEditorMode mode ) => mode == CadShotEditorMode.PerimeterConfirmation;

        public override ElementPerimeterType PerimeterType => ElementPerimeterType.Rectangle;
    }
}

/*
 * Undoes operations that move geometry points. Cancel restores each point through
 * RestoreGeometryPoint, then ends bitmap rendering, clears the cursor tip and sets the
 * canceled-operation state. Restoring a point shows its parent visual's dynamic entities, notch
 * points and entity parts again, and drops the bitmap-rendering flag from the visual's render
 * descriptions. It also moves the point back and resets each entity render element's geometry
 * mutation and transform. Subclasses check their own state and disable snapping before calling
 * Cancel.
 */
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core;
using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Rendering.Elements;
using System.Linq;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;
using SharpDX;

namespace Quaneren.Presentation.Pattern.Actions
{
    public abstract class CancelGeometryPointOperationBase : Action
    {
        protected CancelGeometryPointOperationBase(IEditor editor) : base(editor, false) { }

        private void RestoreGeometryPoint(GeometryPoint geometryPoint)
        {
            EntityVisualBuilder parentVisual = geometryPoint.ParentVisual;
            parentVisual.DynamicEntities.Values
                .SelectMany(l => l)
                .ForEach(d => d.IsVisible = true);
            parentVisual.NotchPoints
                .ForEach(p => p.IsVisible = true);

            //Make the entity visible
            ChangeVisibilityOfEntityParts(new[] { parentVisual.Entity }, EntityParts.All, true);

            //Restore all geometry point render descriptions first.
            Canvas.RemoveFlaggedRenderDescriptions(parentVisual.EntityRenderDescriptions.Concat(parentVisual.GeometryPoints.SelectMany(p => p.RenderDescriptions)), RenderDescriptionFlags.NormalRenderInBitmapRendering);

            // The view-space displacement becomes a canvas vector before RestorePosition. The
            // translation method then gets the restored position plus that vector: a restored (10,
            // 10) with a canvas vector of (3, -2) gives (13, 8).
            Vector2 locationDifference = ((IPatternEditor)geometryPoint.ParentVisual.Editor).Canvas.Viewer.GetCanvasVector(geometryPoint.ViewSpaceDisplacement);
            geometryPoint.RestorePosition();
            geometryPoint.TranslationMethod?.Invoke(geometryPoint, geometryPoint.Position.ToVector2() + locationDifference);
            if (!geometryPoint.IsVisible)
                geometryPoint.IsVisible = true;
            parentVisual.EntityRenderDescriptions
                .SelectMany(d => d.AlternateElements)
                .ForEach(e => e.IsRendering = true);

            //Revert geometry render descriptions back to their pervious render methods.
            foreach (RenderDescription description in parentVisual.EntityRenderDescriptions)
            {
                var element = description.Element;
                if (element != null)
                {
                    // The continue statements move on to the next description. Only a null
                    // element, or an element that is neither GeometryElement nor BitmapElement,
                    // reaches the throw below.
                    switch (element)
                    {
                        case GeometryElement geometryElement:
                            geometryElement.MutateGeometryFunction = null;
                            geometryElement.SetTransform(Matrix3x2.Identity);
                            continue;
                        case BitmapElement bitmapElement:
                            bitmapElement.Transform = Matrix3x2.Identity;
                            continue;
                    }
                }
                throw new NotSupportedException($"A render element type needs implementing!");
            }
        }

        /// <summary>
        /// Every point is restored before bitmap rendering ends. An empty sequence still ends
        /// rendering, clears the tip and sets the canceled state.
        /// </summary>
        protected void Cancel(IEnumerable<GeometryPoint> geometryPoints)
        {
            foreach (GeometryPoint geometryPoint in geometryPoints)
                RestoreGeometryPoint(geometryPoint);
            Canvas.EndBitmapRendering();
            SetCursorTip(null);
            CurrentState = new OperationCanceled(false);
        }
    }
}

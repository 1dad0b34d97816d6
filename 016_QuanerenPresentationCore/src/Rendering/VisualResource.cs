/*
 * The abstract base for drawable resources, holding render descriptions, a name index over them,
 * bounds and the lifetime manager. The copy constructor keeps only the shareable descriptions. The
 * transforming constructor rebuilds the descriptions under a matrix, points the names at the new
 * entries and works out bounds from their geometry. Dispose and DisposeUnsafe both hand off to the
 * description collection and then drop the names.
 */
using System;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering
{
    public abstract class VisualResource : ObservableObject, IDisposable
    {
        public RenderDescriptions RenderDescriptions { get; } = new RenderDescriptions();
        public NamedRenderDescriptions NamedRenderDescriptions { get; } = new NamedRenderDescriptions();

        /// <summary>
        /// Bounds stay infinite unless a derived type or the transforming constructor sets them.
        /// </summary>
        public RectangleF Bounds { get; protected set; } = RectangleF.Infinite;

        protected VisualResource(IResourceLifetimeManager lifetimeManager)
        {
            LifetimeManager = lifetimeManager ?? throw new ArgumentNullException(nameof(lifetimeManager));
        }

        protected VisualResource(VisualResource resource)
        {
            if (resource == null)
            {
                throw new ArgumentNullException(nameof(resource));
            }

            LifetimeManager = resource.LifetimeManager;
            // Only shareable descriptions are copied, and names are kept only for shareable
            // targets.
            RenderDescriptions = new RenderDescriptions(resource.RenderDescriptions.Where(d => d.IsShareable));
            NamedRenderDescriptions = new NamedRenderDescriptions(resource.NamedRenderDescriptions.Where(i => i.Value.IsShareable));
            Bounds = resource.Bounds;
        }

        protected VisualResource(VisualResource resource, Matrix3x2 transform)
        {
            // A source with no descriptions is rejected with ArgumentOutOfRangeException.
            if (resource.RenderDescriptions.Count == 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            LifetimeManager = resource.LifetimeManager;
            RenderDescriptions = new RenderDescriptions(resource.RenderDescriptions, transform);

            foreach (var i in resource.NamedRenderDescriptions.Where(i => i.Value.IsShareable))
            {
                // The position of each named description is counted among the source's shareable
                // descriptions only, and that position then indexes the new collection.
                var index = resource.RenderDescriptions.Where(d => d.IsShareable).IndexOf(i.Value);
                var value = RenderDescriptions[index];
                NamedRenderDescriptions.Add(i.Key, value);
            }

            // Bounds grows by the union with the geometry of each geometry element in the new
            // descriptions.
            RenderDescriptions.ForEach(d => d.ElementAs<GeometryElement>(e => Bounds = RectangleFExtensions.Union(Bounds, e.Geometry, 1f)));
        }

        public IResourceLifetimeManager LifetimeManager { get; }

        public virtual void Dispose()
        {
            RenderDescriptions.Dispose();
            NamedRenderDescriptions.Clear();
        }

        public virtual void DisposeUnsafe()
        {
            RenderDescriptions.DisposeUnsafe();
            NamedRenderDescriptions.Clear();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SharpDX;
using SharpDX.Direct2D1;
using Quaneren.Presentation.Core.ExtensionMethods;
using JetBrains.Annotations;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    /// <summary>
    /// A render description is used to define all the information needed to render
    /// the element to the canvas. There are various properties available to govern
    /// how an element is rendered.
    /// </summary>
    [PublicAPI]
    public class RenderDescription : IDisposable
    {
        private Int32 _isVisibleAlways;
        private AntialiasMode _antialiasMode;
        private RenderDescriptionFlags _flags;
        private Int32 _zOrder;
        private Object _renderingGroup;
        private Object _geometryBuilderKey;
        private readonly Object _lock = new object();
        /// <summary>
        /// Visible by default; stored as an int so Interlocked can switch it.
        /// </summary>
        private Int32 _isVisible = 1;

        // this is set whether the description is globally shareable
        // and not that it is manually set or when a CellGridElement
        // is set it will then disable all descriptions in that element.
        public Boolean IsShareable { get; set; } = true;
        /// <summary>
        /// Left as Guid.Empty until a caller sets it.
        /// </summary>
        public Guid InstanceId { get; set; } = Guid.Empty;

        /// <summary>
        /// Initialize a new instance of the <see cref="RenderDescription"/> where
        /// an <see cref="RenderElement"/> is defined and multiple alternate elements
        /// representing the underlying element but in bitmap form.
        /// </summary>
        /// <param name="element">Element to be rendered.</param>
        /// <param name="alternateElements">List of alternate elements used to represent the same element but at different scales.</param>
        public RenderDescription(RenderElement element, IEnumerable<AlternateElement> alternateElements = null)
        {
            Element = element ?? throw new ArgumentNullException(nameof(element));
            // Always non-null, so disposal and cloning can skip null checks.
            AlternateElements = alternateElements == null ? new AlternateElements() : new AlternateElements(alternateElements);
        }

        /// <summary>
        /// Duplicate a render description where the provided transform is
        /// apply to transform the elements in the description. An element
        /// could have alternate elements for varying scales of the source
        /// underlying elements in the element. This description must be
        /// valid, not disposed, and flagged as shareable.
        /// </summary>
        /// <param name="description">A valid description that has not been disposed and is flagged as shareable.</param>
        /// <param name="transform">Transform to translate the cloned elements by.</param>
        public RenderDescription(RenderDescription description, Matrix3x2 transform)
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));

            if (description.IsDisposed)
                throw new InvalidOperationException("Render description is already disposed.");

            if (!description.IsShareable)
                throw new InvalidOperationException("Render description is flagged as not shareable.");

            // CloneElement throws for element types it does not know.
            Element = RenderElement.CloneElement(description.Element, transform);
            AlternateElements = new AlternateElements(description.AlternateElements, transform);
            // The geometry builder key, shareability and instance id are not copied; the clone
            // starts with the defaults.
            _isVisible = description._isVisible; // I made these private on __purpose__!
            _isVisibleAlways = description._isVisibleAlways;
            _antialiasMode = description._antialiasMode;
            _flags = description._flags;
            _zOrder = description._zOrder;
            _renderingGroup = description._renderingGroup;
        }

        /// <summary>
        /// The element to be rendered.
        /// </summary>
        public RenderElement Element { get; }

        /// <summary>
        /// A list of elements used to represent the element in rendering.
        /// </summary>
        public AlternateElements AlternateElements { get; }
        
        /// <summary>
        /// Flag determines whether or not the element is rendering depending on
        /// specific situations and conditional logic.
        /// </summary>
        public Boolean IsVisible
        {
            // IsVisibleAlways overrides IsVisible, so reading IsVisible can return true right
            // after setting it to false.
            get => _isVisibleAlways == 1 || _isVisible == 1;
            set => Interlocked.Exchange(ref _isVisible, value ? 1 : 0);
        }

        /// <summary>
        /// Flag determines whether or not the <see cref="IsVisible"/> flag
        /// will be ignored to render always.
        /// </summary>
        public Boolean IsVisibleAlways
        {
            get => _isVisibleAlways == 1;
            set => Interlocked.Exchange(ref _isVisibleAlways, value ? 1 : 0);
        }

        public AntialiasMode AntialiasMode
        {
            get
            {
                lock (_lock)
                    return _antialiasMode;
            }
            set
            {
                lock (_lock)
                    _antialiasMode = value;
            }
        }

        // render description flags are ONLY used to flag conditions for the
        // underlying element. These flags do NOT replace any flags set on the element.
        // If you are changing the flags or anything relative to the geometry, that should
        // occur on the element and not on the description.
        public RenderDescriptionFlags Flags
        {
            get
            {
                lock (_lock)
                    return _flags;
            }
            set
            {
                lock (_lock)
                    _flags = value;
            }
        }

        /// <summary>
        /// The z-order of the element if one is provided.
        /// </summary>
        public Int32 ZOrder
        {
            get
            {
                lock (_lock)
                    return _zOrder;
            }
            set
            {
                lock (_lock)
                    _zOrder = value;
            }
        }

        /// <summary>
        /// If the render description was initialized with a rendering group then
        /// this key is assigned so external methods can reference the key
        /// to find the underlying group if needed.
        /// </summary>
        public Object RenderingGroup
        {
            get
            {
                lock (_lock)
                    return _renderingGroup;
            }
            set
            {
                lock (_lock)
                    _renderingGroup = value;
            }
        }

        /// <summary>
        /// Key reserved to identify the element in a manner
        /// for collections. The key is never defined or initialized
        /// by the rendering system so this can be defined for groups
        /// of elements to catalog them or other purposes where a
        /// pointer to the element is needed.
        /// </summary>
        public Object GeometryBuilderKey
        {
            get
            {
                lock (_lock)
                    return _geometryBuilderKey;
            }
            set
            {
                lock (_lock)
                    _geometryBuilderKey = value;
            }
        }

        /// <summary>
        /// Flags the description as disposed so that it will not be picked up
        /// in further rendering passes. It is an error to dispose of render
        /// elements that have not been removed from the view.
        /// </summary>
        public Boolean IsDisposed { get; private set; }

        public void Dispose()
        {
            // Releasing resources off the render thread could free geometry while a frame is being
            // drawn.
            if (!Canvas.IsOnRenderingThread())
                throw DisposeException;

            DisposeUnsafe();
        }

        /// <summary>
        /// Dispose of the description AS A REFERENCE ONLY. What this means is that internally
        /// the inner render element will be disposed AS A REFERENCE. That means it will
        /// dispose of the underyling element (i.e. geometry) but will not dispose of anything
        /// derived from the element. This is for transformed elements where a new geometry
        /// is created owned by the render description relative to an origin element. An example
        /// is in a containing element (i.e. a rectangle with some sub elements) and scaling causing
        /// linear scaling of elements.
        /// </summary>
        public void DisposeAsReference()
        {
            if (!Canvas.IsOnRenderingThread())
                throw DisposeException;

            DisposeAsReferenceUnsafe();
        }

        public void DisposeUnsafe()
        {
            // Marked disposed before anything is released, so a later clone attempt fails its
            // IsDisposed check.
            IsDisposed = true;
            Element.Dispose();
            AlternateElements.Dispose();
        }

        public void DisposeAsReferenceUnsafe()
        {
            IsDisposed = true;
            // Alternate elements are fully disposed in both paths; only the main element is
            // released as a reference.
            Element.DisposeAsReference();
            AlternateElements.Dispose();
        }

        /// <summary>
        /// Perform an action on an element that is assert to be the type of
        /// the generic supplied.
        /// </summary>
        /// <typeparam name="T">The render element type to perform action on.</typeparam>
        /// <param name="action">The action to map the element to.</param>
        public void ElementAs<T>(Action<T> action) where T : RenderElement
        {
            // Does nothing when the element is of a different type.
            if (!(Element is T element))
                return;

            action(element);
        }

        /// <summary>
        /// A new exception is built on each access so every throw has its own stack trace.
        /// </summary>
        internal static Exception DisposeException => new InvalidOperationException(
            "Render descriptions should be disposed on the render thread. Use the Unsafe method if render descriptions are not part of the rendering canvas at this time.");

        public String DebugInformation
        {
            get
            {
                var values = $"Element: {Element.GetType().Name}\n" +
                             $"{nameof(AlternateElements)}: {AlternateElements.Count}\n" +
                             $"{nameof(IsVisible)}: {IsVisible}\n" +
                             $"{nameof(IsVisibleAlways)}: {IsVisibleAlways}\n" +
                             $"{nameof(AntialiasMode)}: {AntialiasMode}\n" +
                             $"{nameof(Flags)}: {Flags}\n" +
                             $"{nameof(ZOrder)}: {ZOrder}\n" +
                             $"RenderingGroup: {RenderingGroup?.GetType().Name ?? "None"}\n" +
                             $"{nameof(IsShareable)}: {IsShareable}\n" +
                             $"{nameof(InstanceId)}: {InstanceId}\n" +
                             $"{nameof(IsDisposed)}: {IsDisposed}\n";

                return values;
            }
        }
    }
}

/*
 * Binds an EntityVisual to a FrameworkElement in one object whose two references are required and
 * never change after construction.
 */
using System;
using System.Windows;

namespace Quaneren.Presentation.Core.VisualModel
{
    class EntityVisualElement
    {
        #region Fields (2)

        private readonly EntityVisual _visual;
        private readonly FrameworkElement _element;

        #endregion Fields

        #region Constructors (1)

        public EntityVisualElement(EntityVisual visual, FrameworkElement element)
        {
            // A null in either argument fails here with a NullReferenceException, so Visual and
            // Element never return null afterwards.
            if (visual == null || element == null) { throw new NullReferenceException("A required dependency was null."); }

            _visual = visual;
            _element = element;
        }

        #endregion Constructors

        #region Properties (2)

        public EntityVisual Visual { get { return _visual; } }

        public FrameworkElement Element { get { return _element; } }

        #endregion Properties
    }
}

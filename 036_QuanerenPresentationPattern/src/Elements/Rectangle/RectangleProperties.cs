/*
 * Provides the rectangle's properties panel model with a fixed header and image key. Its Geometry
 * is a RectangleGeometry built from the same editor and entity the base class receives.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    #region Classes

    [Obfuscation(Exclude = true)]
    public class RectangleProperties : ElementProperties
    {
        #region Constructors

        /// <summary>
        /// Geometry is created once here, so a non-rectangle entity fails at construction.
        /// </summary>
        public RectangleProperties(IEditor editor, Entity entity) : base(editor, entity)
        { Geometry = new RectangleGeometry(editor, entity); }

        #endregion

        #region Properties

        public override string Header => Core.Properties.Resources.RectanglePropertiesLabel;

        public override string ImageName => "Rectangle";

        public override ElementGeometry Geometry { get; }

        #endregion
    }

    #endregion
}

/*
 * Builds the property panel model for a spline element, with a localized header, the spline image
 * key and a SplineGeometry created from the same editor and entity.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    [Obfuscation(Exclude = true)]
    public class SplineProperties : ElementProperties
    {
        public SplineProperties(IEditor editor, Quaneren.Core.Entities.Entity entity) : base(editor, entity)
        {
            Geometry = new SplineGeometry(editor, entity);
        }

        public override string Header => Core.Properties.Resources.SplinePropertiesLabel;

        public override string ImageName => "Spline";

        public override ElementGeometry Geometry { get; }
    }
}

/*
 * Properties page for one ellipse: a localized header, an image key, and an EllipseGeometry
 * created once in the constructor from the same editor and entity passed to the base.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    [Obfuscation(Exclude = true)]
    public class EllipseProperties : ElementProperties
    {
        public EllipseProperties(IEditor editor, Entity entity)
            : base(editor, entity)
        {
            Geometry = new EllipseGeometry(editor, entity);
        }

        public override string Header => Resources.EllipsePropertiesLabel;

        public override string ImageName => "Ellipse";

        public override ElementGeometry Geometry { get; }
    }
}

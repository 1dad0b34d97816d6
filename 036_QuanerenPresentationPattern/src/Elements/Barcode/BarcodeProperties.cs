/*
 * Property-panel model for a barcode entity. It supplies the panel header from the resources, the
 * image name "Barcode", and a BarcodeGeometry built from the same editor and entity at
 * construction.
 */
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    [Obfuscation(Exclude = true)]
    public class BarcodeProperties : ElementProperties
    {
        public BarcodeProperties(IEditor editor, Entity entity) : base(editor, entity)
        {
            // The geometry is created once here and exposed through a get-only property.
            Geometry = new BarcodeGeometry(editor, entity);
        }

        public override string Header => Resources.BarcodePropertiesLabel;

        public override string ImageName => "Barcode";

        public override ElementGeometry Geometry { get; }
    }
}

/*
 * Property-panel section for a barcode selection. The base class gets the editor and entity list,
 * and the same list feeds a ConsolidatedBarcodeGeometry that edits the barcodes' text and
 * geometry.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedBarcodeProperties : ConsolidatedElementProperties
    {
        public ConsolidatedBarcodeProperties(IEditor editor, List<Entity> entities)
            : base(editor, entities)
        {
            // This constructor throws if the list is null or holds a non-barcode entity.
            Geometry = new ConsolidatedBarcodeGeometry(editor, entities);
        }

        public override string Header => Resources.BarcodePropertiesLabel;

        public override string ImageName => "Barcode";

        public override ConsolidatedElementGeometry Geometry { get; }
    }
}

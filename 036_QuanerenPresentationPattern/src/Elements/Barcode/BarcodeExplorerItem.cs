/*
 * Builds the explorer-list entry for one barcode element: it shows a fixed image key, a localized
 * name, the barcode's text in quotes as details, and an invalid-barcode error message.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    [Obfuscation(Exclude = true)]
    public class BarcodeExplorerItem : ElementExplorerBaseItem
    {
        private readonly BarcodeEntity _entity;

        public BarcodeExplorerItem(IPatternEditor editor, EntityVisual visual)
            : base(editor, visual)
        {
            // The cast throws unless the visual's entity is a BarcodeEntity, so this item fits
            // barcode visuals only.
            _entity = (BarcodeEntity)visual.Entity;
        }

        public override string ImageName => "Barcode";

        public override string Name => Resources.Barcode;

        public override string Details => $"\"{_entity.Text}\"";

        public override string ErrorMessage => Pattern.Properties.Resources.InvalidBarcodeErrorMessage;
    }
}

/*
 * Supplies the explorer-tree entry for one ellipse: a fixed image key, a localized name, a detail
 * line with both axis lengths in display units, and an error text.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    [Obfuscation(Exclude = true)]
    public class EllipseExplorerItem : ElementExplorerBaseItem
    {
        private readonly EllipseEntity _entity;

        public EllipseExplorerItem(IPatternEditor editor, EntityVisual visual)
            : base(editor, visual)
        {
            _entity = (EllipseEntity)visual.Entity;
        }

        public override string ImageName => "Ellipse";

        public override string Name => Presentation.Core.Properties.Resources.Ellipse;

        public override string Details => $"A: {GetFormattedLengthValue(_entity.A)}, B: {GetFormattedLengthValue(_entity.B)}";

        /// <summary>
        /// Fills the resource template with 0.0195 converted from native length units and with the
        /// current unit label read from the editor's settings.
        /// </summary>
        public override string ErrorMessage => string.Format(
            Resources.InvalidEllipseErrorMessage,
            LengthUnitsConverter.FromNative(0.0195),
            ((IPresentationUnitSettings)Editor.EditingSource.SettingsSource).LengthUnitsLabel);
    }
}

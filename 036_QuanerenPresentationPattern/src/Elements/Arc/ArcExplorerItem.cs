/*
 * Supplies the icon key, localized name, detail text and error text shown for a single arc in an
 * explorer list, reading the arc from the visual given to the constructor. Details formats the
 * radius as a length followed by a localized label. ErrorMessage fills a localized template with a
 * fixed native length, converted to current units, and the units label from the editor's settings.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
    [Obfuscation(Exclude = true)]
    public class ArcExplorerItem : ElementExplorerBaseItem
    {
        #region Fields

        private readonly ArcEntity _entity;

        #endregion

        public ArcExplorerItem(IPatternEditor editor, EntityVisual visual)
            : base(editor, visual)
        {
            // The cast throws InvalidCastException when the visual does not hold an ArcEntity, and
            // the readonly field keeps that one instance, so a later change of visual.Entity does
            // not reach Details.
            _entity = (ArcEntity)visual.Entity;
        }

        #region Overrides of ExplorerItem

        public override string ImageName
        {
            get { return "Arc"; }
        }

        public override string Name
        {
            get { return Resources.Arc; }
        }

        public override string Details
        {
            get { return GetFormattedLengthValue(_entity.Radius) + " " + Resources.Radius; }
        }

        public override string ErrorMessage
        {
            // The native length 0.0195 is the same value that ConsolidatedArcGeometry passes in
            // its Radius setter and uses as the floor in WithOffset.
            get { return string.Format(Pattern.Properties.Resources.InvalidArcErrorMessage, LengthUnitsConverter.FromNative(0.0195), Editor.EditingSource.SettingsSource.LengthUnitsLabel); }
        }

        #endregion
    }
}

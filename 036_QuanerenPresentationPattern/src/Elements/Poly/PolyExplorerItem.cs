/*
 * Supplies the explorer-list entry for a polyline entity: a fixed image key, a localized name, a
 * detail text giving the point count, and an error message filled from a resource format. The
 * constructor casts the visual's entity to PolyEntity once and keeps it, so the visual must carry
 * a poly entity or construction throws.
 */
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    [Obfuscation(Exclude = true)]
    public class PolyExplorerItem : ElementExplorerBaseItem
    {
        readonly PolyEntity _entity;

        public PolyExplorerItem(IPatternEditor editor, EntityVisual visual)
                : base(editor, visual)
        {
            this._entity = (PolyEntity) visual.Entity;
        }

        public override string ImageName
        {
            get { return "Polyline"; }
        }

        public override string Name
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.Poly; }
        }

        public override string Details
        {
            get { return string.Format("{0} {1}", this._entity.Points.Count(), Quaneren.Presentation.Core.Properties.Resources.Points); }
        }

        public override string ErrorMessage
        {
            // The format receives the native 0.0195 length converted to display units, followed by
            // the units label from the editor's current settings.
            get { return string.Format(Quaneren.Presentation.Pattern.Properties.Resources.InvalidPolyErrorMessage,
                LengthUnitsConverter.FromNative(0.0195), this.Editor.EditingSource.SettingsSource.LengthUnitsLabel); }
        }
    }
}

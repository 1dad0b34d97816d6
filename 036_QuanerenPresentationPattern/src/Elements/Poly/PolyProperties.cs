/*
 * Describes a polyline's properties panel: a localized header, a fixed image key, and a
 * PolyGeometry model built once in the constructor from the same editor and entity. The panel is
 * enabled only when the base class allows it, the entity is a PolyEntity, and that entity has at
 * least two points, which is how many the geometry model reads.
 */
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;
using Resx = Quaneren.Presentation.Pattern.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    [Obfuscation(Exclude = true)]
    public class PolyProperties : ElementProperties
    {
        public PolyProperties(IEditor editor, Entity entity) : base(editor, entity)
        {
            this.Geometry = new PolyGeometry(editor, entity);
        }

        public override string Header
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.PolylinePropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Polyline"; }
        }

        /// <summary>
        /// Get-only, so it is assigned only in the constructor and keeps the same model for the
        /// life of this instance.
        /// </summary>
        public override ElementGeometry Geometry { get; }

        public override bool IsEnabled
        {
            get
            {
                if (!base.IsEnabled)
                {
                    return false;
                }
                if (!(this.Entity is PolyEntity entity))
                {
                    return false;
                }
                return entity.Points.Count() > 1;
            }
        }
    }
}

/*
 * Property-panel model for a selection of several ellipse entities: the base class gets the editor
 * and entity list, and the Geometry slot holds one consolidated geometry object built once over
 * that same list.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedEllipseProperties : ConsolidatedElementProperties
    {
        public ConsolidatedEllipseProperties(IEditor editor, List<Entity> entities) : base(editor, entities)
        {
            // Geometry is get-only, so this object stays tied to the list passed in here.
            Geometry = new ConsolidatedEllipseGeometry(editor, entities);
        }

                
        #region properties
        public override   string                Header    => Resources.EllipsePropertiesLabel;
        public override   string                ImageName => "Ellipse";
        public override   ConsolidatedElementGeometry Geometry  { get; }
        #endregion
    }
}

/*
 * Properties panel model for a selection of Bezier group entities. It supplies the header label
 * and image name, and returns null for the consolidated geometry section.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    [Obfuscation(Exclude = true)]
    public class ConsolidatedBezierGroupProperties : ConsolidatedElementProperties
    {
        public ConsolidatedBezierGroupProperties(IEditor editor, List<Entity> entity) : base(editor, entity) { }

        public override string Header => Resources.BezierPropertiesLabel;

        public override string ImageName => "Bezier";

        /// <summary>
        /// Returns null here, unlike element types that provide a consolidated geometry object.
        /// </summary>
        public override ConsolidatedElementGeometry Geometry => null;

    }
}

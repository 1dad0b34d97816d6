/*
 * Supplies property-panel data for a set of line entities: a localized header, an image name and a
 * line-specific geometry section, with shared behaviour left to the base class.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Rendering.Elements;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Elements.Line;

[Obfuscation(Exclude = true)]
public class ConsolidatedLineProperties : ConsolidatedElementProperties
{
    public ConsolidatedLineProperties(IEditor editor, List<Entity> entities) : base(editor, entities)
    {
        // The geometry section is built once from the same editor and entities and then exposed
        // through the read-only Geometry override.
        Geometry = new ConsolidatedLineGeometry(editor, entities);
    }

    public override string Header => Core.Properties.Resources.LinePropertiesLabel;
    public override string ImageName => "Line";
    public override ConsolidatedElementGeometry Geometry { get; }
}

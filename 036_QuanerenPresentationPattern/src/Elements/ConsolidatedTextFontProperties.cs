/*
 * Shows a selection of entities as a text element in the properties panel, with the
 * text-properties label as header and "Text" as image. Its geometry section is a text-font
 * geometry built from the same editor and entity list.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Pattern.Elements;

namespace Quaneren.Presentation.Pattern.Elements;

[System.Reflection.Obfuscation(Exclude = true)]
public class ConsolidatedTextFontProperties : ConsolidatedElementProperties
{
    public ConsolidatedTextFontProperties(IEditor editor, List<Entity> entities) : base(editor, entities)
    {
        Geometry = new ConsolidatedTextFontGeometry(editor, entities);
    }

    public override string Header => Resources.TextPropertiesLabel;

    public override string ImageName => "Text";

    /// <summary>
    /// Set once in the constructor and not replaced afterwards.
    /// </summary>
    public override ConsolidatedElementGeometry Geometry { get; }
}

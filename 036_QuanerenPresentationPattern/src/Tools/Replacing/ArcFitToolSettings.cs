/*
 * Settings class tied to the arc fit tool through its ToolType override.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using System;
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    public class ArcFitToolSettings : EditingToolSettings
    {
        public override Type ToolType => typeof(ArcFitTool);
    }
}

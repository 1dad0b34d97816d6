/*
 * Settings class bound to the Bezier fillet tool through its ToolType override.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using System;
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    public class BezierFilletToolSettings : EditingToolSettings
    {
        public override Type ToolType => typeof(BezierFilletTool);
    }
}

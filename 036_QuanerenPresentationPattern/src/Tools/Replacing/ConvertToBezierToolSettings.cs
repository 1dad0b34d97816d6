/*
 * Settings class linked to the convert-to-Bezier tool, which loads it in its constructor through
 * GetSettings.
 */
namespace Quaneren.Presentation.Pattern.Tools.Replacing
{
    using System;
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    public class ConvertToBezierToolSettings : EditingToolSettings
    {
        public override Type ToolType => typeof(ConvertToBezierTool);
    }
}

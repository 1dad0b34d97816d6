/*
 * Names the arc creation tool as the tool these settings belong to, and adds no values of its own.
 */
using System;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class ArcCreationToolSettings : EditingToolSettings
    {
        public override Type ToolType
        {
            get { return typeof(ArcCreationTool); }
        }
    }
}

/*
 * Editing-tool settings whose only member names OriginTool as the tool type they belong to.
 */
using Quaneren.Presentation.Core;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Coordinates
{
    [Obfuscation (Exclude = true)]
    public class OriginToolSettings : EditingToolSettings
    {
        #region Public Properties
        public override Type ToolType
        {
            get { return typeof(OriginTool); }
        }
        #endregion Public Properties
    }
}

/*
 * Explorer entry for a Bezier group entity. It shows a fixed image name, a localized name, the
 * control-point count as details, and an error message that includes a fixed native length
 * converted to the user's length units.
 */
using System;
using System.Linq;
using System.Reflection;
using Quaneren.Presentation.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    [Obfuscation(Exclude = true)]
    public class BezierGroupExplorerItem : ElementExplorerBaseItem
    {
        private readonly BezierGroupEntity _entity;

        /// <summary>
        /// The visual's entity is cast once here. Any entity that is not a BezierGroupEntity throws
        /// InvalidCastException at construction.
        /// </summary>
        public BezierGroupExplorerItem(IPatternEditor editor, EntityVisual visual) : base(editor, visual) 
            => _entity = (BezierGroupEntity)visual.Entity;
        
        public override string ImageName => "Bezier";
        public override string Name => Resources.Bezier;
        /// <summary>
        /// ControlPoints is counted with Count() each time Details is read.
        /// </summary>
        public override string Details => string.Format(Properties.Resources.NumberOfControlPoints, _entity.ControlPoints.Count());
        /// <summary>
        /// The fixed native length is converted by LengthUnitsConverter.FromNative and shown with
        /// the unit label from the editor's settings.
        /// </summary>
        public override string ErrorMessage => 
            string.Format(Properties.Resources.InvalidBezierErrorMessage,
                LengthUnitsConverter.FromNative(0.0195), Editor.EditingSource.SettingsSource.LengthUnitsLabel);
    }
}

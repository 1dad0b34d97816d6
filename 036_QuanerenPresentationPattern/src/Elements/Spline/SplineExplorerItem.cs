/*
 * Supplies a spline's explorer entry: an image key, a localized name, a control-point count as
 * details, and an error message showing a minimum length converted from native units with the
 * current unit label.
 */
using System;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    [Obfuscation(Exclude = true)]
    public class SplineExplorerItem : ElementExplorerBaseItem
    {
        private readonly SplineEntity _entity;

        public SplineExplorerItem(IPatternEditor editor, EntityVisual visual) : base(editor, visual)
        {
            // The cast throws if the visual holds any other entity type.
            _entity = (SplineEntity) visual.Entity;
        }

        public override string ImageName => "Spline";
        public override string Name => Core.Properties.Resources.Spline;

        public override string Details =>
            $"{_entity.ControlPoints.Count()} {Core.Properties.Resources.Points}";

        public override string ErrorMessage =>
            string.Format(Properties.Resources.InvalidSplineErrorMessage,
                Core.Converters.LengthUnitsConverter.FromNative(0.0195),
                Editor.EditingSource.SettingsSource.LengthUnitsLabel); 
    }
}

/*
 * Supplies the explorer-list entry for a Bezier element: a fixed image key, a localized name, a
 * detail line giving the number of control points, and a validation error message. The constructor
 * casts the visual's entity, so it throws unless that entity is a BezierEntity.
 */
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class BezierExplorerItem : ElementExplorerBaseItem
    {
        private readonly BezierEntity _entity;

        public BezierExplorerItem(IPatternEditor editor, EntityVisual visual)
            : base(editor, visual)
        {
            _entity = (BezierEntity) visual.Entity;
        }

        public override string ImageName => "Bezier";

        public override string Name => Core.Properties.Resources.Bezier;

        public override string Details
            => string.Format(Resources.NumberOfControlPoints, _entity.ControlPoints.Count());

        public override string ErrorMessage
        {
            get
            {
                // The fixed native length is converted to the user's display units, and the
                // settings' unit label is passed with it, so the message shows the number and unit
                // the user works in.
                string minLength = LengthUnitsConverter.FromNative(0.0195);
                return string.Format(Resources.InvalidBezierErrorMessage, minLength,
                    Editor.EditingSource.SettingsSource.LengthUnitsLabel);
            }
        }
    }
}

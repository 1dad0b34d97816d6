/*
 * Supplies the explorer list entry for a single circle entity. It gives a fixed image key and a
 * localized name, plus a details line with the radius formatted in the current length units and
 * the localized "radius" word. It also builds an invalid-circle error message from a fixed length
 * value and the current units label.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    [Obfuscation(Exclude = true)]
    public class CircleExplorerItem : ElementExplorerBaseItem
    {
        /// <summary>
        /// Cast once in the constructor, so a visual whose entity is not a CircleEntity throws
        /// InvalidCastException at construction.
        /// </summary>
        private readonly CircleEntity _entity;

        public CircleExplorerItem(IPatternEditor editor, EntityVisual visual)
            : base(editor, visual)
        {
            _entity = (CircleEntity)visual.Entity;
        }

        public override string ImageName
        {
            get { return "Circle"; }
        }

        public override string Name
        {
            get { return Resources.Circle; }
        }

        public override string Details
        {
            get { return string.Format("{0} {1}", GetFormattedLengthValue(_entity.Radius), Resources.Radius); }
        }

        public override string ErrorMessage
        {
            // The length placed in the message is the same literal that
            // CircleGeometry.ChangeRadius uses as its lower bound. It is converted out of native
            // units and followed by the label of the editor's current length units.
            get { return string.Format(Pattern.Properties.Resources.InvalidCircleErrorMessage, LengthUnitsConverter.FromNative(0.0195), Editor.EditingSource.SettingsSource.LengthUnitsLabel); }
        }
    }
}

/*
 * Presents one point entity as an element explorer item with an icon name, a localized name, a
 * details line and an error message. The entity is read from the visual once, in the constructor.
 */
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    [Obfuscation(Exclude = true)]
    public class PointExplorerItem : ElementExplorerBaseItem
    {
        private readonly PointEntity _entity;

        public PointExplorerItem(IPatternEditor editor, EntityVisual visual)
            : base(editor, visual)
        {
            // This is a direct cast, so a visual holding any other entity type throws
            // InvalidCastException here.
            _entity = (PointEntity) visual.Entity;
        }

        public override string ImageName => "Points";

        public override string Name => Quaneren.Presentation.Core.Properties.Resources.Point;

        /// <summary>
        /// For example, label A with radius 2 gives "A", R: followed by 2 formatted as a length.
        /// </summary>
        public override string Details => "\"" + _entity.Label + "\", " + "R: " + GetFormattedLengthValue(_entity.Radius);

        public override string ErrorMessage
        {
            // The message is filled with 0.0195 converted from native to display units, which is
            // the floor that PointGeometry.ChangeRadius applies, and with the current units label.
            get { return string.Format(Resources.InvalidPointErrorMessage, LengthUnitsConverter.FromNative(0.0195), Editor.EditingSource.SettingsSource.LengthUnitsLabel); }
        }
    }
}

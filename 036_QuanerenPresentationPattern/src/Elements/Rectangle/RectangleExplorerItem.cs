/*
 * Builds the explorer entry for a rectangle element: a fixed image key, a localized name, a width
 * and height details line, and an error text. The constructor casts the entity once and keeps it
 * for the details line.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    #region Classes

    [Obfuscation(Exclude = true)]
    public class RectangleExplorerItem : ElementExplorerBaseItem
    {
        #region Constructors

        /// <summary>
        /// The cast throws if the visual's entity is not a RectangleEntity.
        /// </summary>
        public RectangleExplorerItem(IPatternEditor editor, EntityVisual visual) : base(editor, visual)
        { _entity = (RectangleEntity)visual.Entity; }
        #endregion

        #region Properties

        public override string ImageName => "Rectangle";

        public override string Name => Core.Properties.Resources.Rectangle;

        public override string Details => "W: " + GetFormattedLengthValue((double)_entity.Width) + ", H: " + GetFormattedLengthValue((double)_entity.Height);

        /// <summary>
        /// The number in the message is the same 0.0195 floor that RectangleGeometry clamps sizes
        /// to, converted from native units and followed by the current unit label.
        /// </summary>
        public override string ErrorMessage => string.Format(Properties.Resources.InvalidRectangleErrorMessage, LengthUnitsConverter.FromNative(0.0195), ((IPresentationUnitSettings)Editor.EditingSource.SettingsSource).LengthUnitsLabel);

        #endregion Properties

        #region Fields

        private readonly RectangleEntity _entity;

        #endregion Fields
    }

    #endregion Classes
}

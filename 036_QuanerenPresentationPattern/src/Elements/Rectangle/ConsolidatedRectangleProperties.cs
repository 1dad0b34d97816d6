namespace Quaneren.Presentation.Pattern.Elements.Rectangle
{
    using System.Collections.Generic;
    using System.Reflection;
    using Quaneren.Core.Entities;

    /// <summary>
    /// Defines the consolidated properties of rectangle entities.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ConsolidatedRectangleProperties : ConsolidatedElementProperties
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsolidatedRectangleProperties"/> class.
        /// </summary>
        /// <param name="editor">The editor that provides context.</param>
        /// <param name="entities">The entities for which the consolidated properties are to be created.</param>
        public ConsolidatedRectangleProperties(IEditor editor, List<Entity> entities)
            : base(editor, entities)
        {
            // The geometry section is created once here and covers the same entity list as the
            // base properties.
            this.Geometry = new ConsolidatedRectangleGeometry(editor, entities);
        }

        #endregion // Construction and Destruction

        #region Properties

        /// <summary>
        /// Gets the header of the instance.
        /// </summary>
        public override string Header => Quaneren.Presentation.Core.Properties.Resources.RectanglePropertiesLabel;

        /// <summary>
        /// Gets the name of the image that provides an icon for the instance.
        /// </summary>
        public override string ImageName => "Rectangle";

        /// <summary>
        /// Gets the consolidated geometry.
        /// </summary>
        public override ConsolidatedElementGeometry Geometry { get; }
        #endregion // Properties
    }
}

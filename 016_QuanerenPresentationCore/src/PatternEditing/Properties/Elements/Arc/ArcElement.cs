using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.PatternEditing.Tools.Editing;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Arc
{
    /// <summary>
    /// Handles the properties for an arc.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public class ArcElement : BaseElement
    {
        private readonly ArcEntity _entity;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArcElement"/> class.
        /// </summary>
        /// <param name="host">The current tool host.</param>
        /// <param name="entity">The entity being edited.</param>
        public ArcElement(IToolHost host, ArcEntity entity)
            : base(host, entity)
        {
            _entity = entity;
        }

        /// <summary>
        /// Gets the relative resource path of the image.
        /// </summary>
        public override string ImageName
        {
            get { return "Arc"; }
        }

        /// <summary>
        /// Gets the name of the arc.
        /// </summary>
        public string Name
        {
            get { return Resources.Arc; }
        }

        /// <summary>
        /// Gets the detailed information for the arc.
        /// </summary>
        public string Details
        {
            // The radius is shown with three decimals, e.g. 12.5 becomes "12.500".
            get { return $"{_entity.Radius:F3} {Resources.Radius}"; }
        }

        /// <summary>
        /// Gets the visibility of the errors.
        /// </summary>
        public override Visibility ErrorsVisibility
        {
            // An arc smaller than the minimum handle radius shows the error area.
            get { return _entity.Radius < CircleHandleBuilder.MinimumRadius ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}

/*
 * Presents an ellipse entity as an entry in an element list. It supplies a fixed image key, a
 * localized name, a details line with the entity's A and B values, and an error flag. The flag is
 * set by comparing both values with the minimum radius defined by CircleHandleBuilder.
 */
using System.Globalization;
using System.Reflection;
using System.Windows;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.Properties;

#pragma warning disable 1591 // Missing XML comment

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Ellipse
{
    [Obfuscation(Exclude = true)]
    public class EllipseElement : BaseElement
    {
        /// <summary>
        /// Typed copy of the constructor argument, read by Details and ErrorsVisibility.
        /// </summary>
        private readonly EllipseEntity _entity;

        public EllipseElement(IToolHost host, EllipseEntity entity)
            : base(host, entity)
        {
            _entity = entity;
        }

        public override string ImageName
        {
            get { return "Ellipse"; }
        }

        public string Name
        {
            get { return Resources.Ellipse; }
        }

        public string Details
        {
            get
            {
                // The current culture sets the decimal separator, and F3 keeps three decimals, so
                // A = 2.5 and B = 1 show as the A label, 2.500, the B label, 1.000.
                return string.Format(CultureInfo.CurrentCulture, "{0} {1:F3} {2} {3:F3}",
                    Resources.AColonLabel, _entity.A, Resources.BColonLabel, _entity.B);
            }
        }

        public override Visibility ErrorsVisibility
        {
            get
            {
                // Either value alone below the minimum shows the error. The comparison is strict,
                // so a value equal to the minimum is accepted.
                return _entity.A < CircleHandleBuilder.MinimumRadius ||
                       _entity.B < CircleHandleBuilder.MinimumRadius
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }
    }
}

#pragma warning restore 1591

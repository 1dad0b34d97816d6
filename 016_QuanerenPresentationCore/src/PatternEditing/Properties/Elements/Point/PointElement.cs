/*
 * Exposes a point entity to the property list: a fixed image key, a localized type name, a detail
 * line built from the label and the radius, and an error flag that is shown when the radius falls
 * below the circle handle builder's minimum.
 */
using System.Globalization;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Point
{
    [Obfuscation(Exclude = true)]
    public class PointElement : BaseElement
    {
        private readonly PointEntity _entity;

        public PointElement(IToolHost host, PointEntity entity) : base(host, entity)
        {
            _entity = entity;
        }

        public override string ImageName => "Points";

        public string Name => Quaneren.Presentation.Core.Properties.Resources.Point;

        public string Details =>
            string.Format(CultureInfo.CurrentCulture, "\"{0}\", {1:F3} {2}", _entity.Label, _entity.Radius,
                Quaneren.Presentation.Core.Properties.Resources.Radius);

        public override Visibility ErrorsVisibility
        {
            get
            {
                // The test is a negated less-than, so a NaN radius compares false and keeps the
                // error hidden. Only a radius strictly below the minimum shows it.
                if (!(_entity.Radius < GeometryBuilders.Conics.CircleHandleBuilder.MinimumRadius))
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
    }
}

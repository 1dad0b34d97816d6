/*
 * Exposes a polyline entity to the property list: a fixed image key, a localized type name, a
 * detail line giving the point count, and an error flag shown when the polyline has fewer than two
 * points.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Polyline
{
    [Obfuscation(Exclude = true)]
    public class PolylineElement : BaseElement
    {
        private readonly PolyEntity _entity;

        public PolylineElement(IToolHost host, PolyEntity entity) : base(host, entity)
        {
            _entity = entity;
        }

        public override string ImageName => "Polyline";

        public string Name => Quaneren.Presentation.Core.Properties.Resources.Polyline;

        public string Details =>
            string.Format(CultureInfo.CurrentCulture, "{0} {1}", _entity.Points.Count(), Quaneren.Presentation.Core.Properties.Resources.Points);

        public override Visibility ErrorsVisibility
        {
            get
            {
                // Two points are the fewest that avoid the error, so zero or one point shows it.
                // Count() enumerates the points again on each read.
                if (_entity.Points.Count() >= 2)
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

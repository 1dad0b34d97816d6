/*
 * Presents a line entity as an entry in an element list. The details line gives the line's length
 * to three decimals, and the error flag is raised for lines shorter than 0.01, the same minimum
 * LineGeometry applies when endpoints, delta or length are edited.
 */
using System.Globalization;
using System.Reflection;
using System.Windows;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

#pragma warning disable 1591 // Missing XML comment

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Line
{
    [Obfuscation(Exclude = true)]
    public class LineElement : BaseElement
    {
        private readonly LineEntity _entity;

        public LineElement(IToolHost host, LineEntity entity)
            : base(host, entity)
        {
            _entity = entity;
        }

        public override string ImageName
        {
            get { return "Line"; }
        }

        public string Name
        {
            get { return Resources.Line; }
        }

        public string Details
        {
            get
            {
                // The length is read from the entity's geometry, so a length of 12.34567 shows as
                // 12.346 followed by the localized length label.
                return string.Format(CultureInfo.CurrentCulture, "{0:F3} {1}",
                    _entity.Geometry.Length, Resources.Length);
            }
        }

        public override Visibility ErrorsVisibility
        {
            get
            {
                // The comparison is strict, so a line exactly 0.01 long is not flagged.
                return _entity.Geometry.Length < 0.01 ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}

#pragma warning restore 1591

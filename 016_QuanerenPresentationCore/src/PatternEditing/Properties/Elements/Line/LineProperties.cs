/*
 * Describes the properties panel for a line entity. It provides a localized header, the Line image
 * key, and a LineGeometry that supplies the panel's editable geometry fields, built from the same
 * host and visual that this object received.
 */
using System.Reflection;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

#pragma warning disable 1591 // Missing XML comment

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Line
{
    [Obfuscation(Exclude = true)]
    public class LineProperties : BaseProperties
    {
        private LineGeometry _geometry;

        #region Constructors

        public LineProperties(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
        }

        #endregion

        public override string Header
        {
            get { return Resources.LinePropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Line"; }
        }

        public override Geometry Geometry
        {
            // Created on first access and then reused, so every later read returns the same
            // LineGeometry with the values copied at that first access.
            get { return _geometry ?? (_geometry = new LineGeometry(Host, Visual)); }
        }
    }
}

#pragma warning restore 1591

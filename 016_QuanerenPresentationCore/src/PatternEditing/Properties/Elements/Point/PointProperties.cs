/*
 * Describes the properties panel for a point entity. It provides a localized header, the Points
 * image key, and a PointGeometry that supplies the editable geometry fields, built from this
 * object's host and visual.
 */
using System.Reflection;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

#pragma warning disable 1591 // Missing XML comment

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Point
{
    [Obfuscation(Exclude = true)]
    public class PointProperties : BaseProperties
    {
        private PointGeometry _geometry;

        #region Constructors

        public PointProperties(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
        }
        #endregion

        public override string Header
        {
            get { return Resources.PointPropertiesLabel; }
        }

        public override string ImageName
        {
            get { return "Points"; }
        }

        public override Geometry Geometry
        {
            // Built lazily on first read and cached, so every later read returns the same
            // PointGeometry with the values copied at that first access.
            get { return _geometry ?? (_geometry = new PointGeometry(Host, Visual)); }
        }
    }
}

#pragma warning restore 1591

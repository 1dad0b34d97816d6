using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Bezier
{
    /// <summary>
    /// Property panel for a single Bezier segment. Its geometry section is a BezierGeometry bound
    /// to the same host and visual.
    /// </summary>
    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [Obfuscation(Exclude = true)]
    public class BezierProperties : BaseProperties
    {
        #region Constructors

        private BezierGeometry _geometry;

        /// <summary>Initializes a new instance of the <see cref="BezierProperties"/> class.</summary>
        /// <param name="host">The host.</param>
        /// <param name="visual">The visual.</param>
        public BezierProperties(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
        }

        #endregion

        #region Appearance

        /// <summary>
        /// Gets the header.
        /// </summary>
        public override string Header
        {
            get { return Resources.BezierPropertiesLabel; }
        }

        /// <summary>
        /// Gets the name of the image.
        /// </summary>
        public override string ImageName
        {
            get { return "Bezier"; }
        }

        #endregion

        #region Geometry

        /// <summary>
        /// Gets the geometry.
        /// </summary>
        public override Geometry Geometry
        {
            // Created on first access and then reused, so its captured values reflect the entity
            // as it was at that moment.
            get { return _geometry ?? (_geometry = new BezierGeometry(Host, Visual)); }
        }

        #endregion


    }
}

/*
 * Property panel entry for a Bezier group: a fixed resource header and image name, plus a
 * BezierGroupGeometry that edits the selected curve.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using System.Reflection;


namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    [Obfuscation(Exclude = true)]
    public class BezierGroupProperties : ElementProperties
    {
        #region Constructors

        public BezierGroupProperties(IEditor editor, Entity entity)
            : base(editor, entity)
        {
            // An entity that is not a BezierGroupEntity makes this throw ArgumentNullException.
            Geometry = new BezierGroupGeometry(editor, entity);
        }

        #endregion

        #region Properties

        public override string Header => Core.Properties.Resources.BezierPropertiesLabel;

        public override string ImageName => "Bezier";

        public override ElementGeometry Geometry { get; }

        #endregion
    }
}

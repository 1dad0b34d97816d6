/*
 * Builds the undo/redo history entry for a change of coordinate origin. Title and description come
 * from localized resources, the image name is fixed, and the details text is computed once in the
 * constructor from the displacement.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using System;

namespace Quaneren.Presentation.Pattern.Tools.Coordinates
{
    public class OriginToolReport : OperationReport
    {
        #region Public Properties
        public override string Title
        {
            get { return Properties.Resources.ChangeOriginUndoTitle; }
        }

        public override string Description
        {
            get { return Properties.Resources.ChangeOriginUndoDescription; }
        }

        public override string ImageName
        {
            get { return "Origin"; }
        }

        public override string Details { get; }
        #endregion Public Properties

        #region Constructors
        public OriginToolReport ( Point2d displacement ) :
            base( null, null )
        {
            // Each coordinate is formatted with three decimals, so a displacement of (1.5, -2)
            // gives "Displacement: 1.500, -2.000". No format provider is passed, so the current
            // culture chooses the decimal separator.
            Details = String.Format( "Displacement: {0:F3}, {1:F3}", displacement.X, displacement.Y );
        }
        #endregion Constructors
    }
}

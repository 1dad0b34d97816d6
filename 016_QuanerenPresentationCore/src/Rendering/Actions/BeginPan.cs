/*
 * Describes the start of a pan as an action: maximum row and column counts, plus optional grid
 * properties and render size.
 */
using System;
using Quaneren.Presentation.Core;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class BeginPan : PrecedingAction
    {
        #region Constructors
        public BeginPan(int maximumRows, int maximumColumns,GridProperties gridProperties = null, Size2? renderSize = null)
        {
            // The size check runs first, so a count of 1 reports this message rather than the
            // odd-number one.
            if (maximumRows < 3 || maximumColumns < 3)
            {
                throw new ArgumentException("The maximum rows or columns must be 3 or greater.");
            }

            // Both counts must be odd, which gives each a single middle index; e.g. 5 has index 2
            // with two on either side, while 4 throws.
            if (maximumRows % 2 == 0 || maximumColumns % 2 == 0)
            {
                throw new ArgumentException("The maximum rows or columns must be an odd number.");
            }

            MaximumRows = maximumRows;
            MaximumColumns = maximumColumns;
            GridProperties = gridProperties;
            // An omitted size is stored as Size2.Empty.
            RenderSize = renderSize ?? Size2.Empty;
        }
        #endregion

        #region Properties
        public int MaximumRows { get; }
        public int MaximumColumns { get; }
        public GridProperties GridProperties { get; }
        public Size2 RenderSize { get; }
        public override string DebugInformation => $"{nameof(MaximumRows)}: {MaximumRows}\n" + $"{nameof(MaximumColumns)}: {MaximumColumns}";
        #endregion
    }
}

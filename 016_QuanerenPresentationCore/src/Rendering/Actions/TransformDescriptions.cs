/*
 * An action that asks for a set of render descriptions to be transformed into one bitmap
 * description. It holds a read-only copy of the descriptions, row and column counts, a
 * background-grid flag, and a required callback that receives the resulting BitmapDescription.
 * Everything except the callback is stored without validation. DebugInformation prints each
 * setting on its own line, then the description count and each description's debug text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// An action that transforms render descriptions into a single bitmap description.
    /// </summary>
    public class TransformDescriptions : PrecedingAction
    {
        #region Constructors/Destructors

        public TransformDescriptions(IEnumerable<RenderDescription> descriptions, int rows, int columns, bool isBuildingBackgroundGrid, Action<BitmapDescription> completionCallback)
        {
            // The descriptions are copied into a read-only list so later changes to the source
            // sequence do not affect the action.
            Descriptions = descriptions.ToList().AsReadOnly();
            Rows = rows;
            Columns = columns;
            IsBuildingBackgroundGrid = isBuildingBackgroundGrid;
            // A null callback throws ArgumentNullException, since the callback is the only way the
            // resulting bitmap is handed back.
            CompletionCallback = completionCallback ?? throw new ArgumentNullException("completionCallback", "There needs to be a completion callback which will return a bitmap description used for doing the transforming.");
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<RenderDescription> Descriptions { get; }

        public int Rows { get; }

        public int Columns { get; }

        public bool IsBuildingBackgroundGrid { get; }

        public Action<BitmapDescription> CompletionCallback { get; }

        public override string DebugInformation
        {
            get
            {
                var builder = new StringBuilder();
                builder.AppendLine(string.Format("{0}: {1}", nameof(Rows), Rows));
                builder.AppendLine(string.Format("{0}: {1}", nameof(Columns), Columns));
                builder.AppendLine(string.Format("{0}: {1}", nameof(IsBuildingBackgroundGrid), IsBuildingBackgroundGrid));
                // Prints whether a callback is present; the constructor check means this always
                // shows True.
                builder.AppendLine(string.Format("{0}: {1}", nameof(CompletionCallback), CompletionCallback != null));
                builder.AppendLine(string.Format("{0} ({1}):", nameof(Descriptions), Descriptions.Count));
                builder.AppendLine();

                foreach (var description in Descriptions)
                {
                    builder.AppendLine(description.DebugInformation);
                }

                return builder.ToString();
            }
        }

        #endregion
    }
}

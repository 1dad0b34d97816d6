/*
 * An action holding a fixed list of bitmap descriptions to render. Both constructors copy the
 * input into a read-only list, so later changes to the source sequence do not affect the action.
 * DebugInformation writes a header with the count, then a blank line, then each description's own
 * debug text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// An action that renders the specified bitmap descriptions.
    /// </summary>
    public class RenderBitmaps : PrecedingAction
    {
        #region Constructors/Destructors

        public RenderBitmaps(IEnumerable<BitmapDescription> descriptions)
        {
            // ToList throws ArgumentNullException for a null sequence.
            Descriptions = descriptions.ToList().AsReadOnly();
        }

        /// <summary>
        /// Calling with no arguments gives an empty array and therefore an empty Descriptions list.
        /// </summary>
        public RenderBitmaps(params BitmapDescription[] descriptions)
        {
            Descriptions = descriptions.ToList().AsReadOnly();
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<BitmapDescription> Descriptions { get; }

        public override string DebugInformation
        {
            get
            {
                var builder = new StringBuilder();
                // For three descriptions the header reads "Descriptions (3):".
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

/*
 * An action holding the render descriptions that replace all current ones. The input is copied
 * into a read-only list when the action is built, so later edits to the source do not change it.
 * DebugInformation lists the count and then each description's debug text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// An action that replaces all render descriptions with the specified descriptions.
    /// </summary>
    public class ReplaceAllRenderDescriptions : PrecedingAction
    {
        #region Constructors/Destructors

        public ReplaceAllRenderDescriptions(IEnumerable<RenderDescription> descriptions)
        {
            // ToList throws ArgumentNullException for a null sequence; an empty sequence gives an
            // empty list.
            Descriptions = descriptions.ToList().AsReadOnly();
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<RenderDescription> Descriptions { get; }

        public override string DebugInformation
        {
            get
            {
                var builder = new StringBuilder();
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

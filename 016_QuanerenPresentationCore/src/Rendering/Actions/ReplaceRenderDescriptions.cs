/*
 * Pairs the previous and current render descriptions in one action, with an IsDisposing flag. Both
 * sequences are copied into read-only lists when it is built. DebugInformation prints the flag,
 * then each list with its count and the debug text of its entries.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ReplaceRenderDescriptions : PrecedingAction
    {
        #region Constructors
        public ReplaceRenderDescriptions(IEnumerable<RenderDescription> previousDescriptions, IEnumerable<RenderDescription> currentDescriptions, bool isDisposing = false)
        {
            // ToList snapshots each sequence and keeps null entries; a null sequence throws, and
            // the previous one is copied first.
            PreviousDescriptions = previousDescriptions.ToList().AsReadOnly();
            CurrentDescriptions = currentDescriptions.ToList().AsReadOnly();
            IsDisposing = isDisposing;
        }
        #endregion

        #region Properties
        public ReadOnlyCollection<RenderDescription> PreviousDescriptions { get; }
        public ReadOnlyCollection<RenderDescription> CurrentDescriptions { get; }
        public bool IsDisposing { get; }

        public override string DebugInformation
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine($"{nameof(IsDisposing)}: {IsDisposing}");

                sb.AppendLine($"{nameof(PreviousDescriptions)} ({PreviousDescriptions.Count}):");
                sb.AppendLine();

                foreach (RenderDescription item in PreviousDescriptions)
                {
                    sb.AppendLine(item.DebugInformation);
                }

                // The current list follows the previous one, each headed by its count, e.g.
                // "CurrentDescriptions (3):".
                sb.AppendLine($"{nameof(CurrentDescriptions)} ({CurrentDescriptions.Count}):");
                sb.AppendLine();

                foreach (RenderDescription item in CurrentDescriptions)
                {
                    sb.AppendLine(item.DebugInformation);
                }

                return sb.ToString();
            }
        }
        #endregion
    }
}

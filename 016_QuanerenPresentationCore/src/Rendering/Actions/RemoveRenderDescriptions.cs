/*
 * Describes which render descriptions to remove, in one of three modes: all of them, those under a
 * collection key, or an explicit list. Each constructor sets only the member for its own mode and
 * leaves the others at their defaults. Every mode also carries an IsDisposing flag.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RemoveRenderDescriptions : PrecedingAction
    {
        #region Constructors
        public RemoveRenderDescriptions(bool isDisposing = false)
        {
            // Only this constructor sets IsRemovingAll, so it is true exactly in the remove-all
            // mode.
            IsRemovingAll = true;
            IsDisposing = isDisposing;
        }

        public RemoveRenderDescriptions(object collectionKey, bool isDisposing = false)
        {
            CollectionKey = collectionKey;
            IsDisposing = isDisposing;
        }

        /// <summary>
        /// The bool comes first so that a params list can follow; e.g. (true, a, b) removes a and b
        /// with IsDisposing true.
        /// </summary>
        public RemoveRenderDescriptions(bool isDisposing, params RenderDescription[] descriptions)
        {
            Descriptions = descriptions.Where(d => d != null).ToList().AsReadOnly();
            IsDisposing = isDisposing;
        }

        public RemoveRenderDescriptions(IEnumerable<RenderDescription> descriptions, bool isDisposing = false)
        {
            Descriptions = descriptions.Where(d => d != null).ToList().AsReadOnly();
            IsDisposing = isDisposing;
        }
        #endregion

        #region Properties
        public bool IsRemovingAll { get;} 
        public ReadOnlyCollection<RenderDescription> Descriptions { get; }
        public object CollectionKey { get; }
        public bool IsDisposing { get; }

        public override string DebugInformation
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine($"{nameof(IsRemovingAll)}: {IsRemovingAll}");
                sb.AppendLine($"{nameof(CollectionKey)}: {CollectionKey != null}");
                sb.AppendLine($"{nameof(IsDisposing)}: {IsDisposing}");

                // Descriptions is null in the remove-all and key modes, so this check keeps those
                // cases from throwing.
                if (Descriptions != null)
                {
                    sb.AppendLine($"{nameof(Descriptions)} ({Descriptions.Count}):");
                    sb.AppendLine();

                    foreach (RenderDescription item in Descriptions)
                    {
                        sb.AppendLine(item.DebugInformation);
                    }
                }

                return sb.ToString();
            }
        }
        #endregion
    }
}

/*
 * Bundles render descriptions to add, with optional flags and a collection key, as an action. Both
 * constructors drop null entries and freeze the rest into a read-only list, and DebugInformation
 * prints a summary followed by each description's own debug text.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class AddRenderDescriptions : PrecedingAction
    {
        #region Constructors
        /// <summary>
        /// Leaves Flags at the enum's default value and CollectionKey null.
        /// </summary>
        public AddRenderDescriptions(params RenderDescription[] descriptions)
        {
            Descriptions = descriptions.Where(d => d != null).ToList().AsReadOnly();
        }

        public AddRenderDescriptions(IEnumerable<RenderDescription> descriptions, RenderDescriptionFlags flags = RenderDescriptionFlags.None, object collectionKey = null)
        {
            // Filtering out nulls here is what lets DebugInformation call item.DebugInformation
            // without a null check; e.g. {a, null, b} becomes a list of 2.
            Descriptions = descriptions.Where(d => d != null).ToList().AsReadOnly();
            Flags = flags;
            CollectionKey = collectionKey;
        }
        #endregion

        #region Properties
        public ReadOnlyCollection<RenderDescription> Descriptions { get; }
        public RenderDescriptionFlags Flags { get; }
        public object CollectionKey { get; }

        public override string DebugInformation
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine($"RenderDescriptions ({Descriptions.Count}):");
                sb.AppendLine($"{nameof(Flags)}: {Flags}");
                // Prints only whether a key is present, not the key itself.
                sb.AppendLine($"{nameof(CollectionKey)}: {(CollectionKey != null)}");

                sb.AppendLine();

                foreach (RenderDescription item in Descriptions)
                {
                    sb.AppendLine(item.DebugInformation);
                }

                return sb.ToString();
            }
        }
        #endregion
    }
}

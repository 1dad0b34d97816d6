/*
 * Carries render descriptions to shelve as an action, copying them into a read-only list when it
 * is built and listing them in the debug text.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class ShelveRenderDescriptions : PrecedingAction
    {
        #region Constructors
        public ShelveRenderDescriptions(IEnumerable<RenderDescription> descriptions)
        {
            // The copy is taken here, so later edits to the source do not reach it; nulls are kept
            // and a null sequence throws.
            Descriptions = descriptions.ToList().AsReadOnly();
        }
        #endregion

        #region Properties
        public ReadOnlyCollection<RenderDescription> Descriptions { get; }

        public override string DebugInformation
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine($"{nameof(Descriptions)} ({Descriptions.Count}):");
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

/*
 * Captures render descriptions and flags as an action, freezing the sequence into a read-only list
 * when it is built.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class RemoveFlaggedRenderDescriptions : PrecedingAction
    {
        #region Constructors
        public RemoveFlaggedRenderDescriptions(IEnumerable<RenderDescription> descriptions, RenderDescriptionFlags flags)
        {
            // The copy keeps null entries, unlike RemoveRenderDescriptions, and a null sequence
            // throws from ToList.
            Descriptions = descriptions.ToList().AsReadOnly();
            Flags = flags;
        }
        #endregion

        #region Properties
        public ReadOnlyCollection<RenderDescription> Descriptions { get; }
        public RenderDescriptionFlags Flags { get; }
        public override string DebugInformation => "TODO";
        #endregion
    }
}

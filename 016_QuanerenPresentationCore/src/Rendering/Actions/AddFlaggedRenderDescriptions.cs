/*
 * Captures a set of render descriptions together with flags as an action, taking a read-only
 * snapshot of the sequence when it is built.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class AddFlaggedRenderDescriptions : PrecedingAction
    {
        #region Constructors
        public AddFlaggedRenderDescriptions(IEnumerable<RenderDescription> descriptions, RenderDescriptionFlags flags)
        {
            // ToList copies the sequence, so later changes to the caller's collection are not
            // seen; null entries are kept as given.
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

/*
 * Undo/redo report for editing a hide nest: title and description from resources, the
 * "HideShotEdit" image, and an empty details string.
 */
using System;

using Quaneren.Presentation.Core.UndoRedo;

using Plugin.HideShot.Properties;

namespace Plugin.HideShot.Features.Reports
{
    public sealed class ReplaceNestImageReport : OperationReport
    {
        public override String Title => Resources.EditHideNest;

        public override String Description => Resources.EditHideNestDescription;

        public override String ImageName => "HideShotEdit";

        public override String Details => String.Empty;
    }
}

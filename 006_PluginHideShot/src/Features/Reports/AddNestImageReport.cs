/*
 * Undo/redo report for adding a hide image: title and description from resources, the "HideShot"
 * image, and no details text.
 */
using System;

using Quaneren.Presentation.Core.UndoRedo;

using Plugin.HideShot.Properties;

namespace Plugin.HideShot.Features.Reports
{
    public sealed class AddNestImageReport : OperationReport
    {
        public override String Title => Resources.AddHideImage;

        public override String Description => Resources.AddHideImageDescription;

        public override String ImageName => "HideShot";

        public override String Details => String.Empty;
    }
}

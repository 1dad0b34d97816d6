/*
 * A fixed report for a material update. The title and description come from localized resources,
 * the image key is MaterialLibrary, the details are empty, and the base receives null twice.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public class ReplaceMaterialsReport : OperationReport
    {
        public override string Title => Resources.UpdateMaterials;
        public override string Description => Resources.MaterialsUpdated;
        public override string ImageName => "MaterialLibrary";
        public override string Details => "";
        public ReplaceMaterialsReport() : base(null, null)
        {
        }
    }
}

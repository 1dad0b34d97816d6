/*
 * Defines operation reports for nest editing, each supplying a title, description, image name and
 * details text. Titles and descriptions come from resource strings, while details are built from
 * the values passed in, and the nest length report has none.
 */
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using System.Globalization;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public class AdaptNestLengthReport : OperationReport
    {
        public override string Title => Resources.AdaptNestToPlotterTitle;
        public override string Description => Resources.AdaptNestToPlotterDescription;
        public override string ImageName => "NestingLength";
        public override string Details => string.Empty;
    }

    public class ChangeMaterialReport : OperationReport
    {
        public ChangeMaterialReport(MaterialTemplate currentTemplate, MaterialTemplate selectedTemplate)
        {
            // The Type line shows each template's runtime class name, so templates of different
            // subclasses can be told apart even if their names match.
            Details = $"Current\n" +
                      $"Unique ID: {currentTemplate.MaterialId}\n" +
                      $"Name: {currentTemplate.FriendlyName}\n" +
                      $"Type: {currentTemplate.GetType().Name}\n\n" +

                      $"Selected\n" +
                      $"Unique ID: {selectedTemplate.MaterialId}\n" +
                      $"Name: {selectedTemplate.FriendlyName}\n" +
                      $"Type: {selectedTemplate.GetType().Name}";
        }

        public override string Title => Quaneren.Presentation.Project.Properties.Resources.ChangeMaterial;
        public override string Description => Quaneren.Presentation.Project.Properties.Resources.CurrentMaterialChanged;
        public override string ImageName => "MaterialLibrary";
        public override string Details { get; }
    }

    public class ChangeMaterialWidthReport : OperationReport
    {
        private readonly string _details;

        public ChangeMaterialWidthReport(double width)
        {
            // Uses three decimals in the current culture, so 12.5 becomes "New width: 12.500", or
            // "12,500" where the comma is the decimal separator.
            _details = $"New width: {width.ToString("F3", CultureInfo.CurrentCulture)}";
        }

        public override string Title => Resources.ChangeMaterialWidth;
        public override string Description => Resources.MaterialWidthChanged;
        public override string ImageName => "MaterialLibrary";
        public override string Details => _details;
    }
}

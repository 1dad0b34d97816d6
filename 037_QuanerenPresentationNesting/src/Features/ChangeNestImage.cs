using System.Collections.ObjectModel;
using System.IO;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.Presentation.Nesting.Features
{
    /// <summary>
    /// Puts a hide photographed with HideShot on a new nest, or replaces the hide of a hide nest,
    /// as one undoable step. The nest gets its own hide material sized to the hide, and the photo
    /// the HideShot dialog worked on is kept as the nest's image.
    /// </summary>
    public class ChangeNestImage : Feature
    {
        /// <summary>
        /// HideShot's data folder (Plugin.HideShot's HideShotConstants.PlugInDataPath): its photo
        /// cache, named by nest id, and temp.jpg, the photo its dialog worked on.
        /// </summary>
        private static string HideShotDataPath => Quaneren.Core.Constants.QuanerenPatternSmithModuleDataPath("HideShot", "");

        public ChangeNestImage(IEditor editor)
            : base(editor)
        {
        }

        public void AddImage(Poly2d hidePerimeter, ReadOnlyCollection<QualityZone> qualityZones, ReadOnlyCollection<PaintStroke> paints)
        {
            var nest = CreateHideNest(hidePerimeter, qualityZones, paints, Quaneren.Presentation.Core.Properties.Resources.Hide);
            KeepPhoto(nest);
            AddImage(nest, new ChangeNestImageReport(nest));
        }

        /// <summary>
        /// The replacement is a new nest (its own id and photo file), so undo can give the old
        /// nest back its photo.
        /// </summary>
        public void ReplaceImageNest(Poly2d hidePerimeter, ReadOnlyCollection<QualityZone> qualityZones, ReadOnlyCollection<PaintStroke> paints, Nest nest)
        {
            var newNest = CreateHideNest(hidePerimeter, qualityZones, paints, nest.Name);
            KeepPhoto(newNest);
            ReplaceImage(nest, newNest, new ChangeNestImageReport(newNest));
        }

        private Nest CreateHideNest(Poly2d hidePerimeter, ReadOnlyCollection<QualityZone> qualityZones, ReadOnlyCollection<PaintStroke> paints, string name)
        {
            var bounds = hidePerimeter.GetBounds();
            var current = ProjectDefinition.Project.CurrentMaterialTemplate;
            var template = new RollTemplate(current.MaterialId, current.CopySpacing, current.EdgeSpacing, current.MaxCutSpeed, current.MaxPlotSpeed,
                new SolidMaterialPattern(bounds.Height), current.FriendlyName, current.Color, current.Cost, current.Unit, current.PowerSettings, true);
            return new Nest(template.GetDefaultInstance(bounds.Max.X), name: name, hidePerimeter: hidePerimeter, qualityZones: qualityZones, paints: paints);
        }

        /// <summary>
        /// Copies the dialog's photo to the nest's own file in the HideShot folder (where the image
        /// provider and the project archive look for it) and hands it to the image provider. Runs
        /// before the nest is added: the editor's add and replace steps hand the provider a new
        /// nest's image only on redo.
        /// </summary>
        private void KeepPhoto(Nest nest)
        {
            var fileName = Path.Combine(HideShotDataPath, nest.PersistentId + ".jpg");
            if (FileUtilities.CopyFile(Path.Combine(HideShotDataPath, "temp.jpg"), fileName, true))
            {
                NestImageProvider.AddImageFromFile(nest, fileName);
            }
        }
    }
}

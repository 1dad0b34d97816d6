/*
 * Carries the nests involved in adding an image. The new nest is exposed directly, the original
 * material is read from the old nest on each access, and ImageSource is filled in after
 * construction.
 */
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.Editors.Imaging;

namespace Quaneren.Presentation.Nesting.Data
{
    internal class AddImageData
    {
        private readonly Nest _oldNest;

        public AddImageData(Nest oldNest, Nest newNest)
        {
            _oldNest = oldNest;
            Nest = newNest;
        }

        public Nest Nest { get; }
        public MaterialInstance OriginalMaterial => _oldNest.Material;

        public NestImageContainer ImageSource { get; set; }
    }
}

/*
 * Records an image replacement between two nests; the nests are fixed at construction, and their
 * image containers are assigned afterwards.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;

namespace Quaneren.Presentation.Nesting.Data
{
    internal class ReplaceImageData
    {
        public ReplaceImageData(Nest oldNest, Nest newNest)
        {
            OldNest = oldNest;
            NewNest = newNest;
        }

        public Nest OldNest { get; }
        public Nest NewNest { get; }
        public NestImageContainer OldImageSource { get; set; }
        public NestImageContainer NewImageSource { get; set; }

        /// <summary>
        /// Builds the opposite replacement by swapping both nests and both image sources. For a
        /// change from nest A with image a to nest B with image b, it returns B with b to A with a
        /// and leaves this instance unchanged.
        /// </summary>
        public ReplaceImageData ReverseChanges()
        {
            return new ReplaceImageData(NewNest, OldNest)
            {
                OldImageSource = NewImageSource,
                NewImageSource = OldImageSource
            };
        }
    }
}

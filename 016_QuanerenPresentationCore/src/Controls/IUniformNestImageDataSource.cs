using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines the data needed to generate nest images.
    /// </summary>
    public interface IUniformNestImageDataSource
    {
        int GenerateNestImageWidth { get; }
        int GenerateNestImageHeight { get; }

        ToolCollection ToolCollection { get; }
        ToolMap ToolMap { get; }

        /// <summary>
        /// Generated image cache per nest; one nest can hold several cached images.
        /// </summary>
        Dictionary<Nest, List<UniformNestImageCache>> NestImageDictionary { get; }
    }
}

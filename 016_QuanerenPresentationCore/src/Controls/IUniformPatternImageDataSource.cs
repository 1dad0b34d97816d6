/*
 * Declares the inputs for generating pattern images: an integer width and height, the tool
 * collection and tool map, and a dictionary mapping each Pattern to its UniformPatternImageCache
 * list.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines the data needed to generate pattern images.
    /// </summary>
    public interface IUniformPatternImageDataSource
    {
        int GeneratePatternImageWidth { get; }
        int GeneratePatternImageHeight { get; }

        ToolCollection ToolCollection { get; }
        ToolMap ToolMap { get; }

        Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary { get; }
    }
}

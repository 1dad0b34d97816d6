/*
 * Acts as the pattern image data source for one template definition, passing through its tool
 * collection and tool map and fixing previews at 90 by 90. It also exposes a cache dictionary
 * keyed by pattern and an observable list of pattern images, both for callers to fill. When an
 * image is toggled, the persistent id of its pattern is raised through ToggleVisibilityRequested,
 * leaving the actual visibility change to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Templates.UI.TemplateEditing.Patterns
{
    internal class PatternManager : ObservableObject, IUniformPatternImageDataSource, IPatternManager
    {
        private readonly TemplateDefinition _templateDefinition;
        private readonly Dictionary<Pattern, List<UniformPatternImageCache>> _patternImageDictionary = new Dictionary<Pattern, List<UniformPatternImageCache>>();
        private readonly ObservableCollection<PatternImage> _patternImages = new ObservableCollection<PatternImage>();

        /// <summary>
        /// Width and height both use this value, so previews are square and changing it resizes
        /// both.
        /// </summary>
        private const int PatternPreviewImageDimensions = 90;

        public PatternManager(TemplateDefinition templateDefinition)
        {
            _templateDefinition = templateDefinition;
        }

        public int GeneratePatternImageWidth => PatternPreviewImageDimensions;

        public int GeneratePatternImageHeight => PatternPreviewImageDimensions;

        public ToolCollection ToolCollection => _templateDefinition.ToolCollection;

        public ToolMap ToolMap => _templateDefinition.ToolMap;

        public Dictionary<Pattern, List<UniformPatternImageCache>> PatternImageDictionary => _patternImageDictionary;

        public ObservableCollection<PatternImage> PatternImages => _patternImages;

        public event EventHandler<Guid> ToggleVisibilityRequested;

        public void SetSelectedPattern(PatternImage image)
        {
            TogglePatternVisibility(image.Configuration.Pattern.PersistentId);
        }

        private void TogglePatternVisibility(Guid patternId)
        {
            // With no subscriber nothing happens; the manager itself keeps no visibility state.
            ToggleVisibilityRequested?.Invoke(this, patternId);
        }
    }
}

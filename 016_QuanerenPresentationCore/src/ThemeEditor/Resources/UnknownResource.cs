/*
 * Lets the user turn an empty key into a resource by choosing one of five types. Each choice
 * builds a fresh editor from an empty value. Brushes go through BrushResource with the shared
 * presets, thickness and corner radius go through their own editors, and GetNewResource forwards
 * to that editor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.ThemeEditor.Brushes;
using Quaneren.Presentation.Core.ThemeEditor.Corners;
using Quaneren.Presentation.Core.ThemeEditor.Frames;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    /// <summary>
    /// Editor for a key with no resource, or one of an unsupported type: the user picks the type
    /// of the new resource and edits it from an empty value.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class UnknownResource : ObservableObject, IResourceValueProvider
    {
        private readonly Presets _presets;
        /// <summary>
        /// Unsupported is not among ResourceTypes, so no editor exists until a listed type is
        /// chosen.
        /// </summary>
        private ResourceType _selectedResourceType = ResourceType.Unsupported;
        private IResourceValueProvider _content;

        public UnknownResource(Presets presets)
        {
            _presets = presets ?? throw new ArgumentNullException(nameof(presets));
        }

        public Presets Presets => _presets;

        public IEnumerable<ResourceType> ResourceTypes
        {
            get
            {
                yield return ResourceType.SolidColorBrush;
                yield return ResourceType.LinearGradientBrush;
                yield return ResourceType.RadialGradientBrush;
                yield return ResourceType.Thickness;
                yield return ResourceType.CornerRadius;
            }
        }

        public ResourceType SelectedResourceType
        {
            get => _selectedResourceType;
            set
            {
                // Content is rebuilt on every assignment, even of the unchanged type, so
                // reselecting a type starts again from the empty value.
                Set(() => SelectedResourceType, ref _selectedResourceType, value);
                Content = BuildContent(value);
            }
        }

        /// <summary>
        /// The editor of the selected type; null until a type is chosen.
        /// </summary>
        public IResourceValueProvider Content
        {
            get => _content;
            private set => Set(() => Content, ref _content, value);
        }

        private IResourceValueProvider BuildContent(ResourceType resourceType)
        {
            // Transparent serves as the empty colour, so the gradients get two transparent stops;
            // BrushResource's constructor then classifies them as linear or radial from the brush
            // type.
            var color = System.Windows.Media.Colors.Transparent;
            switch (resourceType)
            {
                case ResourceType.SolidColorBrush:
                    return new BrushResource(_presets, new SolidColorBrush(color));
                case ResourceType.LinearGradientBrush:
                    return new BrushResource(_presets, new LinearGradientBrush(color, color, 0.0));
                case ResourceType.RadialGradientBrush:
                    return new BrushResource(_presets, new RadialGradientBrush(color, color));
                case ResourceType.Thickness:
                    // Thickness and CornerRadius start with all sides or corners at zero.
                    return new ThicknessResource(new Thickness());
                case ResourceType.CornerRadius:
                    return new CornerRadiusResource(new CornerRadius());
                default:
                    // Unsupported, or any other unlisted type, leaves Content null, and
                    // GetNewResource then returns null.
                    return null;
            }
        }

        /// <summary>
        /// Null while no type is chosen.
        /// </summary>
        public object GetNewResource()
        {
            return _content?.GetNewResource();
        }
    }
}

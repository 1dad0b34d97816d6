/*
 * Keeps one editor for a brush resource and swaps it when the brush type changes. The constructor
 * picks the type from the incoming brush's runtime type and builds the first editor. Each later
 * type change reads the brush the current editor would produce, cleans that editor up where it is
 * an ObservableObject, and builds the next editor from that brush. GetNewResource asks whichever
 * editor is current for the finished brush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Quaneren.Core;
using Quaneren.Presentation.Core.ThemeEditor.Colors;
using Quaneren.Presentation.Core.ThemeEditor.Resources;

namespace Quaneren.Presentation.Core.ThemeEditor.Brushes
{
    /// <summary>
    /// Edits a brush resource: a colour picker for a solid brush, or the gradient picker of the
    /// chosen brush type, each starting from the resource's brush.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class BrushResource : ObservableObject, IResourceValueProvider
    {
        private readonly Presets _presets;
        private readonly Brush _originalBrush;
        /// <summary>
        /// Holds builders for the gradient types only, because Solid is handled directly in
        /// BuildContent; a type with no entry here makes the indexer there throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<BrushType, BrushTypeContentBuilderMethod> _contentBuilders;
        private BrushType _selectedBrushType;
        private object _content;

        public BrushResource(Presets presets, Brush brush)
        {
            _presets = presets ?? throw new ArgumentNullException(nameof(presets));
            _originalBrush = brush ?? throw new ArgumentNullException(nameof(brush));

            _contentBuilders = new Dictionary<BrushType, BrushTypeContentBuilderMethod>
            {
                { BrushType.LinearGradient, BuildLinearGradientContent },
                { BrushType.RadialGradient, BuildRadialGradientContent }
            };

            // The fields are set directly rather than through SelectedBrushType, because that
            // setter would call GetNewResource while _content is still null. Any brush that is
            // neither a linear nor a radial gradient, an ImageBrush included, starts as Solid.
            _selectedBrushType = brush is LinearGradientBrush
                ? BrushType.LinearGradient
                : brush is RadialGradientBrush ? BrushType.RadialGradient : BrushType.Solid;
            _content = BuildContent(_selectedBrushType, _originalBrush);
        }

        public Presets Presets => _presets;

        public Brush OriginalBrush => _originalBrush;

        public IEnumerable<BrushType> BrushTypes => Enum.GetValues(typeof(BrushType)).Cast<BrushType>();

        /// <summary>
        /// Changing the type starts the new editor from the brush being edited, so its colours
        /// carry over.
        /// </summary>
        public BrushType SelectedBrushType
        {
            get => _selectedBrushType;
            set
            {
                if (_selectedBrushType == value)
                {
                    return;
                }

                // This is read before the switch and before Cleanup, while _content is still the
                // old editor, so the new editor starts from the edited brush rather than the
                // original.
                var current = (Brush)GetNewResource();
                Set(() => SelectedBrushType, ref _selectedBrushType, value);
                (_content as ObservableObject)?.Cleanup();
                Content = BuildContent(value, current);
            }
        }

        /// <summary>
        /// A <see cref="ColorPicker"/> for a solid brush, otherwise a <see cref="BrushPicker"/>.
        /// </summary>
        public object Content
        {
            get => _content;
            private set => Set(() => Content, ref _content, value);
        }

        private object BuildContent(BrushType brushType, Brush selectedBrush)
        {
            if (brushType == BrushType.Solid)
            {
                // A gradient collapses to its first stop; for example, stops red then blue give a
                // red colour picker.
                return new ColorPicker(_originalBrush, FirstColor(selectedBrush));
            }

            return _contentBuilders[brushType](_originalBrush, selectedBrush);
        }

        private static Color FirstColor(Brush brush)
        {
            var colors = ResourceUtilities.GetColorsOfBrush(brush);
            // A gradient without stops, or a brush that is neither solid nor gradient, yields
            // Transparent.
            return colors.Count > 0 ? colors[0] : System.Windows.Media.Colors.Transparent;
        }

        private static IResourceValueProvider BuildLinearGradientContent(Brush originalBrush, Brush selectedBrush)
        {
            var color = FirstColor(selectedBrush);
            // A brush of another type becomes a two-stop gradient of its first colour at angle 0,
            // so switching from solid red gives a uniform red linear gradient.
            return new LinearGradientBrushPicker(originalBrush,
                selectedBrush as LinearGradientBrush ?? new LinearGradientBrush(color, color, 0.0));
        }

        private static IResourceValueProvider BuildRadialGradientContent(Brush originalBrush, Brush selectedBrush)
        {
            var color = FirstColor(selectedBrush);
            // As in the linear case, a non-radial brush becomes a radial gradient whose two stops
            // share its first colour.
            return new RadialGradientBrushPicker(originalBrush,
                selectedBrush as RadialGradientBrush ?? new RadialGradientBrush(color, color));
        }

        public object GetNewResource()
        {
            // The solid editor's colour is wrapped in a new SolidColorBrush; every gradient editor
            // was built as an IResourceValueProvider and supplies its own brush.
            if (_content is ColorPicker picker)
            {
                return new SolidColorBrush(picker.SelectedColor);
            }

            return ((IResourceValueProvider)_content).GetNewResource();
        }
    }
}

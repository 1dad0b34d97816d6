/*
 * Holds what a settings preview binds to: its own size, a rectangle half that size centred inside
 * it, and the highlight size to draw with. Update refreshes that size from outside.
 */
namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    using Quaneren.Core;
    using Quaneren.Presentation.Core.Data;
    using System.Windows;

    public class ElementHighlightSizePreview : ObservableObject
    {
        private bool _isVisible;

        public ElementHighlightSizePreview(double width, double height)
        {
            Width = width;
            Height = height;

            // Example: a 40 by 20 preview gives a 20 by 10 geometry at offset (10, 5), which
            // leaves equal margins on every side.
            GeometryWidth = width / 2;
            GeometryHeight = height / 2;

            GeometryX = GeometryWidth / 2;
            GeometryY = GeometryHeight / 2;

            // Starts from the saved editor setting; later changes arrive only through Update.
            Update(AppSettings.Default.PatternEditorSettings.ElementHighlightSize);
        }

        public double Width { get; }

        public double Height { get; }

        public double GeometryWidth { get; }

        public double GeometryHeight { get; }

        public double GeometryX { get; private set; }

        public double GeometryY { get; private set; }

        public float HighlightSize { get; private set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { Set(() => IsVisible, ref _isVisible, value); }
        }

        public void Update(float highlightSize)
        {
            // The setter is private and raises nothing, so the explicit notification below is what
            // tells bindings that the size changed.
            HighlightSize = highlightSize;

            RaisePropertyChanged(() => HighlightSize);
        }
    }
}

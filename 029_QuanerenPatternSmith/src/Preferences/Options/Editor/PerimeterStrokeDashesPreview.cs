/*
 * Holds what the perimeter dash preview binds to: its own size, a centred rectangle half that
 * size, and the dash pattern for its outline. The pattern is read from the saved editor settings
 * at construction and replaced through Update afterwards.
 */
namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    using Quaneren.Core;
    using Quaneren.Presentation.Core.Data;
    using System.Windows;
    using System.Windows.Media;

    public class PerimeterStrokeDashesPreview : ObservableObject
    {
        private bool _isVisible;

        public PerimeterStrokeDashesPreview(double width, double height)
        {
            Width = width;
            Height = height;

            // Same centring as the highlight preview: a 40 by 20 preview gives a 20 by 10
            // rectangle at (10, 5).
            GeometryWidth = width / 2;
            GeometryHeight = height / 2;

            GeometryX = GeometryWidth / 2;
            GeometryY = GeometryHeight / 2;

            Update(AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash1, AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash2);
        }

        public double Width { get; }

        public double Height { get; }

        public double GeometryWidth { get; }

        public double GeometryHeight { get; }

        public double GeometryX { get; private set; }

        public double GeometryY { get; private set; }

        public DoubleCollection DashArray { get; private set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { Set(() => IsVisible, ref _isVisible, value); }
        }

        public void Update(float dash1, float dash2)
        {
            // A new two-entry collection is built on each call, holding dash1 then dash2. WPF
            // reads a dash array as alternating dash and gap lengths. The notification is raised
            // by hand because the setter is private and plain.
            DashArray = new DoubleCollection(new double[] { dash1, dash2 });
            RaisePropertyChanged(() => DashArray);
        }
    }
}

// Stand-in helper for the Actipro dock site, which no registry serves: lays out the documents when
// they show all at once (MdiKind Standard): cascaded, stacked (tiled horizontally) or side by side
// (tiled vertically).
using System;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking.Controls
{
    internal enum MdiArrangement
    {
        Cascade,
        TileHorizontally,
        TileVertically,
    }

    internal sealed class MdiPanel : Panel
    {
        public static readonly DependencyProperty ArrangementProperty =
            DependencyProperty.Register(nameof(Arrangement), typeof(MdiArrangement), typeof(MdiPanel),
                                        new FrameworkPropertyMetadata(MdiArrangement.Cascade,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                      FrameworkPropertyMetadataOptions.AffectsArrange));

        private const double CascadeStep = 24;
        private const double MinimumSize = 100;

        public MdiArrangement Arrangement
        {
            get => (MdiArrangement)GetValue(ArrangementProperty);
            set => SetValue(ArrangementProperty, value);
        }

        private Rect Place(int index, int count, Size size)
        {
            switch (Arrangement)
            {
                case MdiArrangement.TileHorizontally:
                    return new Rect(0, index * size.Height / count, size.Width, size.Height / count);

                case MdiArrangement.TileVertically:
                    return new Rect(index * size.Width / count, 0, size.Width / count, size.Height);

                default:
                    double offset = index * CascadeStep;
                    double spread = (count - 1) * CascadeStep;
                    return new Rect(offset, offset,
                                    Math.Max(MinimumSize, size.Width - spread),
                                    Math.Max(MinimumSize, size.Height - spread));
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var size = new Size(double.IsInfinity(availableSize.Width) ? 800 : availableSize.Width,
                                double.IsInfinity(availableSize.Height) ? 600 : availableSize.Height);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                InternalChildren[i].Measure(Place(i, InternalChildren.Count, size).Size);
            }

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                InternalChildren[i].Arrange(Place(i, InternalChildren.Count, finalSize));
            }

            return finalSize;
        }
    }
}

/*
 * Holds the layer, text height and row-spacing factor read by PropertyListPatternBuilder. The
 * layer must not be null; the numeric values are stored without checks.
 */
using System;

namespace Quaneren.Core.PatternBuilding
{
    public class PropertyListPatternBuilderOptions
    {
        private readonly Layer _layer;
        private readonly double _textHeight;
        private readonly double _verticalSpacingScalar;

        public PropertyListPatternBuilderOptions(Layer layer, double textHeight,
            double verticalSpacingScalar = 0.4)
        {
            if (layer == null)
            {
                throw new ArgumentNullException(nameof(layer));
            }

            _layer = layer;
            _textHeight = textHeight;
            _verticalSpacingScalar = verticalSpacingScalar;
        }

        public Layer Layer => _layer;

        public double TextHeight => _textHeight;

        public double VerticalSpacingScalar => _verticalSpacingScalar;

        /// <summary>
        /// The row gap depends on the height: height 2.5 with the default factor 0.4 gives 1.0.
        /// </summary>
        public double VerticalSpacing => _textHeight * _verticalSpacingScalar;
    }
}

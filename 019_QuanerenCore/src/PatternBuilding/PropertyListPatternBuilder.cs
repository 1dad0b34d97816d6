/*
 * Turns a dictionary of names and values into a Pattern with one text entity per entry, stacked
 * downward as rows. Widths are estimated by summing the default font's character widths and
 * scaling by the text height. Each row is shifted right by how much shorter its name is than the
 * longest name. The entities are then moved so their bounding box centers on the origin, and the
 * pattern receives full rotation freedom plus fixed quota and material constraints.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Text;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.PatternBuilding
{
    public class PropertyListPatternBuilder
    {
        private readonly PropertyListPatternBuilderOptions _options;
        /// <summary>
        /// Loaded on first use through DefaultFont and shared by every builder.
        /// </summary>
        private static Font _defaultFont;
        /// <summary>
        /// Width per unit of text height for characters the default font does not have.
        /// </summary>
        private const double UnsupportedCharacterWidth = 0.663;

        public PropertyListPatternBuilder(PropertyListPatternBuilderOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            _options = options;
        }

        public PropertyListPatternBuilderOptions Options => _options;

        private static Font DefaultFont
        {
            get { return _defaultFont ?? (_defaultFont = Font.GetDefault()); }
        }

        private static double GetCharacterWidth(char c)
        {
            // The lookup is upper-cased, so lower-case letters are measured as capitals.
            var character = DefaultFont.GetCharacter(char.ToUpper(c));

            // Use a reasonable default if unsupported for the font.
            if (character == null)
            {
                return UnsupportedCharacterWidth;
            }

            return character.Width;
        }

        private static double FindMaximumTextWidth(IEnumerable<string> texts)
        {
            // Max throws on an empty sequence, so BuildPattern fails when the dictionary is empty.
            return texts.Max(t => t.Sum(GetCharacterWidth));
        }

        private static double GetTextWidth(string text)
        {
            return text.Sum(GetCharacterWidth);
        }

        public Pattern BuildPattern(Dictionary<string, string> properties)
        {
            var entities = new List<Entity>();
            var maximumTextWidth = FindMaximumTextWidth(properties.Keys) * _options.TextHeight;
            var i = 0;
            foreach (var kvp in properties)
            {
                var fullText = $"{kvp.Key} {kvp.Value}";
                var fullWidth = GetTextWidth(fullText) * _options.TextHeight;
                var propertyNameWidth = GetTextWidth(kvp.Key) * _options.TextHeight;
                // If the longest name measures 3.0 and this name 2.0 at height 1, the pad is 1.0
                // and this row moves right by 1.0.
                var propertyNamePad = maximumTextWidth - propertyNameWidth;
                var layers = new ReadOnlyCollection<Layer>(new List<Layer>());
                var x = fullWidth / 2 + propertyNamePad;
                // Each row drops by text height plus spacing; with height 1 and spacing 0.4, rows
                // sit at y = 0, -1.4, -2.8.
                var y = -(_options.TextHeight + _options.VerticalSpacing) * i++;
                var position = new Point2d(x, y);
                const double rotation = 0;
                entities.Add(new TextEntity(
                    _options.Layer, layers, position, rotation, fullText, _options.TextHeight));
            }

            var bounds = new RectangularBounds(entities);
            var tm = new Transform2d();
            // Moves the bounding-box center to the origin, whatever the number of rows.
            tm.Translate(-bounds.Center);
            entities = entities.SelectMany(e => e.GetTransformedEntities(tm)).ToList();
            var constraints = new PatternConstraintContainer(
                new QuotaConstraint(0, 0, false),
                RotationConstraint.FullRotation,
                new MaterialIdConstraint(),
                null);
            return new Pattern(entities).With(
                null, null, null, null, null, constraints,
                null, null, null, null, null, false);
        }
    }
}

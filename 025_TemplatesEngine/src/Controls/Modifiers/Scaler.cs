using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Templates.Engine.Controls.Modifiers
{
    /// <summary>
    /// Scaler class - Scales an entire pattern, useful for creating growable crossbows or other expanding shapes.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class Scaler : Modifier
    {
        /// <summary>
        /// The default scale for new scaler instances.
        /// </summary>
        public const double DefaultScale = 1.0;

        /// <summary>
        /// The size of the scaler - it's always the same square, measurements are relative to the scaler anyway.
        /// </summary>
        public const double Size = 0.75;

        /// <summary>
        /// Things become confusing without default arguments.
        /// </summary>
        public Scaler(string variableName = "", double value = DefaultScale)
            : base(variableName, value)
        { }

        /// <summary>
        /// Scalers use the "Scale" positioner type.
        /// </summary>
        public override ControlPositionerType ControlType
        {
            get
            {
                // A scaler always reports the Scale positioner type.
                return ControlPositionerType.Scale;
            }
        }

        /// <summary>
        /// Makes a scaler with the given measured length variable name, or with the given value.
        /// </summary>
        /// <param name="variableName">
        /// The variable name of the scaler.
        /// </param>
        /// <param name="value">
        /// The value of the scaler. This is used as the default scaling value until we measure our way down the pattern.
        /// </param>
        public override Control With(string variableName = null, double? value = null)
        {
            // Null arguments keep the current variable name or value.
            return new Scaler(variableName ?? VariableName, value ?? Value);
        }

        /// <summary>
        /// For the pattern and helper provided, multiply the pattern by the stored control value for a given pattern id.
        /// </summary>
        /// <param name="pattern">
        /// Modifiers can modify patterns!  Weird, right?
        /// </param>
        /// <param name="helper">
        /// Since modifiers don't themselves know their measured values, they need a helper to pass them.
        /// </param>
        internal override void ModifyPattern(TemplatePattern pattern, MeasuredValueHelper helper)
        {
            // One transform is built and applied both to entities and to template points so they
            // stay aligned.
            var scaleTransform = new Transform2d();
            //Since each pattern has a different path to measure, the results of the measurements of the scaling may
            //be different.  Because of this we can measure a different scaling length than the multiplier we would
            //end up applying (we can measure 2 inches, but what we want to use is 23 inches)
            scaleTransform.Scale(helper.MeasuredLengths.GetControlValue(helper.PatternId, this));

            //Moving the anchor point is something we need to do, but entity and point transformations work differently
            //due to persistent ID requirements for guaranteeing TemplatePoint persistence on entities.

            //Transform the entities on the pattern
            pattern.Entities.Transform(scaleTransform);

            //Transform the template points on the pattern.
            foreach (var id in pattern.TemplatePoints.Keys.ToList())
            {
                // Keys are copied with ToList because the dictionary is written to inside the
                // loop.
                var oldPoint = pattern.TemplatePoints[id];
                // Each point is rebuilt with With so it keeps its identity and other data while
                // only its position changes.
                pattern.TemplatePoints[id] = oldPoint.With(point: scaleTransform.Transform(oldPoint));
            }
        }

        /// <summary>
        /// Scalers always have the same fixed square bounds.
        /// </summary>
        /// <param name="pattern"></param>
        public override RectangularBounds GetBounds(TemplatePattern pattern)
        {
            // The bounds are a fixed 1.5 by 1.5 square centred on the origin, independent of the
            // pattern.
            return new RectangularBounds(new Point2d(-Size, -Size), new Point2d(Size, Size));
        }
    }
}

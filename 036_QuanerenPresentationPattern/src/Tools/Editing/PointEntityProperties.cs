namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    using Quaneren.Core;

    /// <summary>
    /// The settings a <see cref="PointAtDistanceTool"/> gives the point elements it creates.
    /// </summary>
    public class PointEntityProperties
    {
        public PointEntityProperties(bool inheritLayerWhenPossible, Layer layer, string label, double radius, double rotation)
        {
            InheritLayerWhenPossible = inheritLayerWhenPossible;
            Layer = layer;
            Label = label;
            Radius = radius;
            Rotation = rotation;
        }

        /// <summary>
        /// Whether a new point takes the layer of the element it is placed on, when that layer's tool makes points.
        /// </summary>
        public bool InheritLayerWhenPossible { get; }

        public Layer Layer { get; }

        public string Label { get; }

        public double Radius { get; }

        public double Rotation { get; }
    }
}

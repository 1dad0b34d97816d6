namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// A straight move with the tool at work.
    /// </summary>
    public sealed class Line : ElementPath
    {
        public Line(Point start, Point end, int toolIndex, double nextElementAngleChange)
            : base(start, end, (end - start).Length, toolIndex, toolIndex, nextElementAngleChange)
        {
        }

        public override ConsumerType[] SupportedTypes => new[] { ConsumerType.Gantry };

        internal override ThetaChange ThetaChangeType => ThetaChange.Dependent;

        /// <summary>
        /// Tangent lines lie on one straight, so they share one profile.
        /// </summary>
        public override bool CanTangentElementBeCombined(Element element) => element is Line;
    }
}

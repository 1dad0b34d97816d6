namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// Moves the conveyor by ConveyDistance.
    /// </summary>
    public sealed class Convey : ElementPath
    {
        public Convey(Point start, Point end, double independentThetaChange, double conveyDistance, int affectedToolIndex)
            : base(start, end, conveyDistance, Constants.FreeToolIndex, affectedToolIndex, 0)
        {
            IndependentThetaChange = independentThetaChange;
        }

        public double ConveyDistance => Length;

        public override ConsumerType[] SupportedTypes => new[] { ConsumerType.Conveyor };

        internal override ThetaChange ThetaChangeType => ThetaChange.None;

        public override bool CanTangentElementBeCombined(Element element) => false;
    }
}

namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// Moves the conveyor by ConveyDistance; the table goes to End meanwhile.
    /// </summary>
    public sealed class Convey : InterCopyPath
    {
        public Convey(Point start, Point end, double independentThetaChange, double conveyDistance, int affectedToolIndex)
            : base(start, end, conveyDistance, independentThetaChange, affectedToolIndex)
        {
        }

        public double ConveyDistance => Length;

        public override ConsumerType[] SupportedTypes => new[] { ConsumerType.Conveyor };
    }
}

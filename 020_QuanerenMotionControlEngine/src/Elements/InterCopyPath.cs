namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// A travel move between two pieces, made with the free tool; the affected tool turns by
    /// independentThetaChange (revolutions) on the way.
    /// </summary>
    public class InterCopyPath : ElementPath
    {
        public InterCopyPath(Point start, Point end, double independentThetaChange, int affectedToolIndex)
            : this(start, end, (end - start).Length, independentThetaChange, affectedToolIndex)
        {
        }

        protected InterCopyPath(Point start, Point end, double length, double independentThetaChange, int affectedToolIndex)
            : base(start, end, length, Constants.FreeToolIndex, affectedToolIndex, 0)
        {
            IndependentThetaChange = independentThetaChange;
        }

        public override ConsumerType[] SupportedTypes => new[] { ConsumerType.Gantry };

        internal override ThetaChange ThetaChangeType => ThetaChange.None;

        public override bool CanTangentElementBeCombined(Element element) => false;
    }
}

/*
 * Runs on each pan step and moves the view by half of the pointer's movement since the step
 * before.
 */
namespace Plugin.Revolver.Presentation.Actions
{
    using Quaneren.Presentation.Core.Inputs;
    using Editor;
    using Extensions;
    using System.Windows;
    using States;

    public class Pan : Action
    {
        /// <summary>
        /// This field is shared by every Pan action. Infinity on both coordinates means no step has
        /// happened yet in this pan.
        /// </summary>
        public static Point LastTrackedPoint = new Point(double.PositiveInfinity, double.PositiveInfinity);

        public Pan(RevolverEditor editor)
            : base(editor)
        {
        }

        public override string Id => "Pan";

        public override void Execute(ProfileData data)
        {
            if (Editor.CurrentState is not States.Pan panState || Editor.Viewport == null)
            {
                return;
            }

            // On the first step the movement is measured from the state's click point; after that
            // it is measured from the last point seen.
            var previousPoint = double.IsInfinity(LastTrackedPoint.X) && double.IsInfinity(LastTrackedPoint.Y) ? panState.ClickPoint : LastTrackedPoint;
            // Moving the pointer from (100,100) to (140,120) passes (20,10) to Editor.Pan.
            Editor.Pan((Editor.InputEventManager.TrackedPoint - previousPoint).ToPoint2d() / 2);
            LastTrackedPoint = Editor.InputEventManager.TrackedPoint;
        }
    }
}

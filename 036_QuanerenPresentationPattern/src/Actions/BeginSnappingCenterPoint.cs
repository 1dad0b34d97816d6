/*
 * When either Ctrl key goes down while the center point of the selection is being dragged, this
 * switches the drag to snapping. A BypassSetupConditions state records the drag, the SnapEntities
 * target and the center point's view position. SnapEntities then runs at once with canvas
 * rendering shut off.
 */
namespace Quaneren.Presentation.Pattern.Actions
{
	using System.Collections.Generic;
	using System.Windows.Input;
	using Core.Inputs.Profiles.Keyboard;
	using Core.Rendering.Extensions;
	using States;

	public sealed class BeginSnappingCenterPoint : Action
	{
		public BeginSnappingCenterPoint(IEditor editor) : base(editor, false) { }

		public override string Id => nameof(BeginSnappingCenterPoint);

		public override IEnumerable<Core.Inputs.Profile> Profiles
		{
			get
			{
				yield return new KeyProfile(Id, Key.LeftCtrl, KeyState.Down, false);

				yield return new KeyProfile(Id, Key.RightCtrl, KeyState.Down, false);
			}
		}

		public override void Execute(Core.Inputs.ProfileData data)
		{
			// Only a drag whose interactive point is a CenterPoint qualifies; other drags are left
			// alone.
			if (!(CurrentState is States.DragEntities dragEntities) || !(dragEntities.InteractivePoint is CenterPoint centerPoint))
			{
				return;
			}

			// The selection center is mapped to view coordinates, to match the view position
			// stored with the snap.
			CurrentState = new BypassSetupConditions(dragEntities, typeof(SnapEntities), centerPoint, Canvas.Viewer.GetViewPoint(SelectionCenterPoint.Position.ToVector2()).ToPoint());

			// Rendering is off while SnapEntities runs, then turned back on, so the switch shows
			// no partial redraw.
			Canvas.ShutoffRendering();

			Run<SnapEntities>(data);

			Canvas.ShutoffRendering(false);
		}
	}
}

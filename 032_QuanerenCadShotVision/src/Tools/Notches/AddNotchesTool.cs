/*
 * Preview tool that turns a point into a notch on the current pattern. CreateVisual asks
 * NotchUtilities for a notch on ClosestEntity at that point. It stores that notch and a
 * NotchElement placed at the entity's position for the notch, then returns a NotchVisual
 * translated by the pattern's location. Notch and NotchElement hold the values from the latest
 * CreateVisual call.
 */
using Quaneren.Core.Entities.Notches;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Perimeter.Notches;
using Quaneren.CadShotVision.Presentation.Visuals;
using Quaneren.CadShotVision.Properties;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;

namespace Quaneren.CadShotVision.Tools.Notches
{
	/// <summary>
	/// The tool used to add new notches to the pattern.
	/// </summary>
	public sealed class AddNotchesTool : PreviewTool
	{
		public AddNotchesTool(ICadShotEditor editor, Branch branch)
			: base(editor, branch)
		{
			SetStatusText(Resources.AddNotchesStatus);
		}

		public NotchElement NotchElement { get; private set; }

		public Notch Notch { get; private set; }

		protected override CadShotVisual CreateVisual(System.Windows.Point point, RenderDescriptionLoadOption loadOption)
		{
			var pattern = Pattern.Pattern;

			Notch = NotchUtilities.GetNotchFromPoint(Editor, point, pattern, ClosestEntity);
			NotchElement = new NotchElement(pattern.PersistentId, ClosestEntity.PersistentId, Notch, ClosestEntity.GetPosition(Notch).Location);
			return new NotchVisual(NotchElement, ClosestEntity, Editor, Matrix3x2.Translation(pattern.Location.ToVector2()), true, loadOption);
		}
	}
}

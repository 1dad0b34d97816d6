using Quaneren.Core.Entities;
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.States;
using SharpDX;
using System.Linq;
using System.Windows;

namespace Quaneren.CadShotVision.Presentation.States
{
	/// <summary>
	/// State handler for dragging notches during the NotchDrag state
	/// </summary>
	public sealed class DragNotches : Drag
	{
		/// <summary>
		/// Canvas which contains the notches.
		/// </summary>
		private readonly Canvas _canvas;

		/// <summary>
		/// Descriptions of all the renders being dragged.
		/// </summary>
		public System.Collections.Generic.IReadOnlyList<RenderDescription> DraggedDescriptions { get; set; } = new System.Collections.Generic.List<RenderDescription>();

		#region Properties

		/// <summary>
		/// Matrix which maps from space of current panel to space of 0,0 pattern panel to check for overlaps
		/// </summary>
		public Matrix3x2 PatternTransform { get; }

		public Quaneren.Core.Pattern Pattern { get; }
		
		public ContinuousEntity Entity { get; }

		#endregion Properties

		#region Construction

		/// <summary>
		/// Constructor.
		/// </summary>
		public DragNotches(System.Windows.Point startPoint, Quaneren.Core.Pattern parent, ContinuousEntity entity, Canvas canvas) 
			: base(startPoint)
		{
			Pattern = parent;
			// Translation by the pattern's location only; any rotation or scale of the pattern is
			// not included.
			PatternTransform = Matrix3x2.Translation(parent.Location.ToVector2());
			Entity = entity;

			_canvas = canvas;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Cleanup ghost notches during current operation
		/// </summary>
		public override void Cleanup()
		{
			// Removes the ghost notch descriptions from the canvas. Replace DraggedDescriptions
			// with the current drag set so stale ghosts are not left behind.
			_canvas.RemoveRenderDescriptions(DraggedDescriptions, true);
		}
		#endregion Methods
	}
}

/*
 * Draws the grid lines of a SpatialGridBuilder as stroked line elements on a canvas. The lines are
 * built once in the constructor, added to the canvas unless the load option says otherwise, and
 * exposed to the caller; Dispose releases each one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Editors
{
	public class SpatialGridVisual
	{
		private readonly Canvas _canvas;
		private readonly SpatialGridBuilder _builder;
		private readonly int _brushIndex;

		public SpatialGridVisual(Canvas canvas, SpatialGridBuilder? builder, int brushIndex, RenderDescriptionLoadOption loadOption = RenderDescriptionLoadOption.AddToCanvas)
		{
			if (canvas == null)
				throw new ArgumentNullException(nameof(canvas));
			// Building is allowed only while the canvas is requesting changes.
			if (!canvas.IsRequestingChanges)
				throw new InvalidOperationException("Creating a spatial grid visual requires the canvas to be building render descriptions.");

			_canvas = canvas;
			// The parameter type allows null, but a null builder is still rejected.
			_builder = builder ?? throw new ArgumentNullException(nameof(builder));
			_brushIndex = brushIndex;

			// ToList runs the lazy iterator once, so the same descriptions are added and later
			// disposed.
			this.RenderDescriptions = this.BuildRenderDescriptions().ToList().AsReadOnly();

			if (loadOption == RenderDescriptionLoadOption.AddToCanvas)
				_canvas.AddRenderDescriptions(this.RenderDescriptions);
		}

		public ReadOnlyCollection<RenderDescription> RenderDescriptions { get; }

		private RenderDescription BuildRenderDescription(SharpDX.Vector2 a, SharpDX.Vector2 b)
		{
			var geometry = LineBuilder.Make(a, b, 0);

			// Each line uses the given brush with its stroke width taken from the view, and
			// per-primitive antialiasing is set below.
			var element = new GeometryElement(geometry, _brushIndex, BasicElementFlags.None, GeometryDrawMethod.Stroked, 1, GeometryStrokeWidthOptions.UseStrokeWidthFromView, null, 1, null);

			return new RenderDescription(element, null)
			{
				AntialiasMode = SharpDX.Direct2D1.AntialiasMode.PerPrimitive,
			};
		}

		private IEnumerable<RenderDescription> BuildRenderDescriptions()
		{
			// Create the rows.
			for (int row = 0; row <= _builder.Rows; ++row)
			{
				// The loops run to Rows and Columns inclusive, so 3 rows draw 4 horizontal lines
				// at Min.Y plus 0, 1, 2 and 3 cell heights.
				float y = (float)(_builder.Bounds.Min.Y + (row * _builder.CellHeight));
				var a = new SharpDX.Vector2((float)_builder.Bounds.Min.X, y);
				var b = new SharpDX.Vector2((float)(_builder.Bounds.Min.X + _builder.Bounds.Width), y);

				yield return this.BuildRenderDescription(a, b);
			}

			// Create the columns.
			for (int column = 0; column <= _builder.Columns; ++column)
			{
				float x = (float)(_builder.Bounds.Min.X + (column * _builder.CellWidth));
				var a = new SharpDX.Vector2(x, (float)_builder.Bounds.Min.Y);
				var b = new SharpDX.Vector2(x, (float)(_builder.Bounds.Min.Y + _builder.Bounds.Height));

				yield return this.BuildRenderDescription(a, b);
			}
		}

		public void Dispose()
		{
			// Only disposes; nothing is removed from the canvas here.
			foreach (var renderDescription in this.RenderDescriptions)
			{
				renderDescription.Dispose();
			}
		}
	}
}

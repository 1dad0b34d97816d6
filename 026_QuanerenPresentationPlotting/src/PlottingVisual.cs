/*
 * Builds the drawable visual for one numbered copy of a pattern on a plotting view and picks the
 * fill brush for its perimeter. The abstract builder has two constructors: one builds the
 * perimeter, entity, centermark, placement-group and pickup-label descriptions from the copy's
 * geometry, and the other wraps a resource that already holds them. The sealed visual adds a
 * plotting state and a hover flag. Each change to either one re-resolves CurrentFillBrushIndex,
 * writes that index into the perimeter element and can ask the canvas to render. Hover takes
 * precedence; the Source state uses the copy's own fill style; every other state maps to a fixed
 * brush.
 */
using System;
using System.Drawing;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Projection;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Plotting.Themes;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Plotting
{
	public sealed class PlottingVisual : PlottingVisualBuilder
	{
		/// <summary>
		/// Read and written only under _visualStateLock, and read through VisualState.
		/// </summary>
		PlottingVisualState _visualState;
		bool _isHovered;
		readonly object _visualStateLock = new object();

		public PlottingVisual(PlottingViewBase view, IResourceLifetimeManager lifetimeManager, VisualDependencyContainer dependencyContainer, Quaneren.Plotting.NumberedCopy copy)
			: base(view, lifetimeManager, dependencyContainer, copy)
		{
			// Runs after the base constructor has built or adopted the descriptions, so the
			// perimeter carries the brush for the initial state from the start.
			BrushPerimeterWithCurrentState();
			NamedRenderDescriptions[PatternElement.ShadowIndicator].IsVisible = true;
		}

		public PlottingVisual(PlottingViewBase view, VisualDependencyContainer dependencyContainer, Quaneren.Plotting.NumberedCopy copy, VisualResource resource)
			: base(view, dependencyContainer, copy, resource)
		{
			BrushPerimeterWithCurrentState();
			NamedRenderDescriptions[PatternElement.ShadowIndicator].IsVisible = true;
		}

		public PlottingVisualState VisualState
		{
			get { lock (_visualStateLock) { return _visualState; } }
			set { SetVisualState(value, true); }
		}

		/// <summary>
		/// The state is stored under the lock, but the brush is updated outside it. Passing
		/// renderFrame as false lets a caller change many visuals and render once.
		/// </summary>
		public void SetVisualState(PlottingVisualState visualState, bool renderFrame)
		{
			lock (_visualStateLock)
			{
				_visualState = visualState;
			}
			BrushPerimeterWithCurrentState();
			if (renderFrame)
				View.Canvas.Render();
		}

		public bool IsHovered
		{
			get { return _isHovered; }
			set { SetHoveredState(value, true); }
		}

		/// <summary>
		/// Works like SetVisualState for the hover flag; renderFrame defaults to true.
		/// </summary>
		public void SetHoveredState(bool isHovered, bool renderFrame = true)
		{
			_isHovered = isHovered;
			BrushPerimeterWithCurrentState();
			if (renderFrame)
				View.Canvas.Render();
		}

		/// <summary>
		/// Checks run in order: hover first, then the Source state with its fill-style switch, then
		/// ToProjectBrush for the rest. For example, with no hover and state Finished, the result
		/// is the common PlottingVisualFinished brush.
		/// </summary>
		public override int CurrentFillBrushIndex
		{
			get
			{
				if (_isHovered)
				{
					return View.Brushes.Common[ProjectBrush.PlottingVisualRecutHovered];
				}
				var state = VisualState;
				if (state == PlottingVisualState.Source)
				{
					switch (Copy.Source.CopyFillColorStyle)
					{
						case CopyFillColorStyle.None:
							return View.Brushes.Common[ProjectBrush.BoxPerimeter];
						case CopyFillColorStyle.Custom:
							// The striped flag chooses between the striped and the plain table;
							// both are indexed by the copy's fill colour.
							return Copy.Source.CopyFillStriped ? View.Brushes.StripedCustom[Copy.Source.CopyFillColor] : View.Brushes.Custom[Copy.Source.CopyFillColor];
						case CopyFillColorStyle.Grade:
							var pgp = Copy.Source.ExtendedPatternProperties.GetProperty<Quaneren.Core.Nesting.Grades.PatternGradeProperty>();
							// A copy without a grade property falls back to the box perimeter
							// brush.
							if (pgp != null)
								return Copy.Source.CopyFillStriped ? View.Brushes.StripedGrades[pgp.Grade] : View.Brushes.Grades[pgp.Grade];
							else
								return View.Brushes.Common[ProjectBrush.BoxPerimeter];
						// Group and Assembly share one lookup by the copy's group; an unknown
						// group falls back to the box perimeter brush.
						case CopyFillColorStyle.Group:
						case CopyFillColorStyle.Assembly:
							if (DependencyContainer.Project.PatternGroups.TryGetValue(Copy.Source.Group, out var group))
								return Copy.Source.CopyFillStriped ? View.Brushes.StripedGroups[group.Color] : View.Brushes.Groups[group.Color];
							else
								return View.Brushes.Common[ProjectBrush.BoxPerimeter];
						default:
							// A fill style outside the listed cases throws.
							throw new ArgumentOutOfRangeException();
					}
				}
				return View.Brushes.Common[ToProjectBrush(state)];
			}
		}

		public void BrushPerimeterWithCurrentState()
		{
			// Called by both constructors and both setters, so the stored brush follows the
			// current state and hover flag.
			PerimeterDescription.ElementAs<GeometryElement>(e => e.Brush = CurrentFillBrushIndex);
		}

		public override string Label
		{
			// A null copy name yields an empty label.
			get { return Copy.Source.Name ?? "";  }
		}

		/// <summary>
		/// Source is absent from this switch and would throw, which is why CurrentFillBrushIndex
		/// handles it before calling.
		/// </summary>
		static ProjectBrush ToProjectBrush(PlottingVisualState state)
		{
			switch (state)
			{
				case PlottingVisualState.Waiting:
					return ProjectBrush.PlottingVisualWaiting;
				case PlottingVisualState.Started:
					return ProjectBrush.PlottingVisualStarted;
				case PlottingVisualState.Finished:
					return ProjectBrush.PlottingVisualFinished;
				case PlottingVisualState.Recut:
					return ProjectBrush.PlottingVisualRecut;
				default:
					throw new ArgumentOutOfRangeException(nameof(state), state, null);
			}
		}
	}

	public abstract class PlottingVisualBuilder : PatternBaseVisualBuilder
	{
		readonly Quaneren.Plotting.NumberedCopy _copy;
		/// <summary>
		/// One perimeter result is computed and then shared by the perimeter and entity
		/// descriptions. The centermark is 6 by 6, and the pickup label shows the copy's number.
		/// </summary>
		protected PlottingVisualBuilder(PlottingViewBase view, IResourceLifetimeManager lifetimeManager, VisualDependencyContainer dependencyContainer, Quaneren.Plotting.NumberedCopy copy)
			: base(lifetimeManager, dependencyContainer, GetTransform(copy.Copy))
		{
			// View and _copy are assigned before any building, because Copy reads _copy and the
			// placement-group step reads View.PlacementGroups.
			View = view ?? throw new ArgumentNullException(nameof(view));
			_copy = copy;

			var perimeterResult = Copy.GetPerimeterResult(new PerimeterPathOptions(true, false));
			BuildPerimeterDescriptions(perimeterResult);
			BuildEntityDescriptions(perimeterResult, false, -1, -1);
			BuildCentermarkDescription(new SharpDX.Size2F(6, 6), view.Brushes.Common[ProjectBrush.Centermark], view.Brushes.Common[ProjectBrush.Background]);
			var fillType = default(ProjectionFillColorType);
			BuildPlacementGroupDescription(ProjectionUtilities.PickupGroupText(Copy.Source, View.PlacementGroups, dependencyContainer.ProjectorSettings, ref fillType),
				view.Brushes.Common[ProjectBrush.PlacementGroupText],
				view.Brushes.Common[ProjectBrush.PlacementGroupFill],
				view.Brushes.Common[ProjectBrush.PlacementGroupStroke]);
			BuildPickupLabelDescription(copy.Number, view.Brushes.Common[ProjectBrush.PickupLabel]);
		}

		/// <summary>
		/// A visual on an existing resource: the resource already holds the descriptions.
		/// </summary>
		protected PlottingVisualBuilder(PlottingViewBase view, VisualDependencyContainer dependencyContainer, Quaneren.Plotting.NumberedCopy copy, VisualResource resource)
			: base(dependencyContainer, resource, GetTransform(copy.Copy))
		{
			View = view ?? throw new ArgumentNullException(nameof(view));
			_copy = copy;
		}

		public PlottingViewBase View { get; }
		public override Canvas Canvas => View.Canvas;
		protected override int BoxPerimeterBrushIndex => View.Brushes.Common[ProjectBrush.BoxPerimeter];
		public Quaneren.Core.Nesting.Pattern.Copy Copy => _copy.Copy;
		public Quaneren.Plotting.NumberedCopy NumberedCopy => _copy;
		protected override Quaneren.Core.Geometry.Point2d Location => Copy.Location;
		protected override PerimeterType PerimeterType => Copy.PerimeterType;
		protected override Quaneren.Core.Geometry.Poly2d GetBoxPerimeter() => Copy.Source.GetNestingBoxPerimeter();
		/// <summary>
		/// Maps the entity's layer to a tool and then the tool to a brush index; if either lookup
		/// misses, it returns -1.
		/// </summary>
		protected override int GetToolBrushIndex(Entity entity)
		{
			if (!ToolMap.TryGetValue(entity.Layer, out var tool))
				return -1;
			if (!View.Brushes.Tools.TryGetValue(tool, out var res))
				return -1;
			return res;
		}
	}
}

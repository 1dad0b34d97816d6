using System.ComponentModel;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Settings;
using Quaneren.CadShotVision.Tools.Corners;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using System;
using System.Windows.Media;

namespace Quaneren.CadShotVision.Presentation.Visuals
{
	/// <summary>
	/// Abstract base implementation for all Cad Shot visuals.
	/// </summary>
	public abstract class CadShotVisual : ElementVisual
	{
		/// <summary>
		/// The stroke size of an available element.
		/// </summary>
		private const float AvailableStrokeThickness = 2.5f;

		/// <summary>
		/// The default stroke size of an active element.
		/// </summary>
		protected virtual float ActiveStrokeThickness => 3.5f;

		#region Construction

		protected CadShotVisual(CadShotElement element, ICadShotEditor editor, Matrix3x2 transform, bool isVisible = true, RenderDescriptionLoadOption loadOption = RenderDescriptionLoadOption.AddToCanvas)
		  : base(element, editor, editor, transform, isVisible)
		{
			// Kept as the typed editor and element so subclasses avoid casting the base members.
			CadShotEditor = editor;
			CadShotElement = element;
		}

		/// <summary>
		/// Copy constructor given a tool definition and an existing visual of the element for the load render descriptions option
		/// </summary>
		protected CadShotVisual(CadShotElement element, ICadShotEditor editor, IToolDefinition toolDefinition, ElementVisual visual, Matrix3x2 transform, bool isVisible = true)
		  : base(element, editor, visual, transform, isVisible)
		{
			CadShotEditor = editor;
			CadShotElement = element;
			// Carries selection over from the visual being replaced; this visual then takes the
			// old visual's state without rendering, so no redraw happens mid-swap.
			IsSelected = visual.IsSelected;
			SetVisualState(visual.State, SelectionStateRenderOption.DoNotRender);
		}

		#endregion

		#region Properties

		public CadShotElement CadShotElement { get; }

		public override Canvas Canvas => Editor.Canvas;

		protected ICadShotEditor CadShotEditor { get; }
		#endregion

		#region Methods

		public abstract bool InHitTestableMode(CadShotEditorMode mode);

		/// <summary>
		/// CadShot visuals take their brushes by colour from the editor's user brushes, not by
		/// index, so no element has a brush index.
		/// </summary>
		public override int GetBrushIndex<T>(T element) => -1;

		/// <summary>
		/// Returns false and changes nothing when the base rejects the state. Otherwise it restyles
		/// every description and redraws the canvas only when the option is Rendered.
		/// </summary>
		public override bool SetVisualState(VisualAvailabilityState state, SelectionStateRenderOption renderOption = SelectionStateRenderOption.Render)
		{
			if (!base.SetVisualState(state, renderOption))
			{
				return false;
			}

			foreach (var description in RenderDescriptions)
			{
				// Descriptions without an element, or whose element is neither a geometry nor a
				// shape, keep their current visibility and stroke.
				var element = description.Element;
				if (element != null)
				{
					switch (element)
					{
						case GeometryElement geometryElement:
						{
							// Selected uses the thicker active stroke and Hovered uses the 2.5
							// stroke, both as fixed widths. Unselected and Hidden go back to the
							// element's own width options.
							switch (state)
							{
								case VisualAvailabilityState.Normal:
									description.IsVisible = true;
									geometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
									break;

								case VisualAvailabilityState.Hidden:
									description.IsVisible = false;
									geometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromView;
									break;

								case VisualAvailabilityState.Selected:
									description.IsVisible = true;
									geometryElement.StrokeWidth = ActiveStrokeThickness;
									geometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
									break;

								case VisualAvailabilityState.Active:
									description.IsVisible = true;
									geometryElement.StrokeWidth = AvailableStrokeThickness;
									geometryElement.StrokeWidthOptions = GeometryStrokeWidthOptions.UseStrokeWidthFromElementScaled;
									break;

								default:
									// An unknown state throws after earlier descriptions in the
									// loop may already have been restyled.
									throw new ArgumentOutOfRangeException(nameof(state), state, null);
							}

							break;
						}
						case ShapeElement shapeElement:
						{
							// Shapes follow the same widths as geometry but turn an override on or
							// off instead of changing width options.
							switch (state)
							{
								case VisualAvailabilityState.Normal:
									description.IsVisible = true;
									shapeElement.UseStrokeWidthOverride = false;
									break;

								case VisualAvailabilityState.Hidden:
									description.IsVisible = false;
									shapeElement.UseStrokeWidthOverride = false;
									break;

								case VisualAvailabilityState.Selected:
									description.IsVisible = true;
									shapeElement.StrokeWidth = ActiveStrokeThickness;
									shapeElement.UseStrokeWidthOverride = true;
									break;

								case VisualAvailabilityState.Active:
									description.IsVisible = true;
									shapeElement.StrokeWidth = AvailableStrokeThickness;
									shapeElement.UseStrokeWidthOverride = true;
									break;

								default:
									throw new ArgumentOutOfRangeException(nameof(state), state, null);
							}

							break;
						}
					}
				}
			}

			// DoNotRender lets callers batch several state changes and render once at the end.
			switch (renderOption)
			{
				case SelectionStateRenderOption.Render:
					Canvas.Render();
					break;

				case SelectionStateRenderOption.DoNotRender:
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(renderOption), renderOption, null);
			}

			return true;
		}

		/// <summary>
		/// Gets the stored perimeter color by checking the RenderPerimeterPointsWhite setting.
		/// </summary>
		protected static System.Windows.Media.Color GetDefaultPerimeterColor()
		{
			// The perimeter colour is read from the setting on every call, so a change applies to
			// visuals built afterwards.
			return Settings.Settings.Default.RenderPerimeterPointsWhite ? Colors.White : Colors.Black;
		}
		#endregion
	}
}

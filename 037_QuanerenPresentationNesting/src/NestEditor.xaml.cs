/*
 * Wires the nest editor's control template parts, routes canvas change requests to the matching
 * visual-building methods, and keeps the rulers and the horizontal scroll bar in step with the
 * view. OnApplyTemplate first detaches handlers from any earlier parts through ClearTemplateParts,
 * then looks up each required part and subscribes to it. In Scrollable mode the scroll bar pans
 * the canvas horizontally and its range follows the nest length; in Zoomable mode it is hidden.
 * CurrentState, moving between None and ContextMenuActive, decides when the canvas context menu
 * may open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Parameters;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Nesting.Parameters;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;

namespace Quaneren.Presentation.Nesting
{
	public partial class NestEditor : System.Windows.Controls.Control, IEditor
	{
		/// <summary>
		/// Dispatches on the runtime type of the request parameter; only the nest visual builds and
		/// rebuilds receive the request's cancellation token, and a parameter matching no case is
		/// ignored.
		/// </summary>
		private void Canvas_ChangesRequested(object sender, ChangesRequested e)
		{
			var p = e.Parameter;

			switch (p)
			{
				case OtherNestsParameter otherNestsParameter:
					BuildOtherNests(otherNestsParameter);
					break;

				case AddCustomBrushesParameter addCustomBrushesParameter:
					AddCustomBrushes(addCustomBrushesParameter);
					break;

				case AddGroupBrushesParameter addGroupBrushesParameter:
					AddGroupBrushes(addGroupBrushesParameter);
					break;

				case RebuildBrushesParameter rebuildBrushesParameter:
					RebuildBrushes(rebuildBrushesParameter);
					break;

				case BuildVisualsForNewNest buildVisualsForNewNestsParameter:
					BuildVisualsForNewNest(buildVisualsForNewNestsParameter, e.CancellationToken);
					break;

				case BuildVisualsForNewNests buildVisualsForNewNestsParameter:
					BuildVisualsForNewNests(buildVisualsForNewNestsParameter, e.CancellationToken);
					break;

				case ChangeVisuals changeVisualsParameter:
					ChangeVisuals(changeVisualsParameter);
					break;

				case RebuildFlawVisuals rebuildFlawVisualsParameter:
					RebuildFlawVisuals(rebuildFlawVisualsParameter, e.CancellationToken);
					break;

				case RebuildMaterialVisual rebuildMaterialVisualParameter:
					RebuildMaterialVisual(rebuildMaterialVisualParameter, e.CancellationToken);
					break;

				case RebuildVisualsInNest rebuildVisualsInNestsParameter:
					RebuildVisualsInNest(rebuildVisualsInNestsParameter, e.CancellationToken);
					break;

				case RebuildVisualsInManyNests rebuildVisualsInManyNestsParameter:
					RebuildVisualsInManyNests(rebuildVisualsInManyNestsParameter, e.CancellationToken);
					break;

				case RebuildVisualsWithMixedChanges rebuildVisualsWithMixedChangesParameter:
					RebuildVisualsWithMixedChanges(rebuildVisualsWithMixedChangesParameter, e.CancellationToken);
					break;

				case RebuildVisualsInManyNestsWithMixedChanges rebuildVisualsInManyNestsWithMixedChangesParameter:
					RebuildVisualsInManyNestsWithMixedChanges(rebuildVisualsInManyNestsWithMixedChangesParameter, e.CancellationToken);
					break;

				case RebuildVisualsForAllNests rebuildVisualsForAllNests:
					RebuildVisualsForAllNests(rebuildVisualsForAllNests, e.CancellationToken);
					break;

				case RebuildBackgroundImage rebuildBackgroundImage:
					RebuildBackgroundImage(rebuildBackgroundImage);
					break;

				case BuildSpatialGridVisualParameter<Quaneren.Core.Nesting.Pattern.Copy> buildSpatialGridVisualsParameter:
					BuildSpatialGridVisual(buildSpatialGridVisualsParameter);
					break;
		}
		}

		private void ScrollBar_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
		{
			// Pans by the change in value with the sign reversed: moving from 800 to 850 pans by
			// -50 view units along X.
			Canvas.PanImmediate(new Vector2((float)(e.OldValue - e.NewValue), 0));

			if (HorizontalRuler != null)
			{
				// translate position forces ruler to adjust for any final position changes from the last pan
				HorizontalRuler.TranslatePosition(new System.Windows.Vector(0, 0));
				HorizontalRuler.RefreshTargetLocation();
			}
		}

		/// <summary>
		/// Applies only in Scrollable mode. The scroll bar runs from the view width up to the nest
		/// width in view units and starts at its minimum.
		/// </summary>
		private void CalculateScrollBarRange()
		{
			if (ViewMode != NestEditorViewMode.Scrollable)
				return;

			double nestLength;

			// With a non-empty HidePerimeter the length is that perimeter's right edge, its
			// minimum X plus its width, rather than the nest's Length.
			if (Project.CurrentNest.HidePerimeter != null && Project.CurrentNest.HidePerimeter.Any())
			{
				nestLength = Project.CurrentNest.HidePerimeter.GetBounds().Min.X + Project.CurrentNest.HidePerimeter.GetBounds().Width;
			}
			else
			{
				nestLength = Project.CurrentNest.Length;
			}

			var viewWidth = View.ActualWidth;

			// Adds 24 view units to the scaled nest length. For length 100 at scale 10 and a
			// 600-wide view, the maximum is 1024, the range 424, and the small and large changes
			// 12.72 and 25.44; Math.Abs keeps the steps positive when the nest is narrower than
			// the view.
			var nestViewWidth = (nestLength * Canvas.Viewer.ScaleFactor) + 24;
			var viewRange = nestViewWidth - viewWidth;
			var smallChange = Math.Abs(viewRange * 0.03);
			var largeChange = Math.Abs(viewRange * 0.06);

			// The handler is detached while the range and value are set, so these assignments do
			// not pan the canvas through ScrollBar_ValueChanged.
			HorizontalScrollBar.ValueChanged -= ScrollBar_ValueChanged;
			HorizontalScrollBar.Minimum = viewWidth;
			HorizontalScrollBar.Maximum = nestViewWidth;
			HorizontalScrollBar.Value = viewWidth;
			HorizontalScrollBar.SmallChange = smallChange;
			HorizontalScrollBar.LargeChange = largeChange;
			HorizontalScrollBar.ViewportSize = View.ActualWidth;
			HorizontalScrollBar.ValueChanged += ScrollBar_ValueChanged;

			HorizontalScrollBar.Visibility = Visibility.Visible;
		}

		private void Canvas_ViewerReset(object sender, EventArgs e)
		{
			// Does nothing while Canvas.Bounds is RectangleF.Infinite.
			if (Canvas.Bounds == RectangleF.Infinite)
				return;

			RebuildRulers();

			if (ViewMode == NestEditorViewMode.Zoomable)
			{
				HorizontalScrollBar.Visibility = Visibility.Collapsed;
				return;
			}

			CalculateScrollBarRange();
		}

		private double _partVerticalRuler_SizeConversionRequested(double value)
		{
			return Canvas.Viewer.GetViewSize(0, (float)value).Height;
		}

		/// <summary>
		/// The vertical ruler counts from the opposite end to canvas Y, so a ruler value of 10 on a
		/// ruler of Length 48 converts canvas Y 38 to view space.
		/// </summary>
		private double _partVerticalRuler_PointConversionRequested(double value)
		{
			return Canvas.Viewer.GetViewPoint(0, (float)(VerticalRuler.Length - value)).Y;
		}

		private double _partHorizontalRuler_SizeConversionRequested(double value)
		{
			return Canvas.Viewer.GetViewSize((float)value, 0).Width;
		}

		private double _partHorizontalRuler_PointConversionRequested(double value)
		{
			return Canvas.Viewer.GetViewPoint((float)value, 0).X;
		}

		#region Context Menu

		#region Mvvm

		/// <summary>
		/// Enters ContextMenuActive only from None, so a menu opened during another state leaves
		/// that state in place.
		/// </summary>
		private void ContextMenuOpened()
		{
			if (CurrentState is None == false)
				return;

			CurrentState = new ContextMenuActive();
		}
		public RelayCommand ContextMenuOpenedCommand => _contextMenuOpenedCommand ?? (_contextMenuOpenedCommand = new RelayCommand(ContextMenuOpened));

		/// <summary>
		/// Returns to None only from ContextMenuActive; other states survive the menu closing.
		/// </summary>
		private void ContextMenuClosed()
		{
			if (CurrentState is ContextMenuActive == false)
				return;

			CurrentState = new None();
		}
		public RelayCommand ContextMenuClosedCommand => _contextMenuClosedCommand ?? (_contextMenuClosedCommand = new RelayCommand(ContextMenuClosed));
		
		#endregion

		private void Canvas_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// A pending CancelContextMenuOpeningOnce state suppresses exactly this one opening and
			// resets to None; any other non-None state suppresses the opening without changing
			// state.
			var needsCancel = CurrentState is CancelContextMenuOpeningOnce;

			if (needsCancel || CurrentState is None == false)
			{
				if (needsCancel)
					CurrentState = new None();

				e.Handled = true;
				return;
			}

			CurrentState = new ContextMenuActive();
		}

		private void Canvas_ContextMenuClosing(object sender, ContextMenuEventArgs e)
		{
			if (CurrentState is ContextMenuActive == false)
				return;

			CurrentState = new None();
		}

		private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			// This handler and Canvas_ContextMenu_Closed unsubscribe themselves on first call,
			// because OpenContextMenu subscribes them anew each time it opens the menu.
			var contextMenu = (ContextMenu)sender;
			contextMenu.Opened -= Canvas_ContextMenu_Opened;

			CurrentState = new ContextMenuActive();
		}

		private void Canvas_ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			var contextMenu = (ContextMenu)sender;
			contextMenu.Closed -= Canvas_ContextMenu_Closed;

			if (CurrentState is ContextMenuActive == false)
				return;

			CurrentState = new None();
		}

		public void OpenContextMenu()
		{
			// Does nothing without a canvas context menu or when it is already open, which also
			// keeps the one-shot handlers from being added twice.
			if (Canvas?.ContextMenu == null || Canvas.ContextMenu.IsOpen)
				return;

			// subscribe directly to the context menu open/close events because of route issues when child controls are focused
			Canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;
			Canvas.ContextMenu.Closed += Canvas_ContextMenu_Closed;
			Canvas.ContextMenu.IsOpen = true;
		}

		#endregion

		

		private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Deferred at Background priority, so the work runs after pending higher-priority
			// dispatcher work such as layout and rendering. Zoomable mode only rebuilds the
			// rulers, Scrollable mode re-fits with ZoomAll, and any other ViewMode throws.
			Dispatcher.BeginInvoke((System.Action)(() =>
			{
				switch (ViewMode)
				{
					case NestEditorViewMode.Zoomable:
						RebuildRulers();
						break;
					case NestEditorViewMode.Scrollable:

						ZoomAll();

						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}), DispatcherPriority.Background);
		}

		private void ClearTemplateParts()
		{
			// Detaches this editor from the parts of any earlier template, so reapplying a
			// template does not double these subscriptions.
			DragDropEventManager.RegisterEvents(false);

			if (View != null)
			{
				View.MouseLeave -= View_MouseLeave;
				View.GotKeyboardFocus -= View_GotKeyboardFocus;
				View.LostKeyboardFocus -= View_LostKeyboardFocus;
			}

			if (Canvas != null)
			{
				Canvas.InitialRequested -= Canvas_InitialRequested;
				Canvas.ChangesRequested -= Canvas_ChangesRequested;
				Canvas.ContextMenuOpening -= Canvas_ContextMenuOpening;
				Canvas.ContextMenuClosing -= Canvas_ContextMenuClosing;
				Canvas.ViewerReset -= Canvas_ViewerReset;
				Canvas.SizeChanged -= Canvas_SizeChanged;
			}

			if (Overlay != null)
			{
				Overlay.Children.Remove(SelectionMarquee.Path);
				Overlay.Children.Remove(CopyInfoTipView);
			}

			if (HorizontalScrollBar != null)
			{
				HorizontalScrollBar.ValueChanged -= ScrollBar_ValueChanged;
			}
		}

		private T GetTemplatePart<T>(string partName) where T : class
		{
			// Every part is mandatory: a missing part, or one of another type, throws
			// NotImplementedException.
			if (GetTemplateChild(partName) is T value)
				return value;
			throw new NotImplementedException("Required template part not implemented.");
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The old parts must be released before the properties are overwritten, because
			// ClearTemplateParts reaches them through those same properties.
			ClearTemplateParts();

			View = GetTemplatePart<Border>("PART_View");
			View.MouseLeave += View_MouseLeave;
			View.GotKeyboardFocus += View_GotKeyboardFocus;
			View.LostKeyboardFocus += View_LostKeyboardFocus;

			Canvas = GetTemplatePart<Quaneren.Presentation.Core.Rendering.Canvas>("PART_Canvas");
			Canvas.DebugIdentifier = this;
			Canvas.Statistics = CanvasStatistics;
			Canvas.Loaded += Canvas_Loaded;
			Canvas.InitialRequested += Canvas_InitialRequested;
			Canvas.ChangesRequested += Canvas_ChangesRequested;
			Canvas.ContextMenuOpening += Canvas_ContextMenuOpening;
			Canvas.ContextMenuClosing += Canvas_ContextMenuClosing;
			Canvas.ViewerReset += Canvas_ViewerReset;
			Canvas.SizeChanged += Canvas_SizeChanged;
			Canvas.ZoomFactorConstant = ZoomFactor;
			Canvas.InvertZoomDirection = InvertZoomDirection;
			// Scrollable mode uses FitToHeight, pairing with the horizontal scroll bar that pans
			// the canvas; other modes use Center.
			Canvas.ZoomOrientation = ViewMode == NestEditorViewMode.Scrollable ? Quaneren.Presentation.Core.Rendering.ZoomOrientation.FitToHeight : Quaneren.Presentation.Core.Rendering.ZoomOrientation.Center;
			Canvas.MaximumZoomFactor = 250;

			InputEventManager.Initialize(View, Canvas, null);
			DragDropEventManager.RegisterEvents(true);

			// The info tip starts hidden and fully transparent and does not take hit tests, so it
			// receives no mouse input itself.
			CopyInfoTipView = new CopyInfoTipView
			{
				IsHitTestVisible = false,
				Visibility = Visibility.Hidden,
				Opacity = 0
			};

			Overlay = GetTemplatePart<Canvas>("PART_Overlay");
			Overlay.Children.Add(SelectionMarquee.Path);
			Overlay.Children.Add(CopyInfoTipView);

			HorizontalScrollBar = GetTemplatePart<System.Windows.Controls.Primitives.ScrollBar>("PART_ScrollBar");

			VerticalRuler = GetTemplatePart<UniformRuler>("PART_VerticalRuler");
			VerticalRuler.SizeConversionRequested += _partVerticalRuler_SizeConversionRequested;
			VerticalRuler.PointConversionRequested += _partVerticalRuler_PointConversionRequested;
			// Both rulers fall back to inches when no presentation settings source is set.
			VerticalRuler.LengthUnits = PresentationSettingsSource?.LengthUnits ?? LengthUnits.Inches;

			HorizontalRuler = GetTemplatePart<UniformRuler>("PART_HorizontalRuler");
			HorizontalRuler.SizeConversionRequested += _partHorizontalRuler_SizeConversionRequested;
			HorizontalRuler.PointConversionRequested += _partHorizontalRuler_PointConversionRequested;
			HorizontalRuler.LengthUnits = PresentationSettingsSource?.LengthUnits ?? LengthUnits.Inches;
			

			AdjustBorderForRulers();
			// Called with the current IsRulersVisible value so the freshly attached rulers match
			// it.
			OnIsRulersVisibleChanged(IsRulersVisible);
		}
	}
}

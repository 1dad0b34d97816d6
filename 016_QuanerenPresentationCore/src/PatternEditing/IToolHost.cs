/*
 * Declares what an editor view offers its tools. It manages entity visuals, relics, previews and
 * four kinds of overlay, turns pointer positions into drag vectors, and hit-tests visuals and
 * handles. It also handles selection, mouse capture, cursors, panning, zooming, locked profiles
 * and process-tool validation. It extends five view interfaces, so an implementer must meet those
 * contracts as well. Shared services are reached through properties, including the visual factory
 * and collections, the undo/redo manager, the pattern and profile managers, snapping tolerances
 * and tracked pointer positions. Events report changes to selection, active process tool, view
 * size, mouse coordinates and panel content.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Entities.Parts;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.Tools;
using Quaneren.Presentation.Core.PatternEditing.Tools.Imaging;
using Quaneren.Presentation.Core.PatternEditing.UndoRedo;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing {
	/// <summary>
	/// Provides an interface into various functionality of a tool/editor host.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public interface IToolHost : IView, IBuildableView, IZoomableView, IFocusableView, IPanelContentHost {
		//Visuals
		EntityVisual AddVisual(Entity entity, bool isSelected = true, bool isInteractable = true);
		bool RemoveVisual(EntityVisual visual);
		void RemoveVisuals(IEnumerable<EntityVisual> visuals);
		void RemoveSelectedVisuals();
		/// <summary>
		/// Takes the new entity and a selection flag with no default, and returns the visual that
		/// stands in for the old one.
		/// </summary>
		EntityVisual ReplaceVisual(EntityVisual oldVisual, Entity newEntity, bool isSelected);
		/// <summary>
		/// Two overloads: one adds an existing visual, the other builds a relic from an entity and
		/// returns its visual.
		/// </summary>
		void AddRelic(EntityVisual visual);
		EntityVisual AddRelic(Entity entity);
		void ClearRelics();
		void AddPart(PartTemplate template);

		void AddOverlay(UIElement element);
		void RemoveOverlay(UIElement element);

		/// <summary>
		/// Sticky overlays alone carry a Point2d position; MoveStickyOverlay changes it and
		/// HasStickyOverlay tests membership.
		/// </summary>
		void AddStickyOverlay(UIElement element, Point2d position);
		void RemoveStickyOverlay(UIElement element);
		void RemoveStickyOverlays(IEnumerable<UIElement> elements);
		void MoveStickyOverlay(UIElement element, Point2d position);
		bool HasStickyOverlay(UIElement element);

		void AddUnderlay(UIElement element);
		void RemoveUnderlay(UIElement element);

		void AddCanvasOverlay(UIElement element);
		void RemoveCanvasOverlay(UIElement element);

		/// <summary>
		/// Previews default to selected and, unlike AddVisual, take no interactable flag.
		/// </summary>
		EntityVisual AddPreview(Entity entity, bool isSelected = true);
		void RemovePreview(EntityVisual visual);

		/// <summary>
		/// Four overloads: the delta from one point or between two points, each with or without the
		/// scaled flag.
		/// </summary>
		Vector GetDragDelta(Point point);
		Vector GetDragDelta(Point point, bool scaled);
		Vector GetDragDelta(Point point1, Point point2);
		Vector GetDragDelta(Point point1, Point point2, bool scaled);
		Point GetCurrentMousePosition();

		/// <summary>
		/// Generic lookup keyed by any object, with a default value supplied by the caller.
		/// </summary>
		T GetResource<T>(object resourceKey, T defaultValue);

		//Input
		void InitializeInput(Branch branch);

		//Hit Testing
		double HitTestTolerance { get; }
		/// <summary>
		/// Takes no point, unlike the overload below, and its bounding visuals default to null.
		/// </summary>
		EntityVisual HitTestVisual(IList<EntityVisual> boundingVisuals = null);
		EntityVisual HitTestVisual(Point point, IList<EntityVisual> boundingVisuals);
		IEnumerable<GeometryHandle> HitTestGeometryHandles(Point point, IList<EntityVisual> boundingVisuals);
		IEnumerable<GeometryHandle> HitTestGeometryHandlesWithSnapping(Point point, IList<EntityVisual> boundingVisuals);
		/// <summary>
		/// Tests a set of handles given by the caller against the point, rather than handles
		/// gathered from visuals.
		/// </summary>
		IEnumerable<GeometryHandle> HitTestHandles(IEnumerable<GeometryHandle> handles, Point point);

		//Selection
		IEnumerable<Entity> GetSelected();
		void Select(Rect rect);
		/// <summary>
		/// The Except variants take a Func that returns true for visuals that cannot be selected.
		/// </summary>
		void SelectExcept(Rect rect, Func<EntityVisual, bool> cannotSelectVisual);
		void AddToSelection(Rect rect);
		void AddToSelectionExcept(Rect rect, Func<EntityVisual, bool> cannotSelectVisual);
		void SelectAll();
		void SelectAllExcept(IEnumerable<EntityVisual> excluded, Action<EntityVisual> predicate);
		void InvertSelection();
		void DeselectAll();
		/// <summary>
		/// Excludes one visual, or in the next overload a set of them; the Action argument is
		/// optional and defaults to null.
		/// </summary>
		void DeselectAllExcept(EntityVisual visual, Action<EntityVisual> predicate = null);
		void DeselectAllExcept(IEnumerable<EntityVisual> excluded, Action<EntityVisual> predicate = null);

		event EventHandler SelectedChanged;

		//Mouse
		void CaptureMouseOnView();
		void ReleaseMouseOnView();

		//Focus
		void FocusView();

		//Cursors
		void SetViewCursor(Cursor cursor);
		/// <summary>
		/// The cursor can be given as a Cursor object or as a string resource.
		/// </summary>
		void SetViewCursor(string resource);

		//Drag
		void SetClickedPointToLastTracked();

		//Pan
		Point GetOrigin();
		void SetOrigin(Point position);

		//Cursors
		Cursor GetCursor(string filePath);

		//Profile
		void LockProfiles(params string[] ids);
		void ClearLockedProfiles();

		void OnSelectedChanged();

		event EventHandler<ProcessToolValidationEventArgs> ProcessToolValidationRequest;
		void RebuildPaths();
		void RemovePath(EntityVisual visual);
		Tool GetProcessTool(Layer layer);

		ToolMap ToolMap { get; }

		void ValidateProcessTool(Type type);
		void NotifyActiveProcessToolChanged();

		event EventHandler ActiveProcessToolChanged;

		event EventHandler ViewSizeChanged;
		event EventHandler<MouseCoordinateChangedEventArgs> MouseCoordinatesChanged;
		/// <summary>
		/// This is the WPF Dispatcher; objects tied to it must be touched on its thread.
		/// </summary>
		Dispatcher Dispatcher { get; }

		CanvasManager CanvasManager { get; }
		ConcurrentPatternManager PatternManager { get; }
		EntityVisualFactory VisualFactory { get; }
		EntityVisualCollection Visuals { get; }
		GuideVisualCollection Guides { get; }
		/// <summary>
		/// A settable back-reference to the IEditingSource, whose EditorView property returns an
		/// IToolHost.
		/// </summary>
		IEditingSource EditingSource { get; set; }
		Manager UndoRedo { get; }
		/// <summary>
		/// These pointer positions are WPF Points, unlike the Point2d used for sticky overlays.
		/// </summary>
		Point ClickedPoint { get; }
		Point ReleasedPoint { get; }
		Point TrackedPosition { get; }
		Point LastTrackedPosition { get; }
		SnappingTolerances SnappingTolerances { get; }
		double StickyTolerance { get; }
		double StickyInterval { get; }

		double CornerVisibilityTolerance { get; }

		bool IsPanning { get; }
		bool IsViewFocused { get; }
		Size ViewSize { get; }
		ProfileManager ProfileManager { get; }
		EntityGroupResult EntityGroupResultCache { get; }

		event EventHandler<EventArgs<PartTemplate>> PartAdded;

		void MakePerimeterCounterClockwise();

		//Panel content
		object PanelContent { get; set; }
		event EventHandler<ContentEventArgs> PanelContentChanged;
		void FocusPanelContent();

		//Zoom
		void ZoomTo(RectangularBounds bounds);
		/// <summary>
		/// Culling is enabled unless the caller passes false.
		/// </summary>
		void UpdateVisuals(bool enableCulling = true);

		//Imaging
		Canvas ImageCanvas { get; }
		ImageProperties ImageProperties { get; }

		bool ForceFocusOnMouseMove { get; set; }

		//Brushes
		Brush StartHandleFillBrush { get; }
		Brush StartHandleStrokeBrush { get; }
		Brush PointHandleFillBrush { get; }
		Brush PointHandleStrokeBrush { get; }
		Brush EndHandleFillBrush { get; }
		Brush EndHandleStrokeBrush { get; }
		Brush DisplayLineStrokeBrush { get; }
		Brush GuideLineStrokeBrush { get; }
		Brush OriginLineStrokeBrush { get; }
		Brush MeasureLineStrokeBrush { get; }
		Brush BreakHandleFillBrush { get; }
		Brush BreakHandleStrokeBrush { get; }
	}
}

/*
 * The editor surface the imaging actions drive. They read and replace CurrentState to run a small
 * state machine, and they hit-test through HitTester. They change Elements and its selection
 * through the select, toggle and replace calls, and capture the mouse on View. Undo and redo go
 * through UndoRedoManager, whose execution sources the selection actions wait on.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Overlays;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Imaging.Actions.Reports;

namespace Quaneren.Presentation.Imaging
{
    public interface IEditor : IResourceLifetimeManager, IZoomableView
    {
        ToolMap ToolMap { get; }
        System.Drawing.Bitmap BackgroundImage { get; }
        /// <summary>
        /// Maps each element to its visual; Selected and Unselected split the elements, and
        /// indexing by an element gives its visual.
        /// </summary>
        SelectableVisualDictionary<Element, Element, ElementVisual> Elements { get; }
        RectangularBounds GetTransformedImageBounds();
        Point GetImagePoint(Point point);
        SpatialGrid<IHitTestableVisual> SpatialGrid { get; set; }
        EditorBrushes Brushes { get; }
        /// <summary>
        /// HitTestedElements keeps the visuals found by the latest TestForVisuals call.
        /// </summary>
        VisualHitTester HitTester { get; }
        bool UseSpatialGridForHitTesting { get; set; }

        void SelectElements(Rect rect, bool isTogglingSelection, System.Type typeToSelect = null);
        /// <summary>
        /// Flips each given element's selection. Select-all passes only unselected elements, and
        /// deselect-all passes only selected ones.
        /// </summary>
        void ToggleElementSelectionState(IEnumerable<Element> elements, OperationReport report);
        void SelectElement(Element element);
        /// <summary>
        /// Actions check this before acting and replace it to move between None, Hovering, Panning
        /// and the selection states.
        /// </summary>
        State CurrentState { get; set; }
        Core.Rendering.Canvas Canvas { get; }
        System.Windows.Controls.Canvas Overlay { get; }
        InputEventManager InputEventManager { get; }
        Manager UndoRedoManager { get; }
        int Ppi { get; }
        int StickyDragInterval { get; }
        ISelectionMarquee SelectionMarquee { get; }
        bool HasFocus { get; }
        /// <summary>
        /// HoverOnVisual ignores hovering until this event has fired once.
        /// </summary>
        event System.EventHandler Completed;
        event System.EventHandler StatusChanged;
        Grid View { get; }
        string Status { get; set; }
        string DefaultStatus { get; }

        event System.EventHandler SelectedChanged;
        
        event System.EventHandler SelectedLocationChanged;
        void AddElements(IEnumerable<Element> elements, object elementChanges, bool raiseCollectionChangedEvent = true);
        void RemoveElements(IEnumerable<Element> elements, object elementChanges, bool raiseCollectionChangedEvent = true);
        void ReplaceElements(ReadOnlyCollection<Element> oldElements, ReadOnlyCollection<Element> newElements, object elementChanges, OperationReport report);
        /// <summary>
        /// Keys are the current elements and values are their replacements, as built by the nudge
        /// actions.
        /// </summary>
        void ReplaceElements(IReadOnlyDictionary<Element, Element> elements, object elementChanges, OperationReport report);
        event System.EventHandler ElementCollectionChanged;
        OperationReport GetOperationReport(OperationReportType type, object elementChanges, IReadOnlyCollection<Element> elements);
        void ExitTool(bool cancel);
    }
}

/*
 * Declares what screens and tools need from the pattern editor on top of the general editor,
 * resource lifetime and zoom contracts. This covers pattern lookup, the canvas to paint on, the
 * current mode, element selection and removal, marking toggles, painting and color picking, and
 * events for perimeter, notch and zoom-all changes.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Quaneren.CadShotVision.Presentation.Perimeter;
using Quaneren.CadShotVision.Tools.Painting;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Imaging;
using System;
using System.Windows;
using Canvas = System.Windows.Controls.Canvas;

namespace Quaneren.CadShotVision.Presentation
{
    public interface ICadShotEditor : IEditor, IResourceLifetimeManager, IZoomableView
    {
        /// <summary>
        /// Read-only, so callers see each pattern element with its visual but must go through the
        /// editor's methods to change them.
        /// </summary>
        IReadOnlyDictionary<PatternElement, PatternVisual> Patterns { get; }

        Canvas PaintSurface { get; }

		CadShotEditorMode Mode { get; }

        /// <summary>
        /// Settable, so the host can supply the action that runs when a paint tool of the given
        /// type is activated.
        /// </summary>
        Action<PaintToolType> ActivatePaintTool { get; set; }

		event EventHandler PerimeterChanged;
        event EventHandler NotchesChanged;

        PatternElement GetPattern(Guid id);


        /// <summary>
        /// Takes a WPF Point, so a tool can test a position against the visible area.
        /// </summary>
        bool IsOutsideView(Point point);

        /// <summary>
        /// Returns a bool, so the caller learns whether the tool of the given type was entered.
        /// </summary>
        bool EnterTool(Type type);

        void ToggleElementSelectionState(IEnumerable<CadShotElement> elements);

        void SelectElement(CadShotElement element);

        void RemoveElements(IEnumerable<CadShotElement> elements);

        /// <summary>
        /// Separate from RemoveElements and takes a read-only collection for elements that belong
        /// to the perimeter.
        /// </summary>
        void RemovePerimeterElements(IReadOnlyCollection<CadShotElement> elements);

        void ToggleMarking(Marking.MarkType type);

        void BeginPainting(PaintToolType type);

        void BeginColorPicking();

        void Finish();

        event EventHandler ZoomAllRequested;
    }
}

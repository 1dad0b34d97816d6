/*
 * Editor contract for printed graphics: an editor that is also a zoomable view and resource
 * lifetime manager, exposing a settings helper, the current markers, and margin creation and
 * visibility.
 */
using System.Collections.Generic;
using System.Windows;
using Quaneren.PrintedGraphics.Editor.Elements;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Imaging;

namespace Quaneren.PrintedGraphics
{
  public interface IPrintedGraphicsEditor : IEditor, IResourceLifetimeManager, IZoomableView, IView
  {
    IPrintedGraphicsHelper Helper { get; }

    IEnumerable<MarkerElement> Markers { get; }

    void AddMargin(Point start, Point end);

    void ToggleMarginVisibility(bool visible, bool render);
  }
}

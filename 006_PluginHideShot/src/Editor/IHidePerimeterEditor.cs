/*
 * Editor contract that adds, on top of the base editor, resource lifetime and zoom, a WPF paint
 * canvas, a zoom-all request event, an outside-view point test, settings and paint layers.
 */
using Plugin.HideShot.Settings;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Imaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Canvas = System.Windows.Controls.Canvas;

namespace Plugin.HideShot.Editor
{
    public interface IHidePerimeterEditor : IEditor, IResourceLifetimeManager, IZoomableView
    {
        Canvas PaintSurface { get; }
        event EventHandler ZoomAllRequested;

        bool IsOutsideView(Point point);

        IHideShotSettings Settings { get; }
        /// <summary>
        /// PickerTool.GetPixelColor walks these in enumeration order and loads each layer's image
        /// by its Name.
        /// </summary>
        IEnumerable<PaintLayer> PaintLayers { get; }
    }
}

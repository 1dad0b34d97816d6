/*
 * Drag state that passes the start point to its base and keeps the bitmap rendered for the drag,
 * whose transform the drag action moves; a null description throws ArgumentNullException.
 */
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Imaging.States;
using System.Windows;
using System;

namespace Plugin.HideShot.Editor.States
{
    public sealed class DragMarkers : Drag
    {
        public DragMarkers(Point startPoint, BitmapDescription bitmapDescription) : base(startPoint)
        {
            BitmapDescription = bitmapDescription ?? 
                               throw new ArgumentNullException(nameof(bitmapDescription));
        }

        public BitmapDescription BitmapDescription { get; }
    }
}

/*
 * Lets the user sample a color from the editor image. While the pointer is inside the transformed
 * image bounds, a floating ColorPickerView replaces the system cursor. Color is updated from the
 * first paint layer in PaintLayers order with a non-transparent pixel at that point, or else from
 * the background bitmap. Releasing the mouse inside the image accepts; Escape or the BackId mouse
 * profile cancels. Layer bitmaps are loaded from files under TempPath on first use and cached by
 * layer name until Cleanup disposes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Presentation;
using Quaneren.CadShotVision.Presentation.Marking;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace Quaneren.CadShotVision.Tools.ColorPicking
{
    public sealed class PickerTool : ProfileTool
    {
        /// <summary>
        /// The overlay view is added hidden and not hit-testable, so it never takes the mouse input
        /// the tool's profiles depend on.
        /// </summary>
        public PickerTool(CadShotEditor editor, Branch branch) : base(editor, branch)
        {
            _editor = editor;
            SetStatusText(Properties.Resources.ColorPickerToolStatus);
            SetViewCursor(null);

            _cursor = new ColorPickerView
            {
                DataContext = this,
                IsHitTestVisible = false,
                Visibility = Visibility.Hidden
            };

            Editor.Overlay.Children.Add(_cursor);
        }

        private readonly CadShotEditor _editor;
        private readonly ColorPickerView _cursor;
        private Point _trackedPoint;

        public Color Color { get; private set; }

        /// <summary>
        /// Layer bitmaps keyed by layer name. The cache is filled by GetPixelColor and disposed and
        /// emptied in Cleanup.
        /// </summary>
        private readonly Dictionary<string, Bitmap> _layerImages = new Dictionary<string, Bitmap>();

        private void HandleMouseUp(ProfileData data)
        {
            // Accepts only if the release point lies inside the image. A release outside only
            // hides the cursor, and the tool stays active.
            if (ValidatePointAndCursor(Editor.InputEventManager.ReleasePoint))
                Accept();
        }

        private void HandleMouseMove(ProfileData data)
        {
            _trackedPoint = Editor.InputEventManager.TrackedPoint;
            // The overlay follows the pointer even outside the image, so it is positioned before
            // the bounds check. Outside the image, Color keeps its last sampled value.
            _cursor.RenderTransform = GetCursorPositionTransform(_trackedPoint);
            if (!ValidatePointAndCursor(_trackedPoint))
                return;
            var colorPickPoint = Editor.GetImagePoint(_trackedPoint).ToPoint();
            Color = GetPixelColor(colorPickPoint, _editor, Editor.BackgroundImage, _layerImages);
            RaisePropertyChanged(() => Color);
        }

        private void HandleBack(ProfileData data) => Cancel();

        private static TranslateTransform GetCursorPositionTransform(Point point)
        {
            // Offsets the overlay from the pointer, e.g. a pointer at (100, 200) places it at (90,
            // 165).
            return new TranslateTransform(point.X - 10, point.Y - 35);
        }

        private bool ValidatePointAndCursor(Point point)
        {
            if (Editor.GetTransformedImageBounds().Contains(GetCanvasPoint(point.ToVector2())))
            {
                ShowCursor();
                return true;
            }

            HideCursor();
            return false;
        }

        public static Color GetPixelColor(Point2d point, CadShotEditor editor, Bitmap backgroundBitmap,
            Dictionary<string, Bitmap> layerImages)
        {
            // A layer pixel with zero alpha falls through to later layers and finally to the
            // background. A partly transparent pixel is returned as it is.
            foreach (var layer in editor.PaintLayers)
            {
                if (!layer.GetBounds().Contains(point))
                {
                    continue;
                }

                Bitmap layerImage;
                if (layerImages.ContainsKey(layer.Name))
                {
                    layerImage = layerImages[layer.Name];
                }
                else
                {
                    // Reads the layer from a file named after the layer in TempPath, once per
                    // layer for the lifetime of the cache.
                    layerImage = new Bitmap(Path.Combine(ApplicationContainer.TempPath, layer.Name));
                    layerImages[layer.Name] = layerImage;
                }

                // Converts to layer-local pixels, e.g. point (120, 80) on a layer at (100, 50)
                // reads pixel (20, 30). The range check keeps GetPixel from throwing on
                // coordinates outside the bitmap.
                int x = (int) (point.X - layer.Location.X);
                int y = (int) (point.Y - layer.Location.Y);
                if (x < 0 || y < 0 || x >= layerImage.Width || y >= layerImage.Height)
                {
                    continue;
                }

                var color = layerImage.GetPixel(x, y);
                if (color.A != 0)
                {
                    return Color.FromArgb(color.A, color.R, color.G, color.B);
                }
            }

            // Clamps into the background bitmap, e.g. x = 1024 on a 1024-wide image reads column
            // 1023, and a negative x reads column 0.
            var imgX = Math.Max(0, Math.Min(point.X, backgroundBitmap.Width - 1));
            var imgY = Math.Max(0, Math.Min(point.Y, backgroundBitmap.Height - 1));
            var backgroundColor = backgroundBitmap.GetPixel((int)imgX, (int)imgY);
            return Color.FromArgb(backgroundColor.A, backgroundColor.R, backgroundColor.G, backgroundColor.B);
        }

        private void ShowCursor()
        {
            if (_cursor.Visibility == Visibility.Visible)
                return;
            _cursor.Visibility = Visibility.Visible;
            SetViewCursor(Cursors.None);
        }

        private void HideCursor()
        {
            if (_cursor.Visibility == Visibility.Hidden)
                return;
            _cursor.Visibility = Visibility.Hidden;
            SetViewCursor(null);
        }

        protected override IEnumerable<Profile> GetProfiles()
        {
            // Mouse down and both kinds of move all route to HandleMouseMove, so pressing the
            // button also updates the sampled color.
            yield return new MouseProfile(MouseDownId, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            yield return new MouseProfile(MouseUpId, MouseEvent.MouseUp, MouseButtonState.Released, MouseButtonState.Released);
            yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            // A second profile shares MouseMoveId and therefore the same handler.
            yield return new MouseProfile(MouseMoveId, MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
            yield return new MouseProfile(MouseDownMoveId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
            yield return new KeyProfile(BackId, Key.Escape, KeyState.Up, false);
            yield return new MouseProfile(BackId, MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
        }

        protected override Action<ProfileData> GetAction(string id)
        {
            switch (id)
            {
                case MouseDownId:
                case MouseMoveId:
                case MouseDownMoveId:
                    return HandleMouseMove;
                case BackId:
                    return HandleBack;
                case MouseUpId:
                    return HandleMouseUp;
                default:
                    // Any id without a case throws, so every id returned by GetProfiles must have
                    // a matching case here.
                    throw new InvalidOperationException("No action for input id: " + id);
            }
        }

        /// <summary>
        /// Disposes every cached bitmap, then clears the dictionary so no disposed bitmap stays
        /// reachable through it.
        /// </summary>
        public static void CleanupBitmaps(Dictionary<string, Bitmap> layerImages)
        {
            foreach (var kvp in layerImages)
            {
                kvp.Value.Dispose();
            }
            layerImages.Clear();
        }

        public override void Cleanup()
        {
            // The overlay was added to the editor's shared Overlay in the constructor, so it must
            // be removed here or it would remain after the tool ends.
            Editor.Overlay.Children.Remove(_cursor);
            CleanupBitmaps(_layerImages);
            base.Cleanup();
        }
    }
}

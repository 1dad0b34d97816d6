/*
 * Lets the user sample a color from the editor's image. Mouse profiles route down and move events
 * to HandleMouseMove. That handler moves an overlay cursor view and, while the pointer is inside
 * the canvas, reads the pixel under it into Color, raising a change notification. Releasing the
 * mouse inside the canvas accepts the tool, and Escape cancels it. Layer bitmaps read from disk
 * during sampling are cached by layer name in _layerImages until Cleanup disposes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.Tools;
using Plugin.HideShot.Properties;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace Plugin.HideShot.Editor.Tools.ColorPicking
{
    public sealed class PickerTool : ProfileTool
    {
        private readonly IHidePerimeterEditor _editor;
        private readonly ColorPickerView _cursor;
        private Point _trackedPoint;
        /// <summary>
        /// Keyed by layer name; filled lazily by GetPixelColor and emptied by CleanupBitmaps.
        /// </summary>
        private readonly Dictionary<string, Bitmap> _layerImages = new Dictionary<string, Bitmap>();

        public PickerTool(IHidePerimeterEditor editor) : base(editor)
        {
            _editor = editor;
            SetStatusText(Resources.ColorPickerToolStatus);
            SetViewCursor(null);
            // The view binds to this tool as its DataContext. It ignores hit testing so it never
            // intercepts mouse input, and it stays hidden until the pointer is first validated
            // inside the canvas.
            _cursor = new ColorPickerView
            {
                DataContext = this,
                IsHitTestVisible = false,
                Visibility = Visibility.Hidden
            };
            Editor.Overlay.Children.Add(_cursor);
        }

        /// <summary>
        /// Only HandleMouseMove sets this, so it holds the last color sampled inside the canvas.
        /// </summary>
        public Color Color { get; private set; }

        private void HandleMouseUp(ProfileData data)
        {
            // The tool is accepted only when the release point lies on the canvas; a release
            // outside leaves it active.
            if (ValidatePointAndCursor(Editor.InputEventManager.ReleasePoint))
            {
                Accept();
            }
        }

        private void HandleMouseMove(ProfileData data)
        {
            _trackedPoint = Editor.InputEventManager.TrackedPoint;
            // The cursor view is repositioned even when the point turns out to be outside the
            // canvas.
            _cursor.RenderTransform = GetCursorPositionTransform(_trackedPoint);
            if (!ValidatePointAndCursor(_trackedPoint))
            {
                return;
            }

            // The tracked view point is mapped to image coordinates before sampling, because
            // layers and background are indexed in image pixels.
            Color = GetPixelColor(Editor.GetImagePoint(_trackedPoint).ToPoint(), _editor, Editor.BackgroundImage, _layerImages);
            RaisePropertyChanged<Color>(() => Color);
        }

        private void HandleBack(ProfileData data)
        {
            Cancel();
        }

        private static System.Windows.Media.TranslateTransform GetCursorPositionTransform(Point point)
        {
            // Offsets the view so the pointer sits at (10, 35) within it; a point at (100, 200)
            // gives a translation of (90, 165).
            return new System.Windows.Media.TranslateTransform(point.X - 10d,
                point.Y - 35d);
        }

        /// <summary>
        /// Tests the point in canvas coordinates against the canvas bounds and shows or hides the
        /// overlay cursor to match, so callers get visibility updated as a side effect.
        /// </summary>
        private bool ValidatePointAndCursor(Point point)
        {
            var bounds = Editor.Canvas.Bounds;
            var p = point.ToVector2();
            var canvasPoint = GetCanvasPoint(p);
            var validate = bounds.Contains(canvasPoint.ToVector2());
            if (validate)
            {
                ShowCursor();
            }
            else
            {
                HideCursor();
            }
            return validate;
        }

        /// <summary>
        /// The first layer that contains the point and has a non-transparent pixel there supplies
        /// the color. Transparent pixels fall through to later layers and finally to the
        /// background.
        /// </summary>
        public static Color GetPixelColor(Point2d point, IHidePerimeterEditor editor, 
            System.Drawing.Bitmap backgroundBitmap, Dictionary<string, System.Drawing.Bitmap> layerImages)
        {
            // first check if we're within the bounds of an added layer
            foreach (var layer in editor.PaintLayers)
            {
                if (layer.GetBounds().Contains(point))
                {
                    Bitmap bmp;
                    if (layerImages.ContainsKey(layer.Name))
                    {
                        bmp = layerImages[layer.Name];
                    }
                    else
                    {
                        // A layer's image is loaded from the painting data folder under its name
                        // the first time it is hit, then reused from the cache.
                        var fullPath = Path.Combine(HideShotConstants.PaintingDataFolder, layer.Name);
                        bmp = new Bitmap(fullPath);
                        layerImages[layer.Name] = bmp;
                    }

                    // Local pixel coordinates are the point minus the layer's location, truncated;
                    // a point at (150.7, 80.2) on a layer at (100, 50) reads pixel (50, 30).
                    var x = (int)(point.X - layer.Location.X);
                    var y = (int)(point.Y - layer.Location.Y);
                    // Bitmap.GetPixel throws for coordinates outside the image, so points in the
                    // layer bounds but beyond the bitmap are skipped.
                    if (x >= 0 && y >= 0 && x < bmp.Width && y < bmp.Height)
                    {
                        var pix = bmp.GetPixel(x, y);
                        if (pix.A != 0)
                        {
                            return Color.FromArgb(pix.A, pix.R, pix.G, pix.B);
                        }
                    }
                }
            }

            // if not within a layer, get color from background 
            var indexX = Math.Max(0, Math.Min(point.X, backgroundBitmap.Width - 1));
            // Clamps into the image before reading; with a width of 1920, an X of -3 reads column
            // 0 and an X of 2000 reads column 1919.
            var indexY = Math.Max(0, Math.Min(point.Y, backgroundBitmap.Height - 1));
            var clr = backgroundBitmap.GetPixel((int)indexX, (int)indexY);
            return Color.FromArgb(clr.A, clr.R, clr.G, clr.B);
        }

        private void ShowCursor()
        {
            // The early return avoids resetting the view cursor on every move while already
            // visible.
            if (_cursor.Visibility == Visibility.Visible)
            {
                return;
            }
            _cursor.Visibility = Visibility.Visible;
            // Hides the system cursor so only the overlay view marks the pointer.
            SetViewCursor(Cursors.None);
        }

        private void HideCursor()
        {
            if (_cursor.Visibility == Visibility.Hidden)
            {
                return;
            }
            _cursor.Visibility = Visibility.Hidden;
            // Passing null restores the view's default cursor.
            SetViewCursor(null);
        }

        #region >> Profiles <<

        /// <summary>
        /// Profile ids are the keys GetAction switches on; "MouseMove" and "Escape" each appear
        /// twice with different inputs but share one handler.
        /// </summary>
        protected override IEnumerable<Profile> GetProfiles()
        {
            yield return new MouseProfile("MouseDown", MouseEvent.MouseDown, 
                MouseButtonState.Pressed, MouseButtonState.Released);
            yield return new MouseProfile("MouseUp", MouseEvent.MouseUp, 
                MouseButtonState.Released, MouseButtonState.Released);
            yield return new MouseProfile("MouseMove", MouseEvent.MouseMove, 
                MouseButtonState.Released, MouseButtonState.Released);
            yield return new MouseProfile("MouseMove", MouseEvent.MouseMove, 
                MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
            yield return new MouseProfile("MouseDownMove", MouseEvent.MouseMove, 
                MouseButtonState.Pressed, MouseButtonState.Released);
            yield return new KeyProfile("Escape", Key.Escape, KeyState.Down, false);
            // A mouse-down with this button combination also maps to Escape, so it cancels just as
            // the key does.
            yield return new MouseProfile("Escape", MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);
        }

        protected override Action<ProfileData> GetAction(string id)
        {
            switch (id)
            {
                // A press samples immediately, just as a move does.
                case "MouseDown":
                case "MouseMove":
                case "MouseDownMove":
                    return HandleMouseMove;
                case "Escape":
                    return HandleBack;
                case "MouseUp":
                    return HandleMouseUp;
                default:
                    // Any profile id added to GetProfiles without a case here fails at lookup.
                    throw new InvalidOperationException("No action for input id: " + id);
            }
        }

        #endregion
        
        /// <summary>
        /// Disposes every cached bitmap and then clears the dictionary, so a later lookup reloads
        /// from disk instead of using a disposed image.
        /// </summary>
        public static void CleanupBitmaps(Dictionary<string, System.Drawing.Bitmap> layerImages)
        {
            foreach(var item in layerImages)
            {
                item.Value.Dispose();
            }
            layerImages.Clear();
        }

        /// <summary>
        /// The overlay is removed and bitmaps are released before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            Editor.Overlay.Children.Remove(_cursor);
            CleanupBitmaps(_layerImages);
            base.Cleanup();
        }
    }
}

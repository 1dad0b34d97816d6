/*
 * Draws a dashed ellipse that follows the editor's tracked pointer and whose dashes appear to
 * crawl. The constructor subscribes to the editor's coordinate event, builds a collapsed Path over
 * one shared EllipseGeometry, and attaches a repeating StrokeDashOffset animation that it begins
 * and pauses at once. Show resumes the animation, recenters and reveals the Path, while Hide
 * collapses it and pauses. ChangeSize edits the same geometry's radii. Cleanup detaches the event
 * handler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Quaneren.Presentation.Core.Themes;

namespace Quaneren.Presentation.Core.Overlays;

public sealed class DetectionAreaMarquee
{
    private readonly IPatternEditor _editor;
    /// <summary>
    /// Serves as the Path's Data, so moving or resizing it here changes the drawn shape without
    /// rebuilding the Path.
    /// </summary>
    private readonly EllipseGeometry _geometry = new EllipseGeometry();
    private readonly Storyboard _storyboard = new Storyboard();

    public DetectionAreaMarquee(IPatternEditor editor)
    {
        _editor = editor;
        // Fires whether or not the marquee is shown, so the center stays current while hidden;
        // Cleanup removes it.
        _editor.InputEventManager.CanvasCoordinatesChanged += InputEventManager_CanvasCoordinatesChanged;
        var marqueePath = new Path
        {
            Data = _geometry,
            Fill = GetFillBrush(),
            Stroke = GetStrokeBrush(),
            StrokeThickness = 1.0,
            StrokeDashArray = new DoubleCollection(new double[] { 12, 3 }),
            StrokeDashCap = PenLineCap.Square,
            SnapsToDevicePixels = true,
            UseLayoutRounding = true,
            IsHitTestVisible = false,
            Visibility = Visibility.Collapsed
        };
        Path = marqueePath;
        // To is the dash pattern length, 12 + 3 = 15, so each one-second cycle shifts the dashes
        // by exactly one period and the loop wraps without a jump.
        var animation = new DoubleAnimation
        {
            From = 0,
            To = GetDashArrayTotal(Path),
            Duration = TimeSpan.Parse("0:0:1"),
            RepeatBehavior = RepeatBehavior.Forever
        };
        _storyboard.Children.Add(animation);
        // Path must already be assigned, because both this target and GetDashArrayTotal read it.
        Storyboard.SetTarget(animation, Path);
        Storyboard.SetTargetProperty(animation, new PropertyPath(Shape.StrokeDashOffsetProperty));
        Timeline.SetDesiredFrameRate(_storyboard, 60);
        if (animation.CanFreeze)
        {
            animation.Freeze();
        }

        if (_storyboard.CanFreeze)
        {
            _storyboard.Freeze();
        }

        // Resume and Pause act only on a storyboard that has been begun, so it is begun once here
        // and left paused until Show.
        _storyboard.Begin();
        _storyboard.Pause();
    }

    public Path Path { get; }
    public bool IsVisible => Path.Visibility == Visibility.Visible;

    private Brush GetBrushFromResource(ResourceKey resourceKey, Color defaultColor)
    {
        // The cast throws if the editor is not a FrameworkElement; a missing resource or a
        // non-brush value falls back to a frozen solid brush of defaultColor.
        if (((FrameworkElement)(object)_editor).TryFindResource(resourceKey) is not Brush brush)
        {
            brush = new SolidColorBrush(defaultColor);
            if (brush.CanFreeze)
            {
                brush.Freeze();
            }
        }
        return brush;
    }

    private Brush GetFillBrush()
    {
        // Alpha 20 of 255 gives a nearly transparent white fill.
        return GetBrushFromResource(AssetResourceKeys.SelectionMarqueeFill, Color.FromArgb(20, 255, 255, 255));
    }

    private Brush GetStrokeBrush()
    {
        return GetBrushFromResource(AssetResourceKeys.SelectionMarqueeStroke, Color.FromArgb(255, 169, 169, 169));
    }

    private void InputEventManager_CanvasCoordinatesChanged(object? sender, MouseCoordinateChangedEventArgs e)
    {
        _geometry.Center = _editor.InputEventManager.TrackedPoint;
    }

    private static double GetDashArrayTotal(Shape shape)
    {
        if (shape.StrokeDashArray.Count == 0)
        {
            // Throws rather than animating over a total of zero.
            throw new InvalidOperationException("Dash array is empty");
        }
        return shape.StrokeDashArray.Sum();
    }

    public void ChangeSize(double radiusX, double radiusY)
    {
        _geometry.RadiusX = radiusX;
        _geometry.RadiusY = radiusY;
    }

    public void Show()
    {
        // Show on a visible marquee does nothing, so it never resumes the animation twice.
        if (IsVisible)
        {
            return;
        }
        _storyboard.Resume();
        _geometry.Center = _editor.InputEventManager.TrackedPoint;
        Path.Visibility = Visibility.Visible;
    }

    public void Hide()
    {
        Path.Visibility = Visibility.Collapsed;
        _storyboard.Pause();
    }
    
   /// <summary>
   /// Until this runs, the editor's event keeps a reference to this marquee.
   /// </summary>
   public  void Cleanup()
    {
        _editor.InputEventManager.CanvasCoordinatesChanged -= InputEventManager_CanvasCoordinatesChanged;
    }
}

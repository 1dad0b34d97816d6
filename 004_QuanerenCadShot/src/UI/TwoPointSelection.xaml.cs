/*
 * Shows an image in a window and lets the user place two numbered markers on it by clicking.
 * Clicks alternate between the first and the second point. Each change rebuilds the overlay
 * markers. FirstPoint and SecondPoint hand the pair back ordered left to right.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Quaneren.Mathematics;
using ImageSource = System.Windows.Media.ImageSource;

namespace Quaneren.CadShot.UI
{
  /// <summary>
  /// Interaction logic for TwoPointSelection.xaml
  /// </summary>
  internal partial class TwoPointSelection : Window
  {
    /// <summary>
    /// These hold the points in placement order. With A at (160,250) and B at (74,250), FirstPoint
    /// returns B. When both X values are equal, FirstPoint is _pointB and SecondPoint is _pointA.
    /// </summary>
    private Point2d _pointA, _pointB;
    internal Point2d FirstPoint => _pointA.X < _pointB.X ? _pointA : _pointB;
    internal Point2d SecondPoint => _pointA.X < _pointB.X ? _pointB : _pointA;

    internal TwoPointSelection()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Flips after every click, so clicks alternate between the first and second marker, starting
    /// with the first.
    /// </summary>
    private bool isSettingPointA = true;

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Start positions show both markers before any click; each call rebuilds the overlay.
      SetPointA(74, 250);
      SetPointB(160, 250);
    }

    static UIElement MakeEllipse(string name, double x, double y, Color c)
    {
      var width = 34.0;
      var height = 34.0;
      var wrap = new Grid();
      var ellipse = new System.Windows.Shapes.Ellipse()
      {
        Width = width,
        Height = height,
        Fill = new SolidColorBrush(Color.FromArgb(100, c.R, c.G, c.B)),
        IsHitTestVisible = false,
      };
      var text = new TextBlock()
      {
        HorizontalAlignment = HorizontalAlignment.Center,
        VerticalAlignment = VerticalAlignment.Center,
        Foreground = Brushes.White,
        Inlines = {new Run(name)},
        IsHitTestVisible = false,
      };

      wrap.Children.Add(ellipse);
      wrap.Children.Add(text);

      Canvas.SetLeft(wrap, x);
      Canvas.SetTop(wrap, y);

      // Negative half-size margins shift the 34x34 marker so its centre, not its top-left corner,
      // sits at (x, y).
      wrap.Margin = new Thickness(-width / 2, -height / 2, 0, 0);

      return wrap;
    }

    private void MakePoints()
    {
      // Clearing first keeps the overlay at exactly two markers however often a point is set.
      overlay.Children.Clear();
      overlay.Children.Add(MakeEllipse("1", _pointA.X, _pointA.Y, Colors.Blue));
      overlay.Children.Add(MakeEllipse("2", _pointB.X, _pointB.Y, Colors.Orange));
    }

    private void SetPointA(double x, double y)
    {
      _pointA = new Point2d(x, y);
      MakePoints();
    }

    private void SetPointB(double x, double y)
    {
      _pointB = new Point2d(x, y);
      MakePoints();
    }

    internal void SetImage(ImageSource source)
    {
      mainImage.Source = source;
      if (source is System.Windows.Media.Imaging.BitmapSource bitmap)
      {
        // The factor is the bitmap's DPI over the WPF default of 96, so a 192 DPI image gets 2.0;
        // non-bitmap sources fall back to 1.
        scale.ScaleX = bitmap.DpiX / 96.0;
        scale.ScaleY = bitmap.DpiY / 96.0;
      }
      else
      {
        scale.ScaleX = 1;
        scale.ScaleY = 1;
      }
    }

    private void mainImage_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // The click is measured relative to the wrap element and stored unchanged in whichever point
      // is due.
      var position = e.GetPosition(wrap);

      if (isSettingPointA)
      {
        SetPointA(position.X, position.Y);
      }
      else
      {
        SetPointB(position.X, position.Y);
      }

      isSettingPointA = !isSettingPointA;
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }
  }
}

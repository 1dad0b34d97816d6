// Stand-in for WPF's PresentationCore under Mono, for the tests only (see the project file): the
// types Core's colours, layers and patterns name, holding nothing WPF would draw.
namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    /// <summary>
    /// Holds only None, unlike WPF, which also defines Copy, Move, Link, Scroll and All.
    /// </summary>
    public enum DragDropEffects { None }
    public class DragEventArgs : RoutedEventArgs { }
    public interface IDataObject { }
    public static class DataFormats { }
}
namespace System.Windows.Input { public class Cursor { } public static class Mouse { } }
namespace System.Windows.Media
{
    public abstract class ImageSource { }
    public struct PixelFormat { }
    public abstract class Brush { }
    public class SolidColorBrush : Brush { public SolidColorBrush(Color c) { Color = c; } public Color Color { get; set; } }
    public struct Color
    {
        public byte A { get; set; } public byte R { get; set; } public byte G { get; set; } public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
        public static Color FromRgb(byte r, byte g, byte b) => FromArgb(255, r, g, b);
    }
    public static class Colors { public static Color Black => Color.FromRgb(0,0,0); public static Color White => Color.FromRgb(255,255,255); public static Color Transparent => Color.FromArgb(0,255,255,255); }
    public class ColorConverter { }
}
namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource { }
    public class BitmapImage : BitmapSource { }
    public class BitmapFrame : BitmapSource { }
    public abstract class BitmapEncoder { }
    public class PngBitmapEncoder : BitmapEncoder { }
    /// <summary>
    /// Holds only Default, unlike WPF, which also defines OnDemand, OnLoad and None.
    /// </summary>
    public enum BitmapCacheOption { Default }
    public enum BitmapCreateOptions { None }
}

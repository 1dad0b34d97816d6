using System;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.UI.Wpf
{
    /// <summary>
    /// A UISet button or menu item whose name holds "(preset)": the placeholder shows the value
    /// last given for its name (e.g. "Rotate (preset)" becomes "Rotate (45°)"), and the value is
    /// kept for its command to read.
    /// </summary>
    public class CommandPreset
    {
        private const string Placeholder = "(preset)";

        private readonly string _name;

        public CommandPreset(string name, UIElement owner)
        {
            _name = name;
            Owner = owner;
        }

        public UIElement Owner { get; private set; }

        /// <summary>The last distance or angle given, in inches or radians.</summary>
        public double DoubleValue { get; set; }

        /// <summary>The last vector given, in inches.</summary>
        public Point2d VectorValue { get; set; }

        /// <summary>The name without its placeholder, e.g. "Rotate" for "Rotate (preset)".</summary>
        public string BaseName
        {
            get { return _name.Replace(Placeholder, "").Trim(); }
        }

        public bool Match(string name)
        {
            return string.Equals(BaseName, name == null ? null : name.Replace(Placeholder, "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Shows the value in place of the placeholder.</summary>
        public void SetPreset(string value)
        {
            string text = _name.Replace(Placeholder, value);
            if (Owner is HeaderedItemsControl)
                (Owner as HeaderedItemsControl).Header = text;
            else if (Owner is ContentControl && !((Owner as ContentControl).Content is UIElement))
                (Owner as ContentControl).Content = text;
            if (Owner is FrameworkElement && (Owner as FrameworkElement).ToolTip is string)
                (Owner as FrameworkElement).ToolTip = text;
        }
    }
}

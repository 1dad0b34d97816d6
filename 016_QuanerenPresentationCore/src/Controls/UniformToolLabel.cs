/*
 * A template-driven control that exposes a tool brush and a tool name as dependency properties for
 * its style to display; it has no drawing or update logic of its own. The static constructor keys
 * it to its own default style, which is where the template that shows these values comes from.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Quaneren.Presentation.Core.Controls
{
    public class UniformToolLabel : Control
    {
        /// <summary>
        /// Both properties default to null and have no change callbacks, so the template must
        /// handle empty values.
        /// </summary>
        public static readonly DependencyProperty ToolBrushProperty =
            DependencyProperty.Register(
                nameof(ToolBrush),
                typeof(Brush),
                typeof(UniformToolLabel),
                new PropertyMetadata(null));

        public Brush ToolBrush
        {
            get => (Brush)GetValue(ToolBrushProperty);
            set => SetValue(ToolBrushProperty, value);
        }

        // ------------------------------------------------------------

        public static readonly DependencyProperty ToolNameProperty =
            DependencyProperty.Register(
                nameof(ToolName),
                typeof(string),
                typeof(UniformToolLabel),
                new PropertyMetadata(null));

        public string ToolName
        {
            get => (string)GetValue(ToolNameProperty);
            set => SetValue(ToolNameProperty, value);
        }


        // ========================================================
        // --------------------------------------- INITIALIZATION -
        // ========================================================

        static UniformToolLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformToolLabel), new FrameworkPropertyMetadata(typeof(UniformToolLabel)));
        }
    }
}

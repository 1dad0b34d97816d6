/*
 * A borderless-style window whose template's PART_Border acts as a drag handle. OnApplyTemplate
 * requires that part, throwing if it is missing, makes it hit-testable, sets the grab cursor and
 * subscribes to MouseDown. A left-button press swaps in the grabbing cursor, lets the user move
 * the window, then puts the grab cursor back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    public class UniformSplashWindow : Window
    {
        #region Fields

        private Border _partBorder;

        #endregion

        #region Constructors

        static UniformSplashWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniformSplashWindow), new FrameworkPropertyMetadata(typeof(UniformSplashWindow)));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Throws NotImplementedException when the part is absent or not a T, so a template without
        /// PART_Border fails when it is applied.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : class
        {
            if (!(GetTemplateChild(partName) is T part))
            {
                throw new System.NotImplementedException("Required template part not implemented.");
            }

            return part;
        }

        private void _partTitleBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // MouseDown also fires for other buttons; DragMove needs the left button held down.
            if (e.LeftButton != MouseButtonState.Pressed) { return; }

            _partBorder.Cursor = GrabbingCursor;

            // DragMove does not return until the mouse button is released, so the grab cursor set
            // below comes back only once the drag ends.
            DragMove();

            _partBorder.Cursor = GrabCursor;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the border of a previous template before the new one is looked up, so
            // the old border stops moving the window.
            if (_partBorder != null)
            {
                _partBorder.MouseDown -= _partTitleBorder_MouseDown;
            }

            _partBorder = GetTemplatePart<Border>("PART_Border");
            // A transparent background makes the whole border area receive mouse input; with a
            // null background only its drawn child elements would be hit.
            _partBorder.Background = Brushes.Transparent;
            _partBorder.Cursor = GrabCursor;
            _partBorder.MouseDown += _partTitleBorder_MouseDown;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both cursors default to null, in which case the border shows the inherited cursor.
        /// </summary>
        public Cursor GrabCursor
        {
            get => (Cursor)GetValue(GrabCursorProperty);
            set => SetValue(GrabCursorProperty, value);
        }

        public static readonly DependencyProperty GrabCursorProperty = DependencyProperty.Register("GrabCursor",
            typeof(Cursor), typeof(UniformSplashWindow), new PropertyMetadata(default(Cursor)));


        public Cursor GrabbingCursor
        {
            get => (Cursor) GetValue(GrabbingCursorProperty);
            set => SetValue(GrabbingCursorProperty, value);
        }

        public static readonly DependencyProperty GrabbingCursorProperty = DependencyProperty.Register(
            "GrabbingCursor", typeof(Cursor), typeof(UniformSplashWindow), new PropertyMetadata(default(Cursor)));

        #endregion
    }
}

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    using Quaneren.Presentation.Core.Tools;

    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for <see cref="ExtendTrimToolPanelView"/>.xaml
    /// </summary>
    public partial class ExtendTrimToolPanelView : UserControl
    {
        /// <summary>
        ///     The <see cref="ExtendTrimToolPanelView"/> constructor.
        /// </summary>
        public ExtendTrimToolPanelView()
        {
            // InitializeComponent loads the XAML markup for this view, so it must run before any
            // of the view's named elements are touched.
            this.InitializeComponent();
        }
    }
}

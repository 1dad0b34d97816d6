namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    using System.Windows.Controls;

    // -----------------------------------------------------------------------
    /// <summary>
    /// View representing an item in a part browser group.
    /// </summary>
    /// <remarks>Created 11/6/2015.</remarks>
    // -----------------------------------------------------------------------
    public partial class PartBrowserGroupItemView : UserControl
    {
        // -------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="PartBrowserGroupItemView"/> class.
        /// </summary>
        // -------------------------------------------------------------------
        public PartBrowserGroupItemView()
        {
            // Builds the control from its XAML markup, which holds all of this item's layout and
            // bindings.
            this.InitializeComponent();
        }
    }
}

/*
 * Code-behind for the anchor properties view; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Properties.Anchor
{
    using System.Windows.Controls;

    // -----------------------------------------------------------------------
    /// <summary>
    /// The view for anchor properties.
    /// </summary>
    /// <remarks>Created 11/26/2015.</remarks>
    // -----------------------------------------------------------------------
    public partial class AnchorPropertiesView : UserControl
    {
        public AnchorPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}

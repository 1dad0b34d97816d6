namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    using System.Windows.Controls;

    /// <summary>The icon name item view.</summary>
    public partial class IconNameItemView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="IconNameItemView"/> class.</summary>
        public IconNameItemView()
        {
            // Loads the markup-defined content for this control; the view holds no logic of its
            // own.
            this.InitializeComponent();
        }
    }
}

using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// Shows an <see cref="UpdateNotificationDialog"/>; the button closes it.
    /// </summary>
    public partial class UpdateNotificationWindow : UniformWindow
    {
        public UpdateNotificationWindow()
        {
            InitializeComponent();
        }
    }
}

using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.Security
{
    /// <summary>
    /// Asks for a password; <see cref="PasswordDialog"/> is its data context and closes it once the
    /// password is right.
    /// </summary>
    public partial class PasswordWindow : UniformWindow
    {
        public PasswordWindow()
        {
            InitializeComponent();
        }
    }
}

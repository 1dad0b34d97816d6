using System.Windows.Controls;

namespace Quaneren.Common.UI
{
    /// <summary>
    /// This provides a view for named pipe clients.
    /// </summary>
    public partial class NamedPipeClientView : UserControl
    {
        //=====================================================================
        // Constructor

        /// <inheritdoc />
        public NamedPipeClientView()
        {
            // InitializeComponent loads the markup and assigns _sharedGroupPanel, so that field is
            // null until this call returns.
            InitializeComponent();

        }
    }
}

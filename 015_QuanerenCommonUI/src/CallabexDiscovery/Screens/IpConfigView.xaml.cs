using System.Windows.Controls;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
    /// <summary>
    /// Display view for the network configuration screen.
    /// </summary>
    public partial class IpConfigView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public IpConfigView()
        {
            // Builds the visual tree declared in the XAML.
            InitializeComponent();
        }

        #endregion Constructor
    }
}

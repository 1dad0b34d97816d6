using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.Nesting.SimpleNester;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Presentation.Core.Editors.Nesting
{
    public partial class SimplePatternNesterOptionsWindow : UniformWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimplePatternNesterOptionsWindow"/> class.
        /// </summary>
        public SimplePatternNesterOptionsWindow()
        {
            // Builds the XAML tree, which includes the private shared group panel; it must run
            // before anything touches that panel.
            InitializeComponent();
        }
    }
}

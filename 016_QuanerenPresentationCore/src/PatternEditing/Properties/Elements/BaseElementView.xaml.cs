using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements
{
    /// <summary>
    /// This user control implements a generalized view of all element view models.
    /// </summary>
    public partial class BaseElementView : UserControl
    {
        /// <summary>
        /// Shared view for every element view model; layout comes from its XAML.
        /// </summary>
        public BaseElementView()
        {
            InitializeComponent();
        }
    }
}

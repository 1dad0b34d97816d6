/*
 * Code-behind for a WPF user control; its constructor only loads the control's markup through
 * InitializeComponent.
 */
#region Using Directives

using System.Windows.Controls;
using Quaneren.Presentation.Core.Behaviors;

#endregion

namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    public partial class ConsolidatedSeamPropertiesView : UserControl
    {
        public ConsolidatedSeamPropertiesView()
        {
            InitializeComponent();
        }
    }
}

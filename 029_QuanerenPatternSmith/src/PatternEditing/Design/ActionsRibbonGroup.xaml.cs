/*
 * Code-behind for a ribbon group of actions; the constructor only loads its XAML layout.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System.Windows.Controls;

namespace Quaneren.PatternSmith.PatternEditing.Design
{
    public partial class ActionsRibbonGroup : Group
    {
        public ActionsRibbonGroup()
        {
            InitializeComponent();
        }
    }
}

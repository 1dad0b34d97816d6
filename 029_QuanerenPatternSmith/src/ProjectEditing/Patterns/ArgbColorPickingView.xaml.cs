/*
 * Code-behind for a user control whose constructor only loads its XAML layout through
 * InitializeComponent; it holds no logic or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    /// <summary>
    /// Interaction logic for ArgbColorPickingView.xaml
    /// </summary>
    public partial class ArgbColorPickingView : UserControl
    {
        public ArgbColorPickingView( )
        {
            InitializeComponent ( );
        }
    }
}

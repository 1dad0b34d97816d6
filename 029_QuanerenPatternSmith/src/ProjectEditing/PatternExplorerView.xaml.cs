/*
 * Code-behind for the pattern explorer view; all it does is load the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// Interaction logic for PatternExplorerView.xaml
    /// </summary>
    public partial class PatternExplorerView : UserControl
    {
        public PatternExplorerView()
        {
            InitializeComponent();
        }
    }
}

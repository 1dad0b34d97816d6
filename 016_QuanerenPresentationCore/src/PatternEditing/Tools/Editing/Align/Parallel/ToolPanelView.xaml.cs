/*
 * Code-behind for the parallel alignment panel; the constructor only loads the XAML content, and
 * Tool creates one instance on demand with the tool itself as DataContext for the markup's
 * bindings.
 */
using System.Windows.Controls;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.Command;
using System.Windows;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Align.Parallel {
    /// <summary>
    /// Interaction logic for ToolPanelView.xaml
    /// </summary>
    public partial class ToolPanelView : UserControl {
        public ToolPanelView() {
            InitializeComponent();
        }
    }
}

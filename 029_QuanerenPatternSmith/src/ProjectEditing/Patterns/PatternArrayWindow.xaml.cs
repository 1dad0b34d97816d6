/*
 * Code-behind for a UniformWindow whose constructor only loads its XAML layout, adding no
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public partial class PatternArrayWindow : UniformWindow
    {
        public PatternArrayWindow ( )
        {
            InitializeComponent ( );
        }
    }
}

/*
 * Code-behind for the WPF user control of the line properties panel; the constructor only loads
 * the XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

#pragma warning disable 1591 // Missing XML comment

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Line
{
    public partial class LinePropertiesView : UserControl
    {
        #region Construction

        public LinePropertiesView()
        {
            InitializeComponent();
        }

        #endregion
    }
}

#pragma warning restore 1591

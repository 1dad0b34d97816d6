/*
 * Code-behind for a XAML user control; the constructor only calls InitializeComponent, which loads
 * the control's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// Interaction logic for AngleUnitLabel.xaml
    /// </summary>
    public partial class AngleUnitLabel : UserControl
    {
        #region Constructors/Destructors

        public AngleUnitLabel()
        {
            InitializeComponent();
        }
        #endregion
    }
}

using System.Windows.Controls;

namespace Quaneren.Presentation.Nesting
{
    /// <summary>
    /// The hover tip over the nest: name, copies, group and grade of each copy under the pointer;
    /// the editor places it on its overlay and RenewCopyInfoTip fills and moves it.
    /// </summary>
    public partial class CopyInfoTipView : UserControl
    {
        public CopyInfoTipView()
        {
            InitializeComponent();
        }
    }
}

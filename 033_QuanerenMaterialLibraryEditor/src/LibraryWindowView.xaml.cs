using System.Windows;
using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Editor
{
  public partial class LibraryWindowView : UserControl
  {
    /// <summary>
    /// Layout and bindings are defined in the XAML.
    /// </summary>
    public LibraryWindowView()
    {
      InitializeComponent();
    }
  }
}

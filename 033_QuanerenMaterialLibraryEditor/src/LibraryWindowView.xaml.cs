using System.Windows;
using System.Windows.Controls;
using Quaneren.MaterialLibrary.Editor.Grouping;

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

    /// <summary>
    /// The tree's selection is the context's selected group; the context itself selects a group
    /// by its IsSelected, which comes back here and is then already the selected one.
    /// </summary>
    private void GroupsTreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      if (DataContext is LibraryWindowContext context && e.NewValue is MaterialGroupItem group && !ReferenceEquals(context.SelectedGroupItem, group))
      {
        context.SelectedGroupItem = group;
      }
    }
  }
}

/*
 * Holds the rename dialog's view model, its window code-behind and the report logged for a rename.
 * ShowDialog binds a RenamePatternDialog to a new RenamePatternWindow, and returns the edited
 * Value only when the window closes with a true result.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Features;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.PatternSmith.Properties;
using System.Windows;

namespace Quaneren.PatternSmith.PatternEditing
{
  public class RenamePatternDialog : ObservableObject
  {
    private string _value;

    public RenamePatternDialog(string title, string value = null)
    {
      Title = title;

      _value = value;
    }

    public string Title { get; }

    public string Value
    {
      get => _value;
      set => Set(() => Value, ref _value, value);
    }

    public static string ShowDialog(string title, string value = null)
    {
      var dialog = new RenamePatternDialog(title, value);

      var window = new RenamePatternWindow { DataContext = dialog };
      // Null is returned when the window is cancelled or closed, but a confirmed Value that was
      // never set is also null.
      if (window.ShowDialog() == true)
      {
        return dialog.Value;
      }

      return null;
    }
  }

  /// <summary>
  /// Interaction logic for RenamePatternWindow.xaml
  /// </summary>
  public partial class RenamePatternWindow
  {
    public RenamePatternWindow()
    {
      InitializeComponent();
    }

    private void RenamePatternWindow_OnContentRendered(object sender, System.EventArgs e)
    {
      // Focus moves to the name box once the content has rendered.
      ValueTextBox.Focus();
    }
  }

  public class RenamePatternReport : OperationReport
  {
    public RenamePatternReport(Core.Pattern pattern, string name)
      : base(null, null)
    {
      // Only the new name goes into Details, for example "New Name: Slab".
      var details = $"New Name: {name}";
      Details = details;
    }

    public override string Title => PatternSmith.Properties.Resources.RenamePattern;

    public override string Description => PatternSmith.Properties.Resources.RenamePatternDescription;

    public override string ImageName => "Label";

    public override string Details { get; }
  }
}

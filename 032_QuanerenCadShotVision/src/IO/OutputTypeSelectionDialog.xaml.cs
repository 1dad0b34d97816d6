/*
 * Holds the view model and window for a modal dialog that picks an output file type. Show builds
 * the model and opens the window, owned by the main window. On confirmation it returns the type
 * set through SetFileTypeCommand and also saves that type to settings when PersistChoice is true.
 */
using System.Windows;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Settings;
using Quaneren.Core;
using Quaneren.Presentation.Core.Controls;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.CadShotVision.IO
{
  public class OutputTypeSelectionDialog : ObservableObject
  {
    public static bool Show(out OutputFileType type)
    {
      var model = new OutputTypeSelectionDialog();
      var window = new OutputTypeSelectionWindow
      {
        Owner = ApplicationContainer.MainWindow,
        DataContext = model
      };

      // A dialog result of false or null returns OutputFileType.Ask and false, and nothing is
      // saved.
      if (!(window.ShowDialog() ?? false))
      {
        type = OutputFileType.Ask;
        return false;
      }
      
      // If the command never ran, _type still holds default(OutputFileType).
      type = model._type;
      
      if (model.PersistChoice)
      {
        Settings.Settings.Default.OutputFileType = type;
      }
      
      return true;
    }
    
    private OutputFileType _type;
    private RelayCommand<OutputFileType> _setFileTypeCommand;

    public RelayCommand<OutputFileType> SetFileTypeCommand
    {
      get
      {
        // The command is created on first access and reused after that.
        return _setFileTypeCommand ??
            (_setFileTypeCommand = new RelayCommand<OutputFileType>(SetFileType, false));
      }
    }

    private void SetFileType(OutputFileType type)
    {
      _type = type;
    }

    public bool PersistChoice { get; set; }
  }
  
  public partial class OutputTypeSelectionWindow : UniformWindow
  {
    public OutputTypeSelectionWindow()
    {
      InitializeComponent();
    }
  }
}

/*
 * View model for a modal prompt shown when a project has changed. The prompt offers to reload or
 * to save and then reload. ShowDialog creates the model and the window. The window's choice button
 * closes it with a true result, while the button's bound command stores the chosen action in
 * _action. With unsaved changes, the reload texts change to warn that the changes will be
 * discarded.
 */
using Quaneren.Core;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.CommandWpf;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Quaneren.PatternSmith.ProjectEditing
{
  public class ProjectChangedDialog : ObservableObject
  {
    private readonly string _iconName;
    private DocumentChangedAction _action;
    private RelayCommand _reloadCommand;
    private RelayCommand _saveAndReloadCommand;

    public ProjectChangedDialog(bool hasUnsavedChanges, string iconName)
    {
      HasUnsavedChanges = hasUnsavedChanges;
      _iconName = iconName;
    }

    public bool HasUnsavedChanges { get; }

		public ImageSource Icon => (ImageSource)BindImageExtension.Get(_iconName, 16, 16, null);

		public string ReloadTitle => HasUnsavedChanges ? Resources.ReloadWithoutSaving : Resources.Reload;

		public string ReloadDescription => HasUnsavedChanges ? Resources.ReloadWithoutSavingDescription : Resources.ReloadProjectDescription;

		public RelayCommand ReloadCommand
    {
      // The command is created on the first read and reused after that, so every binding shares
      // one instance.
      get { return _reloadCommand ?? (_reloadCommand = new RelayCommand(Reload, false)); }
    }

    private void Reload()
    {
      _action = DocumentChangedAction.ReloadWithoutSaving;
    }

    public RelayCommand SaveAndReloadCommand
    {
      get { return _saveAndReloadCommand ?? (_saveAndReloadCommand = new RelayCommand(SaveAndReload, false)); }
    }

    private void SaveAndReload()
    {
	    _action = DocumentChangedAction.SaveAndReload;
    }

    public static DocumentChangedAction ShowDialog(bool hasUnsavedChanges, string iconName)
    {
      var context = new ProjectChangedDialog(hasUnsavedChanges, iconName);

      var window = new ProjectChangedWindow
      {
        DataContext = context,
        Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive)
      };

      bool? result = window.ShowDialog();

      // Closing the window any other way leaves result false or null, so the result is Ignore,
      // whatever command ran.
      return result == true ? context._action : DocumentChangedAction.Ignore;
    }
  }
}

/*
 * View model for one entry in the pattern collection list. It wraps a pattern in a preview image
 * configuration, shows a status dot for unsaved or new patterns, and exposes commands that forward
 * to the manager's EditorWindowContext. Selecting an entry through IsSelected asks the shared
 * PatternCollectionManager to switch the editor, and rolls the selection back to the previously
 * selected entry if the switch is refused. SetSelectionState changes the flag without that
 * negotiation, and the manager uses it to clear or restore selections.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Themes;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.PatternSmith.Properties;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.PatternEditing
{
  public class PatternCollectionItem : ObservableObject
  {
    #region Private Fields

    private readonly PatternCollectionManager _manager;

    private bool _isSelected;

    private bool _hasChanges;

    private RelayCommand _newCommand;

    private RelayCommand _copyCommand;

    private RelayCommand _pasteCommand;

    private RelayCommand _renameCommand;

    private RelayCommand _removeCommand;

    #endregion

    #region Constructors

    public PatternCollectionItem(PatternCollectionManager manager, IUniformPatternImageDataSource dataSource, Core.Pattern pattern, bool isNewPattern = false, bool isSelected = false)
    {
      _manager = manager ?? throw new ArgumentNullException(nameof(manager));

      Configuration = new UniformPatternImageConfiguration(dataSource, pattern);

      // A blank or whitespace name gives an empty sort key here; PatternCollectionManager.AddItem
      // overwrites it with a numbered key for nameless patterns.
      SortName = string.IsNullOrWhiteSpace(pattern.Name) == false ? pattern.Name : string.Empty;

      IsNewPattern = isNewPattern;

      // Written to the field rather than the property, so construction never starts the editor
      // switch in the IsSelected setter.
      _isSelected = isSelected;
    }

    #endregion

    #region Public Properties

    public UniformPatternImageConfiguration Configuration { get; }

    public bool IsNameless => string.IsNullOrWhiteSpace(Configuration.Pattern.Name);

    public string Name => IsNameless == false ? Configuration.Pattern.Name : Presentation.Core.Properties.Resources.NoNameInBrackets;

    public string SortName { get; set; }

    public bool IsNewPattern { get; }

    public Visibility NewVisibility => IsNewPattern ? Visibility.Visible : Visibility.Hidden;

    public double GeneratePatternImageWidth => _manager.GeneratePatternImageWidth;

    public double GeneratePatternImageHeight => _manager.GeneratePatternImageHeight;



    public Thickness LabelMargin => new Thickness(5, 3, 5, 3);

    /// <summary>
    /// Width left for the label after the fixed 5-unit left and right margins; for example, a
    /// 120-wide image gives 110.
    /// </summary>
    public double MaximumLabelWidth => _manager.GeneratePatternImageWidth - LabelMargin.Left - LabelMargin.Right;

    public bool IsSelected
    {
      get => _isSelected;
      set
      {
        // Set raises the change first. Clearing the selection needs no editor switch, so false
        // returns here.
        Set(() => IsSelected, ref _isSelected, value);

        if (value == false)
        {
          return;
        }

        // Captured before the switch so the selection can be handed back if the manager refuses
        // it.
        var previousSelectedItem = _manager.PreviousSelectedItem;

        // True means the manager let the switch go ahead, and this entry becomes
        // PreviousSelectedItem for the next switch.
        var goToNextSelectedItem = _manager.GoToNextSelectedItem(this);
        if (goToNextSelectedItem == true)
        {
          _manager.PreviousSelectedItem = this;
          return;
        }

        // On refusal the flag is reset and the earlier entry is reselected without negotiation, so
        // the list shows it as selected again.
        Set(() => IsSelected, ref _isSelected, false);
        previousSelectedItem?.SetSelectionState(true);
      }
    }

    public void SetSelectionState(bool value)
    {
      // Sets the flag and notifies bindings without asking the manager to switch the editor.
      Set(() => IsSelected, ref _isSelected, value);
    }

    public bool HasChanges
    {
      get => _hasChanges;
      set
      {
        // The three dot properties are computed from HasChanges, so they are raised again along
        // with it.
        Set(() => HasChanges, ref _hasChanges, value);

        RaisePropertyChanged(() => DotStatusFill);
        RaisePropertyChanged(() => DotStatusToolTip);
        RaisePropertyChanged(() => DotStatusVisibility);
      }
    }

    public Brush DotStatusFill
    {
      get
      {
        // Unsaved changes take precedence over the new-pattern marker. Each brush comes from
        // application resources and is null if the key is not found.
        if (HasChanges == true)
        {
          return Application.Current.TryFindResource(AssetResourceKeys.InvalidForeground) as Brush;
        }

        if (IsNewPattern == true)
        {
          return Application.Current.TryFindResource(AssetResourceKeys.UniformListBoxItemSelectedBorderBrush) as Brush;
        }

        return Brushes.Transparent;
      }
    }

    public string DotStatusToolTip
    {
      get
      {
        if (HasChanges == true)
        {
          return Presentation.Core.Properties.ToolTips.DotStatusHasChanges;
        }

        if (IsNewPattern == true)
        {
          return Presentation.Core.Properties.ToolTips.DotStatusNewPattern;
        }

        return null;
      }
    }

    /// <summary>
    /// Collapsed only when the entry has neither unsaved changes nor a new pattern.
    /// </summary>
    public Visibility DotStatusVisibility => _hasChanges == false && IsNewPattern == false ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// Each command is created on first access and reused afterwards.
    /// </summary>
    public RelayCommand NewCommand => _newCommand ?? (_newCommand = new RelayCommand(New, CanNew));

    public RelayCommand CopyCommand => _copyCommand ?? (_copyCommand = new RelayCommand(Copy));

    public RelayCommand PasteCommand => _pasteCommand ?? (_pasteCommand = new RelayCommand(Paste, CanPaste));

    public RelayCommand RenameCommand => _renameCommand ?? (_renameCommand = new RelayCommand(Rename));

    public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove, CanRemove));

    /// <summary>
    /// The condition is false only when this is the last entry and it is a new pattern.
    /// </summary>
    public Visibility RemoveVisibility => GetVisibility(_manager.Collection.Count > 1 || IsNewPattern == false);

    #endregion

    #region Private Methods

    private void New()
    {
      _manager.EditorWindowContext.NewPattern();
    }

    private bool CanNew()
    {
      return AppSettings.Default.PermissionSettings.AllowAddingPatterns;
    }

    private void Copy()
    {
      // The pseudo clipboard is cleared first because Paste reads it before the system clipboard;
      // otherwise an older pseudo copy would be pasted instead of this one.
      _manager.EditorWindowContext.PatternEditor.ClearEntitiesFromPseudoClipboard();
      CopyEntities.CopyToClipboard(Configuration.Pattern.Entities, _manager.EditorWindowContext.ToolReferenceMap);
      // The paste feature's command re-queries CanExecute now that the clipboard contents changed.
      _manager.EditorWindowContext.PatternEditor.GetFeature<PasteEntities>().Command.RaiseCanExecuteChanged();
    }

    private void Paste()
    {
      ReadOnlyCollection<Core.Entities.Entity> entities;
      // Entities in the editor's pseudo clipboard take priority over the system clipboard.
      if (_manager.EditorWindowContext.PatternEditor.PseudoClipboardEntities.Any() == true)
      {
        entities = _manager.EditorWindowContext.PatternEditor.PseudoClipboardEntities.ToList().AsReadOnly();
      }
      else
      {
        // Nothing is pasted if the system clipboard holds no container in the CopyEntities format,
        // or if the chosen source is empty.
        var container = Presentation.Core.Clipboard.ClipboardEx.GetContainerFromClipboard<Presentation.Core.Clipboard.ClipboardEntityContainer>(CopyEntities.ClipboardFormat);
        if (container == null)
        {
          return;
        }

        entities = container.Entities.ToList().AsReadOnly();
      }

      if (entities.Any() == false)
      {
        return;
      }

      // The selector tool is switched on before the import with dragging starts, and the editor
      // view is focused afterwards.
      if (_manager.EditorWindowContext.IsSelectorActive == false)
      {
        _manager.EditorWindowContext.IsSelectorActive = true;
      }

      _manager.EditorWindowContext.PatternEditor.GetFeature<ImportEntities>().ImportWithDragging(string.Empty, entities);
      _manager.EditorWindowContext.PatternEditor.View?.Focus();
    }

    private bool CanPaste()
    {
      return _manager.EditorWindowContext.PatternEditor.GetFeature<PasteEntities>().CanExecute();
    }

    private void Rename()
    {
      _manager.EditorWindowContext.RenamePattern(Configuration.Pattern);
    }

    private void Remove()
    {
      // When this entry's pattern is the one open in the editor, the editor's working copy is
      // checked instead of the stored pattern.
      var editablePattern = Equals(Configuration.Pattern.PersistentId, _manager.EditorWindowContext.EditablePattern.PersistentId) ? _manager.EditorWindowContext.EditablePattern : Configuration.Pattern;

      var inCollectionPattern = _manager.EditorWindowContext.GetPattern(editablePattern.PersistentId);
      // A pattern that the context's collection does not hold but that already has entities is
      // removed only after the user confirms; answering No keeps it.
      if (inCollectionPattern == null && editablePattern.Entities.Any() &&
        UniformMessageBox.ShowConfirmation(_manager.EditorWindowContext.EditorWindow, PatternSmith.Properties.Resources.NewPatternRemovalMessage) == MessageBoxResult.No)
      {
        return;
      }

      if (inCollectionPattern != null)
      {
        // The entry leaves the list only if the context succeeded in removing the stored pattern.
        if (_manager.EditorWindowContext.RemovePattern(inCollectionPattern) == false)
        {
          return;
        }

        _manager.RemoveItem(this);
      }
      else
      {
        _manager.RemoveItem(this);
      }
    }

    /// <summary>
    /// Removing, like adding, is gated by the permission settings.
    /// </summary>
    private bool CanRemove()
    {
      return AppSettings.Default.PermissionSettings.AllowRemovingPatterns;
    }

    #endregion
  }
}

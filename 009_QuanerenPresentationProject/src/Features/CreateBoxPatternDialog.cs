/*
 * View model for a modal dialog that collects the parameters of a rectangular box pattern: size,
 * quota, corner rounding, an optional text entity and an optional seam, plus the tools whose
 * layers receive them. The constructor builds the line and text tool lists and preloads values
 * from the project's CreateBoxPatternSettings. Each tool setter resolves the chosen tool to its
 * layer through the tool map. Apply, reached through the apply command or the Return key, builds
 * an immutable CreateBoxPatternResult, writes it back to the settings and saves them. Show opens
 * the window and returns that result, which is null when Apply never succeeded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Project.Features;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Project.Features
{
  public class CreateBoxPatternDialog : ObservableObject
  {
    /// <summary>
    /// Supplies the project definition (tools, tool map) and the settings source that both the
    /// constructor and Apply depend on.
    /// </summary>
    private readonly IEditor _editor;

    /// <summary>
    /// Layers are derived from the selected tools rather than chosen directly; setting a tool to
    /// null leaves the previous layer here, and CanApply still sees it.
    /// </summary>
    private Layer _patternLayer;
    private Layer _seamLayer;
    private Layer _textLayer;
    private Tool _selectedPatternTool;
    private Tool _selectedTextTool;
    private string _patternName;
    private double _width;
    private double _height;
    private int _quota;
    private bool _roundCorners;
    private double _cornerRadius;
    private bool _createTextEntity;
    private double _textHeight;
    private bool _addSeam;
    private double _seamWidth;
    private Tool _selectedSeamTool;

    public static readonly object BoxPatternValidationKey = new object();

    public CreateBoxPatternDialog(IEditor editor)
    {
      if (editor == null)
        throw new ArgumentNullException(nameof(editor));

      // Checked up front because the constructor and Apply both read and save settings through
      // this source.
      if (editor.PresentationSettingsSource == null)
        throw new NullReferenceException("Editor settings source should not be null.");

      _editor = editor;

      // Pattern tools are those applicable to line entities, text tools those applicable to text
      // entities; both lists are fixed for the dialog's lifetime.
      PatternTools = Enumerable.ToList(ProcessTypeUtilities.GetToolsByEntityType(typeof(LineEntity), _editor.ProjectDefinition.ToolCollection))
        .AsReadOnly();

      TextTools = Enumerable.ToList(ProcessTypeUtilities.GetToolsByEntityType(typeof(TextEntity), _editor.ProjectDefinition.ToolCollection))
        .AsReadOnly();

      var settings = _editor.PresentationSettingsSource.ProjectSettings.GetChildSettings<CreateBoxPatternSettings>();
      // With no stored settings every field keeps its default (zero sizes, zero quota, null
      // tools), so CanApply stays false until the user fills them in.
      if (settings == null)
        return;

      // Pattern.
      _patternName = settings.PatternName;
      _width = settings.Width;
      _height = settings.Height;
      _quota = settings.Quota;
      if (settings.PatternTool != null)
      {
        // Fields are assigned directly instead of through the setters, so the layer has to be
        // looked up here as well.
        _selectedPatternTool = _editor.ProjectDefinition.ToolCollection.GetTool(settings.PatternTool);
        _patternLayer = _editor.ProjectDefinition.ToolMap.GetLayer(_selectedPatternTool);
      }

      // Text.
      _createTextEntity = settings.CreateTextEntity;
      _textHeight = settings.TextHeight;
      if (settings.TextTool != null)
      {
        _selectedTextTool = _editor.ProjectDefinition.ToolCollection.GetTool(settings.TextTool);
        _textLayer = _editor.ProjectDefinition.ToolMap.GetLayer(_selectedTextTool);
      }

      // Corner.
      _roundCorners = settings.RoundCorners;
      _cornerRadius = settings.CornerRadius;

      // Seam.
      _addSeam = settings.AddSeam;
      _seamWidth = settings.SeamWidth;
      if (settings.SeamTool != null)
      {
        _selectedSeamTool = _editor.ProjectDefinition.ToolCollection.GetTool(settings.SeamTool);
        _seamLayer = _editor.ProjectDefinition.ToolMap.GetLayer(_selectedSeamTool);
      }
    }

    /// <summary>
    /// Blocks until the window closes; the dialog instance is the window's DataContext, so bindings
    /// and commands act on it.
    /// </summary>
    public static CreateBoxPatternResult Show(IEditor editor)
    {
      var dialog = new CreateBoxPatternDialog(editor);
      var window = new CreateBoxPatternWindow()
      {
        DataContext = dialog,
        Owner = Application.Current.MainWindow
      };

      window.ShowDialog();
      return dialog.Result;
    }

    public IPresentationSettingsSource SettingsSource
    {
      get { return _editor.PresentationSettingsSource; }
    }

    public ReadOnlyCollection<Tool> PatternTools { get; }

    public Tool SelectedPatternTool
    {
      get { return _selectedPatternTool; }
      set
      {
        // The layer lookup runs even when Set finds the value unchanged and raises no
        // notification.
        Set(() => SelectedPatternTool, ref _selectedPatternTool, value);
        if (value != null)
        {
          _patternLayer = _editor.ProjectDefinition.ToolMap.GetLayer(value);
        }
      }
    }

    public ReadOnlyCollection<Tool> TextTools { get; }

    public Tool SelectedTextTool
    {
      get { return _selectedTextTool; }
      set
      {
        Set(() => SelectedTextTool, ref _selectedTextTool, value);
        if (value != null)
        {
          _textLayer = _editor.ProjectDefinition.ToolMap.GetLayer(value);
        }
      }
    }

    public string PatternName
    {
      get { return _patternName; }
      set { Set(() => PatternName, ref _patternName, value); }
    }

    public double Width
    {
      get { return _width; }
      set { Set(() => Width, ref _width, value); }
    }

    public double Height
    {
      get { return _height; }
      set { Set(() => Height, ref _height, value); }
    }

    public int Quota
    {
      get { return _quota; }
      set { Set(() => Quota, ref _quota, value); }
    }

    public bool RoundCorners
    {
      get { return _roundCorners; }
      set { Set(() => RoundCorners, ref _roundCorners, value); }
    }

    public double CornerRadius
    {
      get { return _cornerRadius; }
      set { Set(() => CornerRadius, ref _cornerRadius, value); }
    }

    public bool CreateTextEntity
    {
      get { return _createTextEntity; }
      set { Set(() => CreateTextEntity, ref _createTextEntity, value); }
    }

    public double TextHeight
    {
      get { return _textHeight; }
      set { Set(() => TextHeight, ref _textHeight, value); }
    }

    public bool AddSeam
    {
      get { return _addSeam; }
      set
      {
        Set(() => AddSeam, ref _addSeam, value);

        //If add seam is checked, and selected layer is not marking ensure we move to a working 
        //configuration.
        if (value && (_selectedPatternTool == null || !ProcessTypeUtilities.IsMarkingProcess(_selectedPatternTool.ProcessType)))
        {
          // Assigned through the property so the pattern layer follows the new tool; if no tool
          // has ProcessType.Mark the result is null and the old layer is kept.
          SelectedPatternTool = PatternTools.FirstOrDefault(t => t.ProcessType == ProcessType.Mark);
        }
      }
    }

    public double SeamWidth
    {
      get { return _seamWidth; }
      set { Set(() => SeamWidth, ref _seamWidth, value); }
    }

    public Tool SelectedSeamTool
    {
      get { return _selectedSeamTool; }
      set
      {
        Set(() => SelectedSeamTool, ref _selectedSeamTool, value);
        if (value != null)
        {
          _seamLayer = _editor.ProjectDefinition.ToolMap.GetLayer(value);
        }
      }
    }

    /// <summary>
    /// Stays null unless Apply passed CanApply, which is how Show reports a cancelled dialog.
    /// </summary>
    public CreateBoxPatternResult Result { get; private set; }

    private void Apply()
    {
      // Repeated here because the command's Execute can be invoked without its CanExecute being
      // consulted.
      if (!CanApply())
        return;

      // Height is passed before width to match the result constructor's parameter order.
      Result = new CreateBoxPatternResult(
        _patternName, _height, _width,
        _quota, _patternLayer, _roundCorners,
        _cornerRadius, _createTextEntity, _textHeight,
        _textLayer, _addSeam, _seamWidth, _seamLayer);

      var settings = _editor.PresentationSettingsSource.ProjectSettings.GetChildSettings<CreateBoxPatternSettings>();
      // When the settings are missing the result is still set; only the persistence step is
      // skipped.
      if (settings == null)
        return;

      // Pattern.
      settings.PatternName = Result.PatternName;
      settings.Height = Result.Height;
      settings.Width = Result.Width;
      settings.Quota = Result.Quota;
      // A tool reference is written only when a tool is selected, so an empty selection keeps the
      // previously stored reference.
      if (_selectedPatternTool != null)
      {
        settings.PatternTool = _editor.ProjectDefinition.ToolCollection.GetToolReference(_selectedPatternTool);
      }

      // Text.
      settings.CreateTextEntity = Result.CreateTextEntity;
      settings.TextHeight = Result.TextHeight;
      if (_selectedTextTool != null)
      {
        settings.TextTool = _editor.ProjectDefinition.ToolCollection.GetToolReference(_selectedTextTool);
      }

      // Corner.
      settings.RoundCorners = Result.RoundCorners;
      settings.CornerRadius = Result.CornerRadius;

      // Seam.
      settings.AddSeam = Result.AddSeam;
      settings.SeamWidth = Result.SeamWidth;
      if (_selectedSeamTool != null)
      {
        settings.SeamTool = _editor.ProjectDefinition.ToolCollection.GetToolReference(_selectedSeamTool);
      }

      // Persists the whole settings source so the next dialog opens with these values.
      _editor.PresentationSettingsSource.Save();
    }

    private bool CanCreateText
    {
      get
      {
        if (!_createTextEntity)
          return true;

        // Only enforced when text is requested; a NaN or zero height fails, e.g. height 0 with a
        // text layer chosen still blocks Apply.
        return _textLayer != null && !double.IsNaN(_textHeight) && _textHeight > 0;
      }
    }

    private bool CanRoundCorners
    {
      get
      {
        if (!_roundCorners)
          return true;

        // The radius must be under half the shorter side: for width 100 and height 40 the limit is
        // 20, so 19.9 passes and 20 fails.
        return !double.IsNaN(_cornerRadius) && _cornerRadius > 0 && _cornerRadius < Math.Min(_width, _height) / 2;
      }
    }

    private bool CanApply()
    {
      // Seam width and seam tool are not validated here; a zero seam width is left to
      // CanSeamBeApplied on the result.
      return _patternLayer != null
             && !double.IsNaN(_width) && !double.IsNaN(_height)
             && _width > 0 && _height > 0
             && _quota > 0
             && CanCreateText
             && CanRoundCorners;
    }

    private RelayCommand _applyCommand;
    /// <summary>
    /// Created lazily once; CanApply doubles as the CanExecute predicate that enables the apply
    /// button.
    /// </summary>
    public RelayCommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(Apply, CanApply));

    private void KeyDown(KeyEventArgs e)
    {
      switch (e.Key)
      {
        // An invalid form leaves the key unhandled and the dialog open, so Return is a no-op until
        // the inputs are valid.
        case Key.Return:
          if (CanApply())
          {
            Apply();
            e.Handled = true;
            // Only this path asks the view to close; the view is expected to subscribe to
            // CloseRequested.
            CloseRequested?.Invoke(this, EventArgs.Empty);
          }
          break;
      }
    }

    private RelayCommand<KeyEventArgs> _keyDownCommand;
    public RelayCommand<KeyEventArgs> KeyDownCommand => _keyDownCommand ?? (_keyDownCommand = new RelayCommand<KeyEventArgs>(KeyDown));

    public event EventHandler CloseRequested;
  }

  /// <summary>
  /// Immutable snapshot of the dialog's values at the moment Apply ran, handed to the caller of
  /// Show.
  /// </summary>
  public class CreateBoxPatternResult
  {
    public CreateBoxPatternResult(string patternName, double height, double width, int quota, Layer patternLayer,
      bool roundedCorners, double cornerRadius, bool createTextEntity, double textHeight, Layer textLayer,
      bool addSeam, double seamWidth, Layer seamLayer)
    {
      PatternName = patternName;
      Width = width;
      Height = height;
      Quota = quota;
      PatternLayer = patternLayer;
      RoundCorners = roundedCorners;
      CornerRadius = cornerRadius;
      CreateTextEntity = createTextEntity;
      TextHeight = textHeight;
      TextLayer = textLayer;
      AddSeam = addSeam;
      SeamWidth = seamWidth;
      SeamLayer = seamLayer;
    }

    public string PatternName { get; }
    public double Width { get; }
    public double Height { get; }
    public int Quota { get; }
    public Layer PatternLayer { get; }
    public bool RoundCorners { get; }
    public double CornerRadius { get; }
    public bool CreateTextEntity { get; }
    public double TextHeight { get; }
    public Layer TextLayer { get; }
    public bool AddSeam { get; }
    /// <summary>
    /// A seam is usable only when requested with a positive width; a NaN or zero width yields false
    /// even with AddSeam set.
    /// </summary>
    public bool CanSeamBeApplied => AddSeam && SeamWidth > 0;
    public double SeamWidth { get; }
    public Layer SeamLayer { get; }
  }
}

/*
 * Acts as the view model behind the templates editing window. The constructor wraps a template in
 * a TemplateDefinition and wires up a TemplatesEditor, a PatternManager, a VariableEditor and two
 * VariableTool panels, one for basic data and one for global variables. The edits those parts
 * report are mirrored back into the template's variable collections, and ribbon commands are
 * relayed to the editor. The _engineAvailable flag blocks a second engine run until the editor
 * reports completion. Closing goes through FinalizeEdits, which raises Cancelled or Accepted and,
 * unless the edit was cancelled, restores the original engine patterns and saves the template to
 * the project's temporary save path. Cleanup detaches what the constructor attached.
 */
using Quaneren.Common.UI.Actipro;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Security;
using Plugin.Templates.UI.Composition;
using Plugin.Templates.UI.Generation;
using Plugin.Templates.UI.Preferences;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Settings;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.TemplateEditing.Errors;
using Plugin.Templates.UI.TemplateEditing.Patterns;
using Plugin.Templates.UI.TemplateEditing.VariableEditing;
using Plugin.Templates.UI.Tools;
using Plugin.Templates.UI.Tools.Variables;
using Plugin.Templates.UI.Tools.Variables.Importing;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Templates.Engine;
using Templates.Engine.IO;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Unity;
using Unity.Resolution;
using Application = System.Windows.Application;
using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;
using Quaneren.Common.UI.About;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.RibbonInterface;
using Templates.Engine.Groups;
using Templates.Engine.Variables.Expressions;
using Quaneren.Presentation.Core.PatternEditing;
using Plugin.Templates.UI.Themes;

namespace Plugin.Templates.UI
{
   internal class TemplatesWindowContext : FocusableObject, IServiceProvider, IViewObtainer, ITemplatesEditingContainer, ITemplatesEditingHost, IApplyVariables
   {
      #region Constructors
      /// <summary>
      /// Builds the TemplateDefinition from a tool collection source and a layer-to-tool map, then
      /// hands over to the shared private constructor.
      /// </summary>
      public TemplatesWindowContext(global::Templates.Engine.Template template, TemplatesDataContainer container, IToolCollectionSource toolCollectionSource, ReadOnlyDictionary<Layer, ToolReference> toolReferences)
         : this(container, new TemplateDefinition(template, toolCollectionSource, toolReferences))
      {
      }

      /// <summary>
      /// Builds the TemplateDefinition from a ToolCollection and a ToolMap, then hands over to the
      /// shared private constructor.
      /// </summary>
      public TemplatesWindowContext(global::Templates.Engine.Template template, TemplatesDataContainer container, ToolCollection toolCollection, ToolMap toolMap)
         : this(container, new TemplateDefinition(template, toolCollection, toolMap))
      {
      }

      /// <summary>
      /// The order of steps matters here. The settings take the dialog settings before anything
      /// reads them. The editor is created before UndoRedoManager is read, because that property
      /// builds its Manager from the editor's prime undo report. The editor also exists before
      /// ToolGroupManager, the status bar context and the variable tools, which all receive it.
      /// </summary>
      TemplatesWindowContext(TemplatesDataContainer container, TemplateDefinition templateDefinition)
      {
         _rightsManagement = container.DialogSettings.RightsManagement;
         _settings = container.Settings;
         // Copies the dialog settings into the shared settings object, so the bindings and tools
         // created below see the merged values.
         _settings.ApplyDialogSettings(container.DialogSettings);
         _settings.ControlLabelFormatChanged += Settings_ControlLabelFormatChanged;

         _projectInfo = container.ProjectInfo;
         // Captured here so that SubsequentCleanup, which runs on a background task, can marshal
         // the editor's Cleanup back onto the UI thread.
         _dispatcher = Application.Current.Dispatcher;
         Title = Quaneren.Common.UI.About.About.GetAttribute<AssemblyTitleAttribute>(Assembly.GetExecutingAssembly()).Title;
         TemplateDefinition = templateDefinition;

         PatternManager = new PatternManager(templateDefinition);
         PatternManager.ToggleVisibilityRequested += PatternManager_ToggleVisibilityRequested;
         foreach (var templatePattern in TemplateDefinition.Template.TemplatePatterns)
         {
            // Creates one PatternImage per template pattern. It starts hidden when the pattern's
            // persistent id is in HiddenPatterns, and it can be selected only while the pattern
            // has no variables applied. Editor_VariablesApplied keeps CanSelect current later.
            var image = new PatternImage(PatternManager, new UniformPatternImageConfiguration(PatternManager, templatePattern), TemplateDefinition.Template.HiddenPatterns.Contains(templatePattern.PersistentId)) { CanSelect = !templatePattern.VariablesApplied };
            PatternManager.PatternImages.Add(image);
         }

         _editor = new TemplatesEditor(_settings);
         _editor.Completed += EditorCompleted;
         _editor.EngineCompleted += Editor_EngineCompleted;
         _editor.SelectedChanged += Editor_SelectedChanged;
         _editor.VariablesApplied += Editor_VariablesApplied;
         _editor.TemplateDefinition = TemplateDefinition;
         _editor.VariableEditRequested += Editor_VariableEditRequested;
         _editor.VariableCollectionChanged += Editor_VariableCollectionChanged;
         _editor.PanelContentChanged += Editor_PanelContentChanged;
         _editor.CurrentStateChanged += Editor_CurrentStateChanged;
         // Reading UndoRedoManager here creates the Manager on first access, so it needs _editor
         // to be assigned already.
         _editor.UndoRedoManager = UndoRedoManager;
         // These bindings keep zoom, tooltip and control-rendering options on the editor in step
         // with the settings, so the setters below only write to _settings.
         BindingOperations.SetBinding(_editor, TemplatesEditor.ZoomFactorProperty, new Binding("ZoomFactor") { Source = _settings.SettingsSource });
         BindingOperations.SetBinding(_editor, TemplatesEditor.InvertZoomDirectionProperty, new Binding("InvertZoomDirection") { Source = _settings.SettingsSource });
         BindingOperations.SetBinding(_editor, TemplatesEditor.ShowPatternInfoTipProperty, new Binding("ShowToolTips") { Source = _settings });
         BindingOperations.SetBinding(_editor, TemplatesEditor.ControlArrowSizeProperty, new Binding("ControlArrowSize") { Source = _settings });
         BindingOperations.SetBinding(_editor, TemplatesEditor.ControlLabelSizeProperty, new Binding("ControlLabelSize") { Source = _settings });
         BindingOperations.SetBinding(_editor, TemplatesEditor.EnableComplexControlRenderingProperty, new Binding("EnableComplexControlRendering") { Source = _settings });

         ToolGroupManager = new ToolGroupManager(_editor);
         _editor.ToolGroupManager = ToolGroupManager;

         var window = ApplicationContainer.TemplatesWindow;
         // Maps each formula element type to a brush taken from the window's theme resources. When
         // a key is missing, it falls back to the literal brush given. Constants reuse the
         // variable brush, and parentheses share one brush.
         var color = new Dictionary<FormulaElementType, Brush>
         {
            {FormulaElementType.Number, GetResourceBrush(window, AssetResourceKeys.FormulaNumberBrush, Brushes.Black)},
            {FormulaElementType.Symbol, GetResourceBrush(window, AssetResourceKeys.FormulaSymbolBrush, Brushes.Black)},
            {FormulaElementType.Variable, GetResourceBrush(window, AssetResourceKeys.FormulaVariableBrush, Brushes.Black)},
            {FormulaElementType.Constant, GetResourceBrush(window, AssetResourceKeys.FormulaVariableBrush, Brushes.Black)},
            {FormulaElementType.OpenParenthesis, GetResourceBrush(window, AssetResourceKeys.FormulaParenthesisBrush, Brushes.Black)},
            {FormulaElementType.CloseParenthesis, GetResourceBrush(window, AssetResourceKeys.FormulaParenthesisBrush, Brushes.Black)},
            {FormulaElementType.Text, GetResourceBrush(window, AssetResourceKeys.FormulaTextBrush, new SolidColorBrush(Color.FromArgb(0xFF, 0xA3, 0x15, 0x15)))},
            {FormulaElementType.Function, GetResourceBrush(window, AssetResourceKeys.FormulaFunctionBrush, new SolidColorBrush(Color.FromArgb(0xFF, 43, 145, 175)))},
            {FormulaElementType.UnitCast, GetResourceBrush(window, AssetResourceKeys.FormulaCastBrush, new SolidColorBrush(Color.FromArgb(0xFF, 43, 145, 175)))}
         };

         VariableEditor = new VariableEditor(TemplateDefinition, _settings);
         VariableEditor.AcceptRequested += VariableEditor_AcceptRequested;
         TemplatesWindowStatusBarContext = new TemplatesWindowStatusBarContext(_editor);
         // The boolean argument marks this tool as the basic-data tool, which IsBasic later
         // reports. The variables tool below passes false. Both tools get RunEngineCommand, so
         // they can start the engine themselves.
         _basicDataTool = new VariableTool(this, _editor, color, templateDefinition.Template.BasicData, templateDefinition.ToolMap, Plugin.Templates.UI.Properties.Resources.Variables, true, RunEngineCommand);
         _variablesTool = new VariableTool(this, _editor, color, templateDefinition.Template.GlobalVariables, templateDefinition.ToolMap, Plugin.Templates.UI.Properties.Resources.Parameters, false, RunEngineCommand);
         RegisterVariableToolEvents(_basicDataTool, true);
         RegisterVariableToolEvents(_variablesTool, true);
      }
      #endregion

      #region Public Properties 
      public string Title { get; }
      /// <summary>
      /// Computed on first read from the project's file path and cached in _fileName, so later
      /// changes to the path are not reflected.
      /// </summary>
      public string FileName => _fileName ?? (_fileName = Path.GetFileName(_projectInfo.FilePath));
      public IEditor Editor => _editor;

      /// <summary>
      /// Swapping the tool detaches the old tool's handlers and cleans up its items, then attaches
      /// handlers to the new one. Because of this, the old tool stops sending requests once it is
      /// replaced.
      /// </summary>
      public VariableTool VariablesTool
      {
         get => _variablesTool;
         set
         {
            RegisterVariableToolEvents(_variablesTool, false);
            Set(() => VariablesTool, ref _variablesTool, value);
            RegisterVariableToolEvents(_variablesTool, true);
         }
      }

      public VariableTool BasicDataTool
      {
         get => _basicDataTool;
         set
         {
            RegisterVariableToolEvents(_basicDataTool, false);
            Set(() => BasicDataTool, ref _basicDataTool, value);
            RegisterVariableToolEvents(_basicDataTool, true);
         }
      }

      /// <summary>
      /// Shortcuts used by MergeImportedVariables to look up existing variables by name.
      /// </summary>
      VariableCollection BasicData => TemplateDefinition.Template.BasicData;
      VariableCollection Variables => TemplateDefinition.Template.GlobalVariables;
      public VariableEditor VariableEditor { get; }
      public ToolGroupManager ToolGroupManager { get; }
      public PatternManager PatternManager { get; }
      public TemplatesWindowStatusBarContext TemplatesWindowStatusBarContext { get; }

      public bool ShowToolTips
      {
         get => _settings.ShowToolTips;
         set => _settings.ShowToolTips = value;
      }

      /// <summary>
      /// Control visuals are rebuilt only while controls are shown. Hidden controls pick up the new
      /// setting when they are shown again.
      /// </summary>
      public bool ShowControlInfo
      {
         get => _settings.ShowControlInfo;
         set
         {
            _settings.ShowControlInfo = value;
            if (_settings.ShowControls)
            {
               _editor.RebuildControlVisuals();
            }
         }
      }

      public bool ShowControls
      {
         get => _settings.ShowControls;
         set
         {
            _settings.ShowControls = value;
            _editor.SetControlVisibility(value, true);
         }
      }

      /// <summary>
      /// The editor is only told about originals when at least one pattern has variables applied,
      /// since otherwise no original entities are in play. The setting itself is stored either way.
      /// </summary>
      public bool ShowOriginals
      {
         get => _settings.ShowOriginals;
         set
         {
            _settings.ShowOriginals = value;
            if (_editor.Patterns.Any(p => p.Value.VariablesApplied))
            {
               _editor.SetOriginalEntityVisibility(_settings.ShowOriginals);
            }
         }
      }

      public bool ShowSeams
      {
         get => _settings.ShowSeams;
         set
         {
            _settings.ShowSeams = value;
            _editor.SetSeamEntityVisibility(_settings.ShowSeams);
         }
      }
      #endregion

      #region Private Methods
      /// <summary>
      /// Attaches or detaches the five variable-tool handlers. Detaching also calls Cleanup on
      /// every item of the tool. Call it with false only for a tool that is being dropped, because
      /// its items are cleaned up.
      /// </summary>
      void RegisterVariableToolEvents(VariableTool tool, bool register)
      {
         if (register)
         {
            tool.VariableEditRequested += VariableTool_VariableEditRequested;
            tool.LocalEditAcceptRequested += VariableTool_LocalEditAcceptRequested;
            tool.VariableCollectionResetRequested += VariableTool_CollectionResetRequested;
            tool.VariableRemoveRequested += VariableTool_VariableRemoveRequested;
            tool.VariableOrderChanged += VariableTool_VariableOrderChanged;
         }
         else
         {
            tool.VariableEditRequested -= VariableTool_VariableEditRequested;
            tool.LocalEditAcceptRequested -= VariableTool_LocalEditAcceptRequested;
            tool.VariableCollectionResetRequested -= VariableTool_CollectionResetRequested;
            tool.VariableRemoveRequested -= VariableTool_VariableRemoveRequested;
            tool.VariableOrderChanged -= VariableTool_VariableOrderChanged;
            foreach (var item in tool.Variables)
            {
               item.Cleanup();
            }
         }
      }

      /// <summary>
      /// Rebuilds the matching template collection in the tool's new order. The tool's IsBasic flag
      /// decides whether BasicData or GlobalVariables is cleared and refilled.
      /// </summary>
      private void VariableTool_VariableOrderChanged(object sender, EventArgs e)
      {
         var tool = (VariableTool)sender;
         if (tool.IsBasic)
         {
            TemplateDefinition.Template.BasicData.Clear();
            TemplateDefinition.Template.BasicData.AddRange(tool.Variables.Select(v => v.Variable));
         }
         else
         {
            TemplateDefinition.Template.GlobalVariables.Clear();
            TemplateDefinition.Template.GlobalVariables.AddRange(tool.Variables.Select(v => v.Variable));
         }
      }

      void VariableTool_LocalEditAcceptRequested(object sender, Variable variable)
      {
         AcceptVariableEdit(variable);
      }

      void VariableTool_VariableEditRequested(object sender, Variable variable)
      {
         EditVariable((VariableTool)sender, variable);
      }

      void Settings_ControlLabelFormatChanged(object sender, EventArgs e)
      {
         _editor.RebuildControlVisuals();
      }

      /// <summary>
      /// Needs a ribbon to have been handed over through InterfaceWithView, and a tab named
      /// "VariablesTab" to exist, because First throws when no tab matches. The editor is told
      /// whether the variable came from the basic or the complex collection.
      /// </summary>
      void EditVariable(VariableTool tool, Variable variable)
      {
         var ribbonManager = (ActiproRibbonManager)ApplicationContainer.Default.Resolve<RibbonManager>();
         ribbonManager.Ribbon.SelectedTab = ribbonManager.Ribbon.Tabs.First(t => t.Name == "VariablesTab");
         VariableEditor.UpdateVariable(variable, tool.IsBasic ? VariableTypeRequested.Basic : VariableTypeRequested.Complex);
         VariableEditor.Focus();
      }

      /// <summary>
      /// Looks the name up in basic data first and then in global variables, so a name present in
      /// both opens as basic. An unknown name is ignored.
      /// </summary>
      void Editor_VariableEditRequested(object sender, string variableName)
      {
         VariableTool tool;
         Variable variable;
         if (TemplateDefinition.Template.BasicData.TryGetVariableByName(variableName, out variable))
         {
            tool = _basicDataTool;
         }
         else if (TemplateDefinition.Template.GlobalVariables.TryGetVariableByName(variableName, out variable))
         {
            tool = _variablesTool;
         }
         else
         {
            return;
         }

         EditVariable(tool, variable);
      }

      /// <summary>
      /// Rebuilds whichever tool or tools the change type names from the template's current
      /// collections. Each property setter swaps event handlers and cleans up the old items. Any
      /// other change type throws, and the variable editor is refreshed with both collections
      /// afterwards.
      /// </summary>
      void Editor_VariableCollectionChanged(object sender, VariableCollectionChangeType type)
      {
         switch (type)
         {
            case VariableCollectionChangeType.Basic:
               BasicDataTool = _basicDataTool.WithVariables(TemplateDefinition.Template.BasicData);
               break;
            case VariableCollectionChangeType.Complex:
               VariablesTool = _variablesTool.WithVariables(TemplateDefinition.Template.GlobalVariables);
               break;
            case VariableCollectionChangeType.Both:
               BasicDataTool = _basicDataTool.WithVariables(TemplateDefinition.Template.BasicData);
               VariablesTool = _variablesTool.WithVariables(TemplateDefinition.Template.GlobalVariables);
               break;
            default:
               throw new ArgumentOutOfRangeException(nameof(type), type, null);
         }

         VariableEditor.UpdateVariableCollections(TemplateDefinition.Template.GlobalVariables, TemplateDefinition.Template.BasicData);
      }

      /// <summary>
      /// Passes the pattern's current membership in HiddenPatterns to the editor.
      /// </summary>
      void PatternManager_ToggleVisibilityRequested(object sender, Guid templatePatternId)
      {
         _editor.SetPatternVisibility(templatePatternId, TemplateDefinition.Template.HiddenPatterns.Contains(templatePatternId));
      }

      /// <summary>
      /// Collects the removed variable together with whatever GetAffectedVariables derives from it
      /// across the global variables. The answer from ShowRemoveVariablesConfirmation goes to the
      /// editor as the second argument.
      /// </summary>
      void VariableTool_VariableRemoveRequested(object sender, VariableEventArgs args)
      {
         _editor.RemoveVariables(
            EngineUtilities.GetAffectedVariables(
               args.Variable,
               TemplateDefinition.Template.GlobalVariables,
               new List<Variable>()),
            ShowRemoveVariablesConfirmation());
      }

      /// <summary>
      /// An empty list means nothing was removed, so nothing is done. Otherwise the first removed
      /// name decides which collection was reset. If it is in basic data, the affected set is
      /// computed from basic data against the global variables. If not, the whole global collection
      /// is passed.
      /// </summary>
      void VariableTool_CollectionResetRequested(object sender, string[] variableNamesRemoved)
      {
         if (variableNamesRemoved.Length == 0)
         {
            return;
         }

         var variables = TemplateDefinition.Template.BasicData.ContainsVariable(variableNamesRemoved[0]) ?
            new VariableCollection(EngineUtilities.GetAffectedVariables(
               TemplateDefinition.Template.BasicData,
               TemplateDefinition.Template.GlobalVariables)) :
            TemplateDefinition.Template.GlobalVariables;
         Editor.RemoveAllVariables(variables, ShowRemoveVariablesConfirmation());
      }

      /// <summary>
      /// When the prompt is switched off, the last remembered answer is reused. When it is shown,
      /// the answer is stored in RemoveControlsWithVariables. ShowRemoveVariableConfirmation is set
      /// to the negation of the dialog's out flag, so a true flag suppresses the prompt next time.
      /// </summary>
      bool ShowRemoveVariablesConfirmation()
      {
         if (!_settings.ShowRemoveVariableConfirmation)
         {
            return _settings.RemoveControlsWithVariables;
         }

         MessageBoxResult result = UniformMessageBox.ShowWarning(ApplicationContainer.TemplatesWindow,
            Plugin.Templates.UI.Properties.Resources.RemoveControlsWithVariablesConfirmationText, out var cancelled);
         _settings.ShowRemoveVariableConfirmation = !cancelled;
         bool remove = result == MessageBoxResult.Yes;
         _settings.RemoveControlsWithVariables = remove;
         return remove;
      }

      /// <summary>
      /// Hands the editor the old variable, the variables GetAffectedVariables derives from it in
      /// the global collection, and the replacement.
      /// </summary>
      void ReplaceVariable(Variable oldVariable, Variable newVariable)
      {
         Editor.ReplaceVariables(
            EngineUtilities.GetAffectedVariables(
               oldVariable,
               TemplateDefinition.Template.GlobalVariables,
               new List<Variable>()),
            oldVariable,
            newVariable);
      }

      /// <summary>
      /// A one-shot handler that detaches itself on the first Completed event and then moves focus
      /// to the editor view.
      /// </summary>
      void EditorCompleted(object sender, EventArgs eventArgs)
      {
         _editor.Completed -= EditorCompleted;
         _editor.View.Focus();
      }

      static Brush GetResourceBrush(FrameworkElement window, object key, Brush defaultBrush)
      {
         return (window.TryFindResource(key) as Brush) ?? defaultBrush;
      }

      /// <summary>
      /// Returns the shared name when every pattern has the same name, compared ordinally. For
      /// example, "A","A" gives "A", while "A","B" gives an empty string. No patterns at all also
      /// gives an empty string.
      /// </summary>
      static string GetName(IEnumerable<TemplatePattern> patterns)
      {
         var names = patterns.Select(p => p.Name).ToArray();
         if (names.Length == 0)
         {
            return "";
         }

         string first = names[0];
         return names.Skip(1).All(n => string.CompareOrdinal(first, n) == 0) ? first : string.Empty;
      }
      #endregion

      #region IServiceProvider Implementation
      /// <summary>
      /// Returns null for every service type.
      /// </summary>
      public object GetService(Type serviceType)
      {
         return null;
      }
      #endregion

      #region Implementation of IViewObtainer
      /// <summary>
      /// The view passes named parts in here. Only "TemplatesWindowRibbon" is handled: it becomes
      /// the ribbon used by EditVariable, and other names are ignored.
      /// </summary>
      public void InterfaceWithView(string name, object instance)
      {
         switch (name)
         {
            case "TemplatesWindowRibbon":
               ((ActiproRibbonManager)ApplicationContainer.Default.Resolve<RibbonManager>()).Ribbon = (ActiproSoftware.Windows.Controls.Ribbon.Ribbon)instance;
               break;
         }
      }
      #endregion

      #region Editing
      #region Properties
      public TemplateDefinition TemplateDefinition { get; }

      /// <summary>
      /// Created lazily on first read. In practice the constructor reads it, so it exists from
      /// construction on.
      /// </summary>
      public Manager UndoRedoManager => _undoRedoManager ??
         (_undoRedoManager = new Manager(_editor.GetPrimeUndoReport(), 50));

      public bool IsPatternPropertiesEnabled
      {
         get => _isPatternPropertiesEnabled;
         set => Set(() => IsPatternPropertiesEnabled, ref _isPatternPropertiesEnabled, value);
      }

      /// <summary>
      /// Empty unless every selected pattern has the same name; see GetName.
      /// </summary>
      public string SelectedPatternsName => GetName(_editor.Patterns.Selected);

      public bool IsPanelContentSelected
      {
         get => _isPanelContentSelected;
         set => Set(() => IsPanelContentSelected, ref _isPanelContentSelected, value);
      }

      /// <summary>
      /// Setting null first makes the panel see a change even when the same object is set again.
      /// Non-null content also selects the panel.
      /// </summary>
      public object PanelContent
      {
         get => _panelContent;
         set
         {
            Set(() => PanelContent, ref _panelContent, (object)null);
            Set(() => PanelContent, ref _panelContent, value);
            if (value != null)
            {
               IsPanelContentSelected = true;
            }
         }
      }
      #endregion

      #region Implementation of Event Handlers
      /// <summary>
      /// The editor raises this when a run or undo finishes. That re-enables RunEngine and tells
      /// the deferred handler in GeneratePatterns the result is ready.
      /// </summary>
      private void Editor_EngineCompleted(object sender, EngineDirection eventArgs)
      {
         _engineAvailable = true;
      }

      void Editor_PanelContentChanged(object sender, object newContent)
      {
         PanelContent = newContent;
      }

      /// <summary>
      /// Pattern properties are enabled only while at least one pattern is selected.
      /// </summary>
      void Editor_SelectedChanged(object sender, EventArgs e)
      {
         RaisePropertyChanged();
         IsPatternPropertiesEnabled = _editor.Patterns.Selected.Any();
      }

      /// <summary>
      /// Refreshes the apply-variables state, then updates each pattern image so that only patterns
      /// without applied variables stay selectable. First throws if an image's pattern is no longer
      /// in the template.
      /// </summary>
      void Editor_VariablesApplied(object sender, EngineDirection direction)
      {
         RaisePropertyChanged(() => AllPatternsVariablesApplied);
         PatternManager.PatternImages.ForEach(p =>
         {
            var templatePattern = TemplateDefinition.Template.TemplatePatterns.First(pat => pat.PersistentId == p.Configuration.Pattern.PersistentId);
            p.CanSelect = !templatePattern.VariablesApplied;
         });
      }

      void VariableEditor_AcceptRequested(object sender, Variable variable)
      {
         AcceptVariableEdit(variable);
      }

      /// <summary>
      /// Looks for the name in the variable's own collection first, and replaces the entry in place
      /// if it is found. If the name is instead in the other collection, the variable is moved
      /// across with the target kind. If it is in neither, it is added. For example, an edited
      /// basic variable "W" found only in the global tool is moved into basic data.
      /// </summary>
      void AcceptVariableEdit(Variable variable)
      {
         var isBasic = variable.IsBasic();
         var item = (isBasic ? _basicDataTool : _variablesTool).Variables.FirstOrDefault(v => v.Name == variable.Name);
         if (item != null)
         {
            ReplaceVariable(item.Variable, variable);
         }
         else
         {
            item = (isBasic ? _variablesTool : _basicDataTool).Variables.FirstOrDefault(v => v.Name == variable.Name);
            if (item != null)
            {
               _editor.MoveVariable(item.Variable, variable, isBasic);
            }
            else
            {
               _editor.AddVariable(variable, isBasic);
            }
         }
      }


      #endregion Implementation of Event Handlers

      #region Commands

      #region Implementation of CleanupRequired
      /// <summary>
      /// Detaches the handlers the constructor attached; Completed is not detached here because
      /// EditorCompleted removes itself. When the editor is still building visuals, its cleanup is
      /// handed to a background task instead of being run now.
      /// </summary>
      public override void Cleanup()
      {
         _settings.ControlLabelFormatChanged -= Settings_ControlLabelFormatChanged;
         PatternManager.ToggleVisibilityRequested -= PatternManager_ToggleVisibilityRequested;
         _editor.EngineCompleted -= Editor_EngineCompleted;
         _editor.SelectedChanged -= Editor_SelectedChanged;
         _editor.VariablesApplied -= Editor_VariablesApplied;
         _editor.PanelContentChanged -= Editor_PanelContentChanged;
         _editor.VariableCollectionChanged -= Editor_VariableCollectionChanged;
         _editor.CurrentStateChanged -= Editor_CurrentStateChanged;
         _editor.VariableEditRequested -= Editor_VariableEditRequested;
         VariableEditor.AcceptRequested -= VariableEditor_AcceptRequested;
         RegisterVariableToolEvents(_basicDataTool, false);
         RegisterVariableToolEvents(_variablesTool, false);
         if (_editor.IsBuildingVisuals)
         {
            Task.Factory.StartNew(SubsequentCleanup);
         }
         else
         {
            _editor.Cleanup();
         }
      }

      /// <summary>
      /// Waits 100 ms on a worker thread and then calls the editor's Cleanup on the UI dispatcher.
      /// If visuals are still being built after the wait, it returns without calling Cleanup.
      /// </summary>
      void SubsequentCleanup()
      {
         Thread.Sleep(100);
         if (_editor.IsBuildingVisuals)
         {
            return;
         }

         _dispatcher.Invoke(_editor.Cleanup);
      }
      #endregion

      RelayCommand _zoomAllCommand;
      public RelayCommand ZoomAllCommand => _zoomAllCommand ?? (_zoomAllCommand = new RelayCommand(ZoomAll, CanZoomAll));

      void ZoomAll()
      {
         ((IZoomableView)_editor)?.ZoomAll();
      }

      bool CanZoomAll()
      {
         return ((IZoomableView)_editor)?.CanZoomAll() ?? false;
      }

      RelayCommand _zoomSelectedCommand;
      public RelayCommand ZoomSelectedCommand => _zoomSelectedCommand ?? (_zoomSelectedCommand = new RelayCommand(ZoomSelected, CanZoomSelected));

      void ZoomSelected()
      {
         ((IZoomableView)_editor)?.ZoomSelected();
      }

      bool CanZoomSelected()
      {
         return ((IZoomableView)_editor)?.CanZoomSelected() ?? false;
      }

      RelayCommand<float> _setControlArrowSizeCommand;
      public RelayCommand<float> SetControlArrowSizeCommand => _setControlArrowSizeCommand ?? (_setControlArrowSizeCommand = new RelayCommand<float>(SetControlArrowSize));

      void SetControlArrowSize(float value)
      {
         _settings.ControlArrowSize = value;
      }

      RelayCommand<float> _setControlLabelSizeCommand;
      public RelayCommand<float> SetControlLabelSizeCommand => _setControlLabelSizeCommand ?? (_setControlLabelSizeCommand = new RelayCommand<float>(SetControlLabelSize));

      void SetControlLabelSize(float value)
      {
         _settings.ControlLabelSize = value;
      }

      RelayCommand _preferencesCommand;

      public RelayCommand PreferencesCommand =>
         _preferencesCommand ?? (_preferencesCommand = new RelayCommand(ShowPreferences));

      void ShowPreferences()
      {
         PreferencesDialog.ShowDialog(ApplicationContainer.TemplatesWindow, _settings);
      }

      /// <summary>
      /// When the prompt is switched off, cancelling proceeds without asking. Otherwise only a Yes
      /// answer proceeds. The dialog's out flag, negated, decides whether the prompt is shown next
      /// time.
      /// </summary>
      public bool ShowCancelConfirmation()
      {
         if (!_settings.ShowCancelConfirmation)
         {
            return true;
         }

         MessageBoxResult result = UniformMessageBox.ShowConfirmation(ApplicationContainer.TemplatesWindow,
            Plugin.Templates.UI.Properties.Resources.CancelConfirmationText, out var cancelled);
         _settings.ShowCancelConfirmation = !cancelled;
         return (result == MessageBoxResult.Yes);
      }

      /// <summary>
      /// Finalizes as Cancel before closing, so Cancelled subscribers run while the window is still
      /// open.
      /// </summary>
      void Exit()
      {
         if (ShowCancelConfirmation())
         {
            FinalizeEdits(TemplatesFinalizationMode.Cancel);
            ApplicationContainer.TemplatesWindow.Close();
         }
      }

      RelayCommand _exitCommand;

      public RelayCommand ExitCommand =>
         _exitCommand ?? (_exitCommand = new RelayCommand(Exit));

      public bool InteriorPointsExposed => TemplateDefinition.Template.ExposeInteriorPoints;

      /// <summary>
      /// Shown only before interior points are hidden. When it is switched off, the answer counts
      /// as yes.
      /// </summary>
      bool ShowRemoveInteriorPointsConfirmation()
      {
         if (!_settings.ShowRemoveInteriorPointsConfirmation)
         {
            return true;
         }

         MessageBoxResult result = UniformMessageBox.ShowConfirmation(ApplicationContainer.TemplatesWindow,
            Plugin.Templates.UI.Properties.Resources.RemoveInteriorPointsConfirmation, out var cancelled);
         _settings.ShowRemoveInteriorPointsConfirmation = !cancelled;
         return (result == MessageBoxResult.Yes);
      }

      /// <summary>
      /// Asks for confirmation only when the points are currently exposed, then toggles the state
      /// in the editor. InteriorPointsExposed is raised afterwards so the ribbon toggle shows the
      /// template's new value.
      /// </summary>
      void ExposeInteriorPoints()
      {
         if (TemplateDefinition.Template.ExposeInteriorPoints && !ShowRemoveInteriorPointsConfirmation())
         {
            return;
         }

         _editor.ExposeInteriorPoints(!TemplateDefinition.Template.ExposeInteriorPoints);
         RaisePropertyChanged(() => InteriorPointsExposed);
      }

      RelayCommand _exposeInteriorPointsCommand;

      public RelayCommand ExposeInteriorPointsCommand =>
         _exposeInteriorPointsCommand ?? (_exposeInteriorPointsCommand = new RelayCommand(ExposeInteriorPoints));

      /// <summary>
      /// The flag is stored before the editor starts or stops grouping. Editor_CurrentStateChanged
      /// clears it through this setter, so the editor's StopGrouping also runs when grouping ends
      /// from the editor's side.
      /// </summary>
      public bool IsGrouping
      {
         get => _isGrouping;
         set
         {
            Set(() => IsGrouping, ref _isGrouping, value);
            if (value)
            {
               _editor.BeginGrouping();
            }
            else
            {
               _editor.StopGrouping(true);
            }
         }
      }
      void GroupEntities()
      {
         IsGrouping = !IsGrouping;
      }

      /// <summary>
      /// Grouping needs exactly one selected pattern that has no variables applied.
      /// </summary>
      bool CanGroupEntities()
      {
         return _editor.IsOnePatternSelected && !_editor.SelectedPattern.VariablesApplied;
      }

      RelayCommand _groupEntitiesCommand;

      public RelayCommand GroupEntitiesCommand =>
         _groupEntitiesCommand ?? (_groupEntitiesCommand = new RelayCommand(GroupEntities, CanGroupEntities));

      /// <summary>
      /// Always asks, with Yes and No buttons, and does nothing unless the answer is Yes.
      /// </summary>
      void RemoveAllControls()
      {
         if (UniformMessageBox.ShowConfirmation(ApplicationContainer.TemplatesWindow,
            Plugin.Templates.UI.Properties.Resources.RemoveAllControlsConfirmation,
            MessageBoxButton.YesNo) != MessageBoxResult.Yes)
         {
            return;
         }

         _editor.RemoveAllControls();
      }

      RelayCommand _removeAllControlsCommand;

      public RelayCommand RemoveAllControlsCommand =>
         _removeAllControlsCommand ?? (_removeAllControlsCommand = new RelayCommand(RemoveAllControls, CanActivateEditorTool));

      static void ResetLayout()
      {
         ApplicationContainer.Default.Resolve<DockingManager>().ResetLayout();
      }

      RelayCommand _resetLayoutCommand;

      public RelayCommand ResetLayoutCommand =>
         _resetLayoutCommand ?? (_resetLayoutCommand = new RelayCommand(ResetLayout));

      public RelayCommand ResetVisualsCommand => _resetVisualsCommand ?? (_resetVisualsCommand = new RelayCommand(ResetVisuals));

      void ResetVisuals()
      {
         _editor.ResetVisuals();
      }

      /// <summary>
      /// Finalizes as Done, which restores applied patterns and saves, before the window closes.
      /// </summary>
      void Done()
      {
         FinalizeEdits(TemplatesFinalizationMode.Done);
         ApplicationContainer.TemplatesWindow.Close();
      }

      RelayCommand _doneCommand;

      public RelayCommand DoneCommand =>
         _doneCommand ?? (_doneCommand = new RelayCommand(Done));

      bool CanGeneratePatterns()
      {
         return _editor.Patterns.Count > 0;
      }

      /// <summary>
      /// Does nothing without generation rights. If the targeted patterns already have variables
      /// applied, it finalizes and closes at once. Otherwise it has to run the engine first and
      /// finish once the run completes.
      /// </summary>
      void GeneratePatterns()
      {
         if (!TemplatesGenerationRightsHelper.CheckRights(_rightsManagement))
         {
            return;
         }

         if (!AllPatternsVariablesApplied)
         {
            //Apply variables and generate
            void EventHandler(object sender, EngineDirection args)
            {
               _editor.EngineCompleted -= EventHandler;
               FinalizeEdits(TemplatesFinalizationMode.Generate);
               ApplicationContainer.TemplatesWindow.Close();
            }
            // A run is already in progress, so this request is dropped.
            if (!_engineAvailable)
            {
               return;
            }
            _editor.EngineCompleted += EventHandler;
            RunEngine();
            // RunEngine leaves the flag true when it did not start a run, or when the run already
            // finished. The handler is then detached so it cannot fire on a later, unrelated run.
            if (_engineAvailable)
            {
               _editor.EngineCompleted -= EventHandler;
            }
         }
         else
         {
            FinalizeEdits(TemplatesFinalizationMode.Generate);
            ApplicationContainer.TemplatesWindow.Close();
         }
      }

      RelayCommand _generateCommand;

      public RelayCommand GenerateCommand =>
         _generateCommand ?? (_generateCommand = new RelayCommand(GeneratePatterns, CanGeneratePatterns));

      void Measure()
      {
         IsMeasuring = !IsMeasuring;
      }

      RelayCommand _measureCommand;

      public RelayCommand MeasureCommand =>
         _measureCommand ?? (_measureCommand = new RelayCommand(Measure));

      void ActivateSelector()
      {
         _editor.GoToDefaultState();
      }

      RelayCommand _activateSelectorCommand;

      public RelayCommand ActivateSelectorCommand =>
         _activateSelectorCommand ?? (_activateSelectorCommand = new RelayCommand(ActivateSelector));

      /// <summary>
      /// Used as the can-execute check of RemoveAllControlsCommand.
      /// </summary>
      bool CanActivateEditorTool()
      {
         return _editor.CanActivateTool();
      }

      void Undo()
      {
         UndoRedoManager.Undo();
      }

      /// <summary>
      /// Undo and redo are allowed only while the editor is idle or hovering, so no operation in
      /// progress is undone midway.
      /// </summary>
      bool CanUndo()
      {
         return Editor.CurrentState is None ||
                Editor.CurrentState is Hovering;
      }

      RelayCommand _undoCommand;

      public RelayCommand UndoCommand =>
         _undoCommand ?? (_undoCommand = new RelayCommand(Undo, CanUndo));

      void Redo()
      {
         UndoRedoManager.Redo();
      }

      bool CanRedo()
      {
         return Editor.CurrentState is None ||
                Editor.CurrentState is Hovering;
      }

      RelayCommand _redoCommand;
      public RelayCommand RedoCommand => _redoCommand ?? (_redoCommand = new RelayCommand(Redo, CanRedo));

      public bool IsSelectingGroups
      {
         get => _isSelectingGroups;
         set
         {
            Set(() => IsSelectingGroups, ref _isSelectingGroups, value);
            if (value)
            {
               _editor.BeginSelectingGroup();
            }
            else
            {
               _editor.StopSelectingGroup();
            }
         }
      }

      void ActivateGroupSelector()
      {
         IsSelectingGroups = !IsSelectingGroups;
      }

      /// <summary>
      /// Group selection needs exactly one selected pattern that has no variables applied and has
      /// at least one group.
      /// </summary>
      private bool CanActivateGroupSelector()
      {
         return _editor.IsOnePatternSelected && !_editor.SelectedPattern.VariablesApplied && _editor.SelectedPattern.Groups.Any();
      }

      RelayCommand _activateGroupSelectorCommand;

      public RelayCommand ActivateGroupSelectorCommand =>
         _activateGroupSelectorCommand ?? (_activateGroupSelectorCommand = new RelayCommand(ActivateGroupSelector, CanActivateGroupSelector));

      public bool IsSelecting
      {
         get => _isSelecting;
         set => Set(() => IsSelecting, ref _isSelecting, value);
      }

      public bool IsMeasuring
      {
         get => _isMeasuring;
         set
         {
            Set(() => IsMeasuring, ref _isMeasuring, value);
            if (value)
            {
               _editor.BeginMeasuring();
            }
            else
            {
               _editor.StopMeasuring();
            }
         }
      }

      /// <summary>
      /// When the editor leaves navigation, the state carried by the event decides which mode
      /// toggle to clear: measuring, grouping or group selection. Each clear goes through its
      /// setter, so the editor's matching Stop call runs. IsSelecting goes false when the current
      /// state is an in-use state. It also goes false when the current state is navigation and the
      /// event's state is an in-use state. In every other case it is true.
      /// </summary>
      void Editor_CurrentStateChanged(object sender, State eventArgs)
      {
         bool instanceOfNavigationState = _editor.CurrentState is INavigationState;
         if (!instanceOfNavigationState)
         {
            if (eventArgs is Measuring)
            {
               IsMeasuring = false;
            }
            else if (eventArgs is Grouping)
            {
               IsGrouping = false;
            }
            else if (eventArgs is SelectingGroup)
            {
               IsSelectingGroups = false;
            }
         }

         if (_editor.CurrentState is IEditorInUseState ||
               (instanceOfNavigationState && eventArgs is IEditorInUseState))
         {
            IsSelecting = false;
         }
         else
         {
            IsSelecting = true;
         }
      }

      RelayCommand _importCommand;
      public RelayCommand ImportCommand => _importCommand ?? (_importCommand = new RelayCommand(ImportVariables));
      static readonly string VariableImportFileFilters;

      /// <summary>
      /// Builds the open-dialog filter once for the four importable kinds: .var, .project,
      /// .templates and .tpl. The placement argument adds no all-files entry.
      /// </summary>
      static TemplatesWindowContext()
      {
         var extensionMapping = new Dictionary<string, string[]> { { Plugin.Templates.UI.Properties.Resources.VarFileDescription, new[] { ".var" } }, { Quaneren.Presentation.Core.Properties.Resources.ProjectFileDescription, new[] { ".project" } }, { Plugin.Templates.UI.Properties.Resources.TemplatesFileDescription, new[] { ".templates" } }, { Plugin.Templates.UI.Properties.Resources.TplFileDescription, new[] { ".tpl" } } };
         VariableImportFileFilters = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.None, true, extensionMapping);
      }

      /// <summary>
      /// Asks for a single file and stops on cancel. It reports an error when the name is empty or
      /// the file does not exist. Otherwise it extracts and combines the file's variables. Any
      /// exception during extraction or merging shows a generic import error instead of
      /// propagating.
      /// </summary>
      void ImportVariables()
      {
         var dialog = new System.Windows.Forms.OpenFileDialog
         {
            Filter = VariableImportFileFilters,
            Multiselect = false,
            Title = Plugin.Templates.UI.Properties.Resources.ImportVariables
         };
         if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
         {
            return;
         }
         string fileName = dialog.FileName;
         if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
         {
            UniformMessageBox.ShowError(ApplicationContainer.TemplatesWindow, Plugin.Templates.UI.Properties.Resources.ErrorFileNotFound);
            return;
         }
         try
         {
            var variables = (TemplatesEngineFileUtility.ExtractVariables(fileName).GetCombinedCollection());
            // Variables with type conflicts are reported. They are then removed along with every
            // variable GetAffectedVariables ties to them, so nothing imported depends on a dropped
            // variable. If nothing remains, the merge is skipped.
            var conflictingVariables = variables.FindVariableTypeConflicts();
            if (conflictingVariables.Any())
            {
               VariableTypeErrorDialog.Show(conflictingVariables);
            }
            foreach (var variable in EngineUtilities.GetAffectedVariables(conflictingVariables, variables))
            {
               variables.Remove(variable);
            }
            if (variables.Any())
            {
               MergeImportedVariables(variables);
            }
         }
         catch (Exception)
         {
            UniformMessageBox.ShowError(ApplicationContainer.TemplatesWindow, Plugin.Templates.UI.Properties.Resources.ErrorUnableToImportVariables);
         }
      }

      /// <summary>
      /// Pairs each imported variable with an existing one of the same name, checking basic data
      /// before global variables. When no names clash, the editor receives an empty resolution set.
      /// For clashes, the dialog is given the pairs plus every current and imported name.
      /// Cancelling the dialog aborts the whole import.
      /// </summary>
      void MergeImportedVariables(VariableCollection variables)
      {
         List<KeyValuePair<Variable, Variable>> possibleConflicts = new List<KeyValuePair<Variable, Variable>>();

         foreach (var variable in variables)
         {
            Variable existingVariable;
            if (BasicData.TryGetVariableByName(variable.Name, out existingVariable))
            {
               possibleConflicts.Add(new KeyValuePair<Variable, Variable>(variable, existingVariable));
            }
            else if (Variables.TryGetVariableByName(variable.Name, out existingVariable))
            {
               possibleConflicts.Add(new KeyValuePair<Variable, Variable>(variable, existingVariable));
            }
         }

         var conflictResolutions = new VariableConflictResolutions();
         if (possibleConflicts.Any())
         {
            var currentVariableNames = Variables.Select(v => v.Name).ToList();
            currentVariableNames.AddRange(BasicData.Select(v => v.Name));
            currentVariableNames.AddRange(variables.Select(v => v.Name));
            if (!ImportVariablesDialog.Show(possibleConflicts, currentVariableNames, out conflictResolutions))
            {
               return;
            }

            if (conflictResolutions.Any())
            {
               // Only MakeNew resolutions rename the imported variable here. The other operations
               // are passed on to the editor untouched.
               conflictResolutions.ForEach((v, r) =>
               {
                  if (r.Operation == ConflictResolutionOperation.MakeNew)
                  {
                     variables.ReplaceName(v, r.NewName);
                  }
               });
            }
         }

         _editor.ImportVariables(variables, conflictResolutions);
      }

      /// <summary>
      /// Deletes the temporary save file, waiting for the deletion, before writing the template to
      /// the same path.
      /// </summary>
      void Save()
      {
         FileUtilities.DeleteFileAndWait(_projectInfo.TemporarySaveFilePath);
         TemplatesEngineFileUtility.SaveTemplate(TemplateDefinition.Template, _projectInfo.TemporarySaveFilePath, true);
      }

      public TemplatesFinalizationMode? SelectedFinalizationMode { get; private set; }
      /// <summary>
      /// Records the mode, then raises Cancelled for Cancel and Accepted otherwise. Generate sends
      /// the selected patterns, or every visible pattern when none are selected, with the flag
      /// true. The other modes send all template patterns with false. Subscribers see the patterns
      /// before any restoration. After that, Done and Generate replace every applied pattern with
      /// its original from OriginalEnginePatterns and save. That lookup throws if an original is
      /// missing.
      /// </summary>
      public void FinalizeEdits(TemplatesFinalizationMode mode)
      {
         SelectedFinalizationMode = mode;
         var eventHandler = mode == TemplatesFinalizationMode.Cancel ? Cancelled : Accepted;
         if (eventHandler != null)
         {
            TemplatesClosedEventArgs args;
            if (mode == TemplatesFinalizationMode.Generate)
            {
               args = new TemplatesClosedEventArgs(_editor.Patterns.Selected.Any() ? _editor.Patterns.Where(p => p.Value.IsSelected).Select(p => p.Key).ToList() : TemplateDefinition.Template.TemplatePatterns.Where(p => !_editor.IsPatternHidden(p)).ToList(), true);
            }
            else
            {
               args = new TemplatesClosedEventArgs(TemplateDefinition.Template.TemplatePatterns, false);
            }

            eventHandler(this, args);
         }

         if (mode != TemplatesFinalizationMode.Cancel)
         {
            TemplateDefinition.Template.ReplacePatterns(
               TemplateDefinition.Template.TemplatePatterns.Where(p => p.VariablesApplied).ToDictionary(p => p, p => TemplateDefinition.OriginalEnginePatterns[p.PersistentId]));
            Save();
         }
      }

      public event EventHandler<TemplatesClosedEventArgs> Cancelled;
      public event EventHandler<TemplatesClosedEventArgs> Accepted;

      /// <summary>
      /// Ignored while a run is in progress. Otherwise the flag is cleared and the engine is either
      /// undone, when the targeted patterns already have variables applied, or run. A false result
      /// restores the flag at once. On success it stays false until Editor_EngineCompleted sets it
      /// back.
      /// </summary>
      void RunEngine()
      {
         if (!_engineAvailable)
         {
            return;
         }

         _engineAvailable = false;
         try
         {
            if (!(AllPatternsVariablesApplied ? _editor.UndoEngine() : _editor.RunEngine()))
            {
               _engineAvailable = true;
            }
         }
         catch (Exception exception)
         {
            _engineAvailable = true;
            // An AggregateException holding a TemplatesEngineException gets the engine error shown
            // in the editor, from that exception's inner exception, and in the engine error
            // dialog. Any other failure shows its message and stack trace in a message box. Either
            // way the flag has already been restored.
            if (exception is AggregateException aggregateException)
            {
               if (aggregateException.InnerExceptions.Any(e => e is global::Templates.Engine.Exceptions.TemplatesEngineException))
               {
                  var engineException = (global::Templates.Engine.Exceptions.TemplatesEngineException)aggregateException.InnerExceptions.FirstOrDefault(e => e is global::Templates.Engine.Exceptions.TemplatesEngineException);
                  if (engineException != null)
                  {
                     _editor.DisplayEngineError(engineException.InnerException);
                     EngineErrorDialog.Show(engineException);
                     return;
                  }
               }
            }

            UniformMessageBox.ShowError(ApplicationContainer.TemplatesWindow, exception.Message + "\n\n" + exception.StackTrace);
         }
      }

      RelayCommand _runEngineCommand;

      public RelayCommand RunEngineCommand =>
         _runEngineCommand ?? (_runEngineCommand = new RelayCommand(RunEngine));

      #endregion Commands

      #endregion Editing

      #region Apply Variables

      /// <summary>
      /// False when there are no patterns. Otherwise it checks the visible selected patterns when
      /// any pattern is selected, and all visible patterns when none are. Because All over an empty
      /// set is true, a selection made only of hidden patterns also counts as applied.
      /// </summary>
      public bool AllPatternsVariablesApplied => _editor.Patterns.Any() && (_editor.Patterns.Selected.Any() ?
                                                    _editor.Patterns.Where(p => !_editor.IsPatternHidden(p.Key) && p.Value.IsSelected).All(p => p.Value.VariablesApplied) :
                                                    _editor.Patterns.Where(p => !_editor.IsPatternHidden(p.Key)).All(p => p.Value.VariablesApplied));

      /// <summary>
      /// Picks the 32×32 "on" or "off" image from the same test RunEngine uses to choose between
      /// undoing and running.
      /// </summary>
      public object ApplyVariablesIcon => AllPatternsVariablesApplied ? BindImageExtension.Get("ApplyVariablesOn", 32, 32, this) : BindImageExtension.Get("ApplyVariablesOff", 32, 32, this);

      #endregion // Apply Variables

      #region Fields

      readonly Dispatcher _dispatcher;
      readonly TemplatesEditor _editor;
      string _fileName;
      readonly ProjectInfo _projectInfo;
      readonly RightsManagementBase _rightsManagement;
      readonly TemplatesSettings _settings;
      bool _isPatternPropertiesEnabled;
      /// <summary>
      /// Starts true, so the panel begins selected.
      /// </summary>
      bool _isPanelContentSelected = true;
      object _panelContent;
      /// <summary>
      /// Starts true. It is false only while an engine run or undo is pending, and RunEngine and
      /// GeneratePatterns both check it.
      /// </summary>
      bool _engineAvailable = true;
      VariableTool _basicDataTool;
      VariableTool _variablesTool;
      Manager _undoRedoManager;
      RelayCommand _resetVisualsCommand;
      bool _isGrouping;
      bool _isSelectingGroups;
      bool _isSelecting;
      bool _isMeasuring;

      #endregion
   }
}

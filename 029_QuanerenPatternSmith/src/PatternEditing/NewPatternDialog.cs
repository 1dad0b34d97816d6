/*
 * Collects the choices for turning the editor's current selection into a new pattern, and reports
 * which follow-up action the user picked. ShowDialog builds this view model from the editor and
 * hosts it in a NewPatternWindow as the data context. After the modal window closes, ShowDialog
 * saves the remove-entities preference through Cleanup. The constructor takes the initial name
 * from the pattern being edited. Only when interactive entities are selected does it group them to
 * decide whether they form a closed perimeter. Each of the four commands stores its
 * NewPatternDialogAction in Action and raises CloseRequested; the caller reads Action once
 * ShowDialog returns a non-null result.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Graphs;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Pattern;
using System;
using System.Linq;
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.PatternEditing
{
    /// <summary>
    /// View model bound by NewPatternWindow. Property setters use Set, so bound controls see
    /// changes, while get-only properties are fixed at construction.
    /// </summary>
    public class NewPatternDialog :
        ObservableObject
    {
        #region NewPatternDialog(Quaneren.Presentation.Pattern.IEditor editor)

        public NewPatternDialog(IEditor editor)
        {
            // The cast requires the settings source to supply a PatternEditorSettings; any other
            // type throws InvalidCastException here.
            Settings = (PatternEditorSettings)editor.EditingSource.SettingsSource.PatternEditorSettings;

            // Property editing is offered only when at least one interactive entity is selected.
            // With an empty selection, the perimeter fields keep their false defaults.
            IsPropertiesEnabled = editor.EntityVisuals.SelectedInteractive.Any();

            Pattern pattern = editor.EditingSource.EditablePattern;
            _patternName = pattern.Name;

            // Starts from the last saved choice, which Cleanup writes back.
            _isRemovingSelectedEntities = Settings.NewPatternRemoveEntities;

            if (IsPropertiesEnabled)
            {
                // Groups the selection into continuous cycles with no direction constraint, using
                // the pattern's perimeter options and the given tolerance.
                EntityGroupResult result = new EntityCollection(editor.EntityVisuals.SelectedInteractive)
                    .GetGroupedEntities(pattern.PerimeterOptions, DirectionConstraint.None, CycleGroups.Continuous, 0.011);

                // A closed perimeter both pre-ticks IsElementPerimeter and enables that choice; an
                // open one leaves both false.
                _isElementPerimeter = result.PerimeterIsClosed;
                IsPerimeterSelectionEnabled = _isElementPerimeter;
            }
        }

        public override void Cleanup()
        {
            Settings.NewPatternRemoveEntities = _isRemovingSelectedEntities;
            Settings.SettingsSource.Save();
            base.Cleanup();
        }

        #endregion
        #region static NewPatternDialog ShowDialog(System.Windows.Window owner, Quaneren.Presentation.Pattern.IEditor editor)

        public static NewPatternDialog ShowDialog(System.Windows.Window owner, IEditor editor)
        {
            NewPatternDialog data = new NewPatternDialog(editor);

            NewPatternWindow window = new NewPatternWindow()
            {
                DataContext = data,
                Owner = owner
            };

            bool? dialogResult = window.ShowDialog();

            // Cleanup runs before the result check, so the remove-entities preference is saved
            // even when the window is cancelled.
            data.Cleanup();
            // Any result other than true, including null, yields null, so callers treat it as
            // cancelled.
            if (dialogResult != true)
                return null;

            return data;
        }

        #endregion

        #region Settings

        private string _patternName;
        private bool _isElementPerimeter;
        private bool _isRemovingSelectedEntities;

        public PatternEditorSettings Settings
        {
            get;
        }

        #endregion
        #region PatternName

        public string PatternName
        {
            get { return _patternName; }
            set { Set(() => PatternName, ref _patternName, value); }
        }

        #endregion
        #region IsPropertiesEnabled

        public bool IsPropertiesEnabled
        {
            get;
        }

        #endregion
        #region IsPerimeterSelectionEnabled

        public bool IsPerimeterSelectionEnabled
        {
            get;
        }

        #endregion
        #region IsElementPerimeter

        public bool IsElementPerimeter
        {
            get { return _isElementPerimeter; }
            set { Set(() => IsElementPerimeter, ref _isElementPerimeter, value); }
        }

        #endregion
        #region IsRemovingSelectedEntities

        public bool IsRemovingSelectedEntities
        {
            get { return _isRemovingSelectedEntities; }
            set { Set(() => IsRemovingSelectedEntities, ref _isRemovingSelectedEntities, value); }
        }

        #endregion
        #region Action

        /// <summary>
        /// Stays at its default until one of the four commands runs; read it only from an instance
        /// that ShowDialog returned.
        /// </summary>
        public NewPatternDialogAction Action
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised by every command with an argument of true after Action is set, so a handler
        /// already sees the chosen action.
        /// </summary>
        public event EventHandler<CloseWindowEventArgs> CloseRequested;

        #endregion

        #region StartCommand

        private void Start()
        {
            Action = NewPatternDialogAction.Start;
            CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
        }

        private RelayCommand _startCommand;
        /// <summary>
        /// Created lazily on first access and reused afterwards, so bindings get the same instance.
        /// </summary>
        public RelayCommand StartCommand
        {
            get
            {
                if (_startCommand is null)
                    _startCommand = new RelayCommand(Start);
                return _startCommand;
            }
        }

        #endregion
        #region StayCommand

        private void Stay()
        {
            Action = NewPatternDialogAction.Stay;
            CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
        }

        private RelayCommand _stayCommand;
        public RelayCommand StayCommand
        {
            get
            {
                if (_stayCommand is null)
                    _stayCommand = new RelayCommand(Stay);
                return _stayCommand;
            }
        }

        #endregion
        #region EditCommand

        private void Edit()
        {
            Action = NewPatternDialogAction.Edit;
            CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
        }

        private RelayCommand _editCommand;
        public RelayCommand EditCommand
        {
            get
            {
                if (_editCommand is null)
                    _editCommand = new RelayCommand(Edit);
                return _editCommand;
            }
        }

        #endregion
        #region CloseEditorCommand

        private void CloseEditor()
        {
            Action = NewPatternDialogAction.CloseEditor;
            CloseRequested?.Invoke(this, new CloseWindowEventArgs(true));
        }

        private RelayCommand _closeEditorCommand;
        public RelayCommand CloseEditorCommand
        {
            get
            {
                if (_closeEditorCommand is null)
                    _closeEditorCommand = new RelayCommand(CloseEditor);
                return _closeEditorCommand;
            }
        }
        #endregion
    }
}

/*
 * Property panel model for a measured-length adjuster whose only editable property is its variable
 * name. The name is checked against the template's basic data and global variables. Pressing
 * Return with a valid name calls ControlPropertyChanged, and GetNewControl then builds the
 * replacement as the current control with the new name. Errors are shown through NameError and
 * NameErrorMessage.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.TemplateEditing.VariableEditing;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.Tools.Properties.Adjusters.MeasuredLength
{
    internal sealed class MeasuredLengthAdjusterProperties : AdjusterProperties
    {
        #region Fields

        private string _variableName;
        private bool _nameError;
        private string _nameErrorMessage;
        private object _view;
        private RelayCommand<KeyEventArgs> _keyDownCommand;

        #endregion

        // ReSharper disable once SuggestBaseTypeForParameter
        public MeasuredLengthAdjusterProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType)
        {
            // A null control starts with an empty name, so the setter's Equals call always has a
            // value to work on.
            _variableName = control != null ? control.VariableName : "";
        }

        #region Properties

        public override object PropertiesView => _view ?? (_view = new PropertiesView { DataContext = this });

        public override string VariableName
        {
            get => _variableName;
            set
            {
                // An unchanged name is neither checked again nor raised.
                if (_variableName.Equals(value)) return;
                // A valid non-empty name clears an earlier error, and an invalid one sets the
                // error through CheckName. An empty name leaves the flag as it was. The value is
                // stored in every case, so Return is where an invalid name is refused.
                if (!string.IsNullOrEmpty(value) && CheckName(value)) NameError = false;
                Set(() => VariableName, ref _variableName, value);
            }
        }

        public bool NameError
        {
            get => _nameError;
            set => Set(() => NameError, ref _nameError, value);
        }

        public string NameErrorMessage
        {
            get => _nameErrorMessage;
            set => Set(() => NameErrorMessage, ref _nameErrorMessage, value);
        }

        public RelayCommand<KeyEventArgs> KeyDownCommand => _keyDownCommand ?? (_keyDownCommand = new RelayCommand<KeyEventArgs>(OnKeyDown));

        #endregion

        #region Methods

        private void OnKeyDown(KeyEventArgs args)
        {
            // Only Return commits, and only when the stored name passes CheckName; otherwise the
            // error stays shown.
            if (args.Key != Key.Return || !CheckName(_variableName)) return;
            ControlPropertyChanged();
        }

        protected override Control GetNewControl()
        {
            return Control.With(_variableName);
        }

        private bool CheckName(string name)
        {
            // The name is tested against the combined basic-data and global variables;
            // VariableEditor turns that result into a message and the ok flag.
            var result = EngineUtilities.CheckVariableName(name, VariableCollection.GetCombinedVariables(Editor.TemplateDefinition.Template.BasicData,
                Editor.TemplateDefinition.Template.GlobalVariables));
            var error = VariableEditor.GetVariableNameError(name, result, out var ok);
            if (ok) return true;
            SetError(error);
            return false;
        }

        /// <summary>
        /// Raises the flag first, then the message text.
        /// </summary>
        private void SetError(string error)
        {
            NameError = true;
            NameErrorMessage = error;
        }

        #endregion
    }
}

/*
 * Dialog asking what to do with unsaved changes. The enum lists the three answers; the dependency
 * properties hold the texts and flags the window shows; each command stores its answer in the
 * private Result and closes the window. The static ShowDialog builds the window with its owner,
 * blocks until it closes, then hands back Result and the do-for-all flag. Closing by any other
 * means leaves Result at Cancel.
 */
using System.Windows;
using Quaneren.Presentation.Core.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Common.UI
{
    public enum UnsavedProjectAction
    {
        Save,
        DontSave,
        Cancel
    }

    public partial class UnsavedChangesWindow
    {
        /// <summary>
        /// Registered as dependency properties so the window's bindings see changes; string ones
        /// default to null, bool ones to false.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(UnsavedChangesWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty SaveDescriptionProperty = DependencyProperty.Register(
            "SaveDescription", typeof(string), typeof(UnsavedChangesWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty DontSaveDescriptionProperty = DependencyProperty.Register(
            "DontSaveDescription", typeof(string), typeof(UnsavedChangesWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty CancelDescriptionProperty = DependencyProperty.Register(
            "CancelDescription", typeof(string), typeof(UnsavedChangesWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty MultipleItemsProperty = DependencyProperty.Register(
            "MultipleItems", typeof(bool), typeof(UnsavedChangesWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty DoForAllItemsProperty = DependencyProperty.Register(
            "DoForAllItems", typeof(bool), typeof(UnsavedChangesWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty DoForAllLabelProperty = DependencyProperty.Register(
            "DoForAllLabel", typeof(string), typeof(UnsavedChangesWindow), new PropertyMetadata(null));

        private RelayCommand _saveCommand;
        private RelayCommand _dontSaveCommand;
        private RelayCommand _cancelCommand;

        /// <summary>
        /// Starts at Cancel so that a window closed without pressing a button reports Cancel.
        /// </summary>
        private UnsavedProjectAction Result { get; set; } = UnsavedProjectAction.Cancel;

        /// <summary>
        /// Leaves every text property null and Result at Cancel.
        /// </summary>
        public UnsavedChangesWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The item string is formatted into each button description and into the do-for-all label,
        /// so one item name shows up in all four texts.
        /// </summary>
        public UnsavedChangesWindow(string text, string item, bool multipleItems)
        {
            InitializeComponent();

            Text = text;
            MultipleItems = multipleItems;

            SaveDescription = string.Format(Presentation.Core.Properties.Resources.SaveDescription, item);
            DontSaveDescription = string.Format(Presentation.Core.Properties.Resources.DontSaveDescription, item);
            CancelDescription = string.Format(Presentation.Core.Properties.Resources.CancelDescription, item);

            DoForAllLabel = string.Format(Common.UI.Properties.Resources.DoForAllItems, item);

            // Runs after InitializeComponent, since SaveButton exists only once the markup is
            // loaded.
            SaveButton.Focus();
        }

        /// <summary>
        /// Each command is created on first access and cached in its field, so every binding gets
        /// the same instance.
        /// </summary>
        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(Save));
        private void Save()
        {
            Result = UnsavedProjectAction.Save;
            Close();
        }

        public RelayCommand DontSaveCommand => _dontSaveCommand ?? (_dontSaveCommand = new RelayCommand(DontSave));
        private void DontSave()
        {
            Result = UnsavedProjectAction.DontSave;
            Close();
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));
        private void Cancel()
        {
            Result = UnsavedProjectAction.Cancel;
            Close();
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string SaveDescription
        {
            get => (string)GetValue(SaveDescriptionProperty);
            set => SetValue(SaveDescriptionProperty, value);
        }

        public string DontSaveDescription
        {
            get => (string)GetValue(DontSaveDescriptionProperty);
            set => SetValue(DontSaveDescriptionProperty, value);
        }

        public string CancelDescription
        {
            get => (string)GetValue(CancelDescriptionProperty);
            set => SetValue(CancelDescriptionProperty, value);
        }

        public bool MultipleItems
        {
            get => (bool)GetValue(MultipleItemsProperty);
            set => SetValue(MultipleItemsProperty, value);
        }

        public bool DoForAllItems
        {
            get => (bool)GetValue(DoForAllItemsProperty);
            set => SetValue(DoForAllItemsProperty, value);
        }

        public string DoForAllLabel
        {
            get => (string)GetValue(DoForAllLabelProperty);
            set => SetValue(DoForAllLabelProperty, value);
        }

        /// <summary>
        /// The static method's own out and return values carry the answer; the bool? returned by
        /// the inner ShowDialog is discarded.
        /// </summary>
        public static UnsavedProjectAction ShowDialog(string unsavedText, string unsavedItem, Window parent, bool multipleItems, out bool doForAll)
        {
            UnsavedChangesWindow dlg = new UnsavedChangesWindow(unsavedText, unsavedItem, multipleItems)
            {
                Owner = parent
            };

            // Calls the parameterless instance ShowDialog, which blocks until one of the commands
            // or the window frame closes the dialog.
            dlg.ShowDialog();
            // Read after closing; the dependency property still holds the last checkbox value once
            // the window has closed.
            doForAll = dlg.DoForAllItems;
            return dlg.Result;
        }
    }
}

using System;
using System.Reflection;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// Modal progress window shown while the server imports or exports; it stays open until the server's
    /// answer closes it or the user cancels (the Cancel button or closing the window).
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class ProgressDialog : ObservableObject
    {
        private ProgressWindow _window;
        private bool _isCanceled;
        private bool _isClosing;
        private RelayCommand _cancelCommand;

        public event EventHandler IsCanceledChanged;

        public abstract string Header { get; }

        public bool IsCanceled
        {
            get => _isCanceled;
            private set
            {
                if (Set(() => IsCanceled, ref _isCanceled, value))
                {
                    IsCanceledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Blocks until the window closes.
        /// </summary>
        public void ShowDialog()
        {
            _window = new ProgressWindow
            {
                DataContext = this,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            _window.Closed += Window_Closed;
            _window.ShowDialog();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _window = null;

            // Closed by the user rather than by CloseWindow: the work is cancelled.
            if (!_isClosing)
            {
                IsCanceled = true;
            }
        }

        public void CloseWindow()
        {
            if (_window == null)
            {
                return;
            }

            _isClosing = true;
            _window.Close();
        }

        private void Cancel()
        {
            IsCanceled = true;
        }

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel));
    }
}

/*
 * Base view model for progress windows. It exposes progress, maximum, header and status for
 * binding, owns one CancellationTokenSource for the run, and asks its window to close through
 * CloseRequested. Cancel (reached through CancelCommand) and Close both cancel the token; they
 * differ only in the flag carried by the close event.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using Quaneren.Core;
using Quaneren.Presentation.Core.Actions;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Threading;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;

namespace Quaneren.MaterialLibrary.Server
{
    public abstract class ProcessNotificationDialogBase : ObservableObject, IProcessNotificationSource
    {
        protected ProcessNotificationDialogBase(string header, Dispatcher dispatcher)
        {
            // The header is set on the field, so the constructor raises no notification.
            _header = header;
            Dispatcher = dispatcher;
            // Created once per instance and never replaced, so after Cancel or Close the token
            // stays canceled and another run needs a new dialog.
            CancellationTokenSource = new CancellationTokenSource();
        }

        public event EventHandler CloseRequested;
        protected virtual void OnCloseRequested(bool isCanceled)
        {
            // The argument is inverted: a cancel sends CloseWindowEventArgs(false), and a normal
            // Close sends true.
            CloseRequested?.Invoke(this, new CloseWindowEventArgs(!isCanceled));
        }

        public bool IsRunningInTask => true;
        public Dispatcher Dispatcher { get; }
        public CancellationTokenSource CancellationTokenSource { get; }

        private double _progressValue = 0;
        public double ProgressValue
        {
            get => _progressValue;
            set => DispatchSet(() => ProgressValue, ref _progressValue, value);
        }

        public double MinimumProgressValue
        {
            // Fixed at 0; the setter discards any value.
            get => 0;
            set
            {
                //Min is always 0
            }
        }

        private double _maximumProgressValue = 100;
        public double MaximumProgressValue
        {
            get => _maximumProgressValue;
            set => DispatchSet(() => MaximumProgressValue, ref _maximumProgressValue, value);
        }

        private string _header;
        public string Header
        {
            get => _header;
            set => DispatchSet(() => Header, ref _header, value);
        }

        private string _status;
        public string Status
        {
            get => _status;
            set => DispatchSet(() => Status, ref _status, value);
        }

        public virtual string ExtraInfo => "";

        private void Cancel()
        {
            CancellationTokenSource.Cancel();
            OnCloseRequested(true);
        }

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            // Created on first access and reused afterwards.
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel)); }
        }

        public void Close()
        {
            CancellationTokenSource.Cancel();
            OnCloseRequested(false);
        }
    }
}

using System;
using System.Windows;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.Presentation.Core.PatternEditing;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Common.UI.WizardFramework
{
    /// <summary>
    /// This is the base screen for the wizard type behavior.
    /// </summary>
    public abstract class Screen : FocusableObject, INavigationContext
    {
        /// <summary>
        /// All four flags start enabled, so every command can execute until a subclass or the host
        /// turns its flag off.
        /// </summary>
        private bool _cancelEnabled = true;
        private bool _backEnabled = true;
        private bool _forwardEnabled = true;
        private bool _finishEnabled = true;
        /// <summary>
        /// Each command is created on first read. A flag setter reading its command is enough to
        /// create it.
        /// </summary>
        private RelayCommand _cancelCommand;
        private RelayCommand _backCommand;
        private RelayCommand _nextCommand;
        private RelayCommand _forwardCommand;
        private RelayCommand _finishCommand;

        #region Base Members for all Wizard Screens

        /// <summary>
        /// The common screen content of the control.
        /// </summary>
        public abstract object View { get; }

        /// <summary>
        /// A header to display next to the common screen content for this screen. 
        /// </summary>
        public abstract string Header { get; }

        /// <summary>
        /// Gets whether the screen can be canceled.
        /// </summary>
        public abstract bool CanCancel { get; }

        /// <summary>
        /// Gets whether the screen can navigate forward.
        /// </summary>
        public abstract bool CanNavigateForward { get; }

        /// <summary>
        /// Gets whether the screen can finish the wizard.
        /// </summary>
        public abstract bool CanFinish { get; }

        /// <summary>
        /// Gets the window that the wizard, and thus the screen, runs in.
        /// </summary>
        public Window WizardWindow { get; set; }

        /// <summary>
        /// Gets whether the screen is the base screen of a wizard.
        /// </summary>
        public virtual bool IsBaseScreen => false;

        /// <summary>
        /// Gets the cancel command, which might either cancel the wizard, or navigation back to the screen denoted
        /// by IsBaseScreen.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ??
                                             (_cancelCommand = new RelayCommand(Cancel, () => CancelEnabled));

        /// <summary>
        /// Gets whether the cancel button is placed on the right side.
        /// </summary>
        public virtual bool PlaceCancelButtonOnRight => true;

        /// <summary>
        /// Called when cancel is clicked.
        /// </summary>
        protected virtual void Cancel()
        {
        }


        /// <summary>
        /// Gets or sets whether the cancel button is enabled.
        /// </summary>
        public virtual bool CancelEnabled
        {
            get { return _cancelEnabled; }
            set
            {
                Set(() => CancelEnabled, ref _cancelEnabled, value);
                // Set only raises PropertyChanged. This call makes bound buttons re-query
                // CanCancel now instead of waiting for the next requery.
                CancelCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public RelayCommand BackCommand => _backCommand ??
                                           (_backCommand = new RelayCommand(Back, () => CanNavigateBack && BackEnabled));

        /// <summary>
        /// Gets whether there exists a previous screen that can be show for back.
        /// </summary>
        public virtual bool CanNavigateBack => true;

        /// <summary>
        /// Gets or sets whether back is enabled.
        /// </summary>
        public virtual bool BackEnabled
        {
            get { return _backEnabled; }
            set
            {
                Set(() => BackEnabled, ref _backEnabled, value);
                // Without this, the back button keeps its old enabled state after the host changes
                // BackEnabled.
                BackCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets whether forward history should be cleared when the back navigation occurs.
        /// </summary>
        public virtual bool ClearForwardHistoryOnBack => false;

        /// <summary>
        /// Indicates that the previous screen needs to be made visible.
        /// </summary>
        public event EventHandler PreviousScreenRequested;

        /// <summary>
        /// Called when back is requested.
        /// </summary>
        protected virtual void Back()
        {
            // This only announces the request. The host pops its history, and with no handler
            // attached nothing happens.
            PreviousScreenRequested?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Gets the command to go to the next screen.
        /// </summary>
        public RelayCommand NextCommand => _nextCommand ?? (_nextCommand =
                                               new RelayCommand(NavigateToNextScreen, () => CanNavigateNext));

        /// <summary>
        /// Gets whether there exists a next screen that can be shown.
        /// </summary>
        public virtual bool CanNavigateNext => true;

        /// <summary>
        /// Gets whether a navigation to the next screen should clear history. This would 
        /// explicitly clear the back, but it should also clear the forward navigation.
        /// </summary>
        protected virtual bool ClearHistoryOnNavigationForward => false;

        /// <summary>
        /// Indicates that the next screen needs to be made visible.
        /// </summary>
        public event EventHandler NextScreenRequested;

        /// <summary>
        /// Called to go to the next screen with the next command.
        /// </summary>
        protected virtual void NavigateToNextScreen()
        {
            // The host treats this as a return to a screen already in its forward history. It
            // ignores the request when that history is empty.
            NextScreenRequested?.Invoke(this, new EventArgs());
        }
        

        /// <summary>
        /// Gets forward command.
        /// </summary>
        public RelayCommand ForwardCommand => _forwardCommand ??
                                              (_forwardCommand =
                                                  new RelayCommand(Forward, () => NavigateForwardEnabled));

        /// <summary>
        /// Called when forward is requested.
        /// </summary>
        protected virtual void Forward()
        {
        }

        /// <summary>
        /// Gets or sets whether navigate forward can be requested right now.
        /// </summary>
        public virtual bool NavigateForwardEnabled
        {
            get { return _forwardEnabled; }
            set
            {
                Set(() => NavigateForwardEnabled, ref _forwardEnabled, value);
                ForwardCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets the finish command.
        /// </summary>
        public RelayCommand FinishCommand => _finishCommand ?? (_finishCommand =
                                                 new RelayCommand(Finish, () => FinishEnabled));

        #endregion

        /// <summary>
        /// Indicates that wizard completion is being requested.
        /// </summary>
        public event EventHandler FinishRequested;

        /// <summary>
        /// Called when finish is requested.
        /// </summary>
        protected virtual void Finish()
        {
            FinishRequested?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Gets or sets whether finish is enabled.
        /// </summary>
        public virtual bool FinishEnabled
        {
            get { return _finishEnabled; }
            set
            {
                Set(() => FinishEnabled, ref _finishEnabled, value);
                FinishCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Called when the screen is no longer shown.
        /// </summary>
        public virtual void OnScreenHidden()
        {
        }

        /// <summary>
        /// Called when the screen has been shown. The screen might have been made visible
        /// when going back to, going forward to, or creating a new screen. New Screen is set when a new screen
        /// has been encountered and not an existing screen.
        /// </summary>
        public virtual void OnScreenShown(bool newScreen)
        {
        }

        /// <summary>
        /// Indicates that another screen is being announced. Note this navigation doesn't operate in the traditional
        /// sense as the screen only has to specify its type as long as the screen being navigated to is in
        /// the parent ScreenHost's navigator.
        /// </summary>
        public event EventHandler<ScreenEventArgs> NavigationRequested;

       

        /// <summary>
        /// Navigates to the screen specified.
        /// </summary>
        /// <param name="screen"></param>
        public void NavigateToScreen(Screen screen)
        {
            // The instance is wrapped so both overloads raise the same event. Every GetScreen call
            // on the args returns this same instance.
            NavigateToScreen(() => screen);
        }

        /// <summary>
        /// The factory runs only when a handler calls GetScreen, so with no host attached the
        /// screen is never built.
        /// </summary>
        public void NavigateToScreen(Func<Screen> screenFunc)
        {
            // The host clears both back and forward history before switching when this flag is
            // true.
            NavigationRequested?.Invoke(this, new ScreenEventArgs(screenFunc, ClearHistoryOnNavigationForward));
        }

        /// <summary>
        /// Indicates that a type of screen is being navigated to by the screen host code. This
        /// is a call that can go back to a screen of the type.
        /// </summary>
        public event EventHandler<EventArgs<Type>> NavigationToTypeRequested;

        /// <summary>
        /// Navigates to the specified screen of the type given.
        /// </summary>
        /// <param name="typeOfScreen"></param>
        public void NavigateToScreenOfType(Type typeOfScreen)
        {
            // The host throws ArgumentException unless the type derives from Screen.
            NavigationToTypeRequested?.Invoke(this, new EventArgs<Type>(typeOfScreen));
        }

        #region Closing

        /// <summary>
        /// Raised when a screen has decided that the content should be closed, implying a cancel.
        /// </summary>
        public event EventHandler<CloseWindowEventArgs> CloseRequested;

        /// <summary>
        /// The host subscribes to CloseRequested only when it is set to return to a base or first
        /// screen on cancel.
        /// </summary>
        protected void OnCloseRequested(bool result)
        {
            CloseRequested?.Invoke(this, new CloseWindowEventArgs(result));
        }

        #endregion
    }

    /// <summary>
    /// Carries a screen factory rather than a screen, so the target is built by the handler.
    /// </summary>
    public class ScreenEventArgs : EventArgs
    {
        private readonly Func<Screen> _screenFunc;

        public ScreenEventArgs(Func<Screen> screen, bool clearHistory)
        {
            _screenFunc = screen;
            ClearHistory = clearHistory;
        }


        /// <summary>
        /// Each call runs the factory again. A factory that creates screens yields a new instance
        /// per call, so call it once.
        /// </summary>
        public Screen GetScreen()
        {
            return _screenFunc();
        }

        public bool ClearHistory
        {
            get;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;

namespace Quaneren.Common.UI.WizardFramework
{
    /// <summary>
    /// A screen host base class for a wizard.
    /// </summary>
    public abstract class ScreenHost : ObservableObject, IScreenHost, INavigationContext
    {
        private Screen _currentScreen;
        public abstract object NavigationView { get; }

        /// <summary>
        /// The top of _previousScreens is the screen Back returns to. The top of _forwardScreens is
        /// the one Next returns to.
        /// </summary>
        private readonly Stack<Screen> _previousScreens = new Stack<Screen>();
        private readonly Stack<Screen> _forwardScreens = new Stack<Screen>();

        protected ScreenHost(Window wizardWindow)
        {
            WizardWindow = wizardWindow;
        }


        /// <summary>
        /// Whether the Cancel operation will take the wizard directly to the first screen.
        /// </summary>
        public virtual bool CancelGoesToFirstPage => false;

        /// <summary>
        /// Whether the Finish operation will take the wizard directly to the first screen.
        /// </summary>
        public virtual bool FinishGoesToFirstPage => false;

        /// <summary>
        /// Whether the host will utilize the IsBaseScreen tag to navigate for Cancel and Finish operations.
        /// </summary>
        public virtual bool UsingScreenBaseTags => false;


        /// <summary>
        /// Gets the current screen that the host is displaying.
        /// </summary>
        public Screen CurrentScreen
        {
            get { return _currentScreen; }
            private set
            {
                // Changing is raised before the field changes and Changed after. Both are also
                // raised when the value is set to null.
                OnCurrentScreenChanging();

                _currentScreen = value;

                OnCurrentScreenChanged();
            }
        }

        /// <summary>
        /// Raised when the CurrentScreen is about to change.
        /// </summary>
        public event EventHandler CurrentScreenChanging;

        private void OnCurrentScreenChanging()
        {
            CurrentScreenChanging?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the CurrentScreen has changed.
        /// </summary>
        public event EventHandler CurrentScreenChanged;

        private void OnCurrentScreenChanged()
        {
            CurrentScreenChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the window.
        /// </summary>
        public Window WizardWindow { get; set; }

        /// <summary>
        /// Gets the back command from the current screen.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand BackCommand
        {
            // Reading this requires a current screen to have been set first.
            get { return CurrentScreen.BackCommand; }
        }

        /// <summary>
        /// Gets the next command from the current screen.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand NextCommand
        {
            get { return CurrentScreen.NextCommand; }
        }

        /// <summary>
        /// Gets whether the screen host can show the navigate next command for the screen.
        /// </summary>
        public bool CanShowNavigateNext =>
            !CurrentScreen.CanNavigateForward && CurrentScreen.CanNavigateNext && HasForwardScreens();

        /// <summary>
        /// Gets whether there are forward screens.
        /// </summary>
        /// <returns></returns>
        public bool HasForwardScreens()
        {
            return _forwardScreens.Any();
        }

        /// <summary>
        /// Gets whether there are backward screens.
        /// </summary>
        /// <returns></returns>
        public bool HasBackwardScreens()
        {
            return _previousScreens.Any();
        }

        /// <summary>
        /// Sets the current screen.
        /// </summary>
        protected void SetCurrentScreen(Screen screen, bool previous = false, bool newScreen = true)
        {
            // The outgoing screen is detached and told it is hidden before either stack changes.
            RegisterCurrentScreenEvents(CurrentScreen, false, newScreen);

            if (previous)
            {
                // Going back keeps the outgoing screen so Next can return to it. This path needs a
                // non-null current screen.
                _forwardScreens.Push(CurrentScreen);

                if (CurrentScreen.ClearForwardHistoryOnBack)
                {
                    // This also cleans up the screen just pushed, so leaving such a screen by Back
                    // discards it.
                    ClearForwardScreens();
                }
            }
            else
            {
                // Current is null for the first screen and after a jump has detached it. Nothing
                // is pushed then, so the detached screen leaves history.
                if (CurrentScreen != null)
                {
                    _previousScreens.Push(CurrentScreen);
                }

                if (newScreen)
                {
                    // A newly created screen starts a new branch, so forward screens are cleaned
                    // up. A screen revisited from forward history keeps the rest of that stack.
                    ClearForwardScreens();
                }
            }

            CurrentScreen = screen;

            RaisePropertyChanged();

            // This runs after the stacks change, so BackEnabled matches the new history. For the
            // first screen it is false.
            RegisterCurrentScreenEvents(CurrentScreen, true, newScreen);
        }

        /// <summary>
        /// Clears the stack of previous screens.
        /// </summary>
        private void ClearPreviousScreens()
        {
            foreach (var scr in _previousScreens)
            {
                // Every cleared screen is cleaned up before the stack is emptied.
                scr?.Cleanup();
            }

            _previousScreens.Clear();
        }

        /// <summary>
        /// Clears the forward screens.
        /// </summary>
        private void ClearForwardScreens()
        {
            foreach (var scr in _forwardScreens)
            {
                scr?.Cleanup();
            }

            _forwardScreens.Clear();
        }

        /// <summary>
        /// Handles the navigation request.
        /// </summary>
        /// <param name="nextScreen"></param>
        /// <param name="clearHistory"></param>
        private void NavigationRequested(Screen nextScreen, bool clearHistory)
        {
            if (clearHistory)
            {
                // Clearing happens before the switch. If a current screen is still set, it is then
                // pushed, so Back still leads to the screen that asked.
                ClearPreviousScreens();
                ClearForwardScreens();
            }

            SetCurrentScreen(nextScreen, false, true);
        }


        /// <summary>
        /// Handles a new screen request from the screen host.
        /// </summary>
        private void Screen_NavigationRequested(object sender, ScreenEventArgs args)
        {
            // The factory runs here, exactly once per request.
            NavigationRequested(args.GetScreen(), args.ClearHistory);
        }

        /// <summary>
        /// Handles a navigation to a screen of a type.
        /// </summary>
        private void Screen_NavigationToTypeRequested(object sender, EventArgs<Type> arg)
        {
            GoBackToScreenOfType(arg.Value);
        }


        /// <summary>
        /// Handles a request to go to the previous screen.
        /// </summary>
        private void CurrentScreen_PreviousScreenRequested(object sender, EventArgs e)
        {
            // A back request with empty history is ignored.
            if (HasBackwardScreens())
            {
                var screen = _previousScreens.Pop();

                SetCurrentScreen(screen, true, false);
            }
        }


        /// <summary>
        /// Handles a request to go to the next screen.
        /// </summary>
        private void CurrentScreen_NextScreenRequested(object sender, EventArgs e)
        {
            if (HasForwardScreens())
            {
                var screen = _forwardScreens.Pop();
                SetCurrentScreen(screen, false, false);
            }
        }


        /// <summary>
        /// Handles the request from the current screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentScreen_OnCloseRequested(object sender, CloseWindowEventArgs e)
        {
            // Base-screen tags take precedence over the first-page setting. The same order applies
            // to finish.
            if (UsingScreenBaseTags)
            {
                GotoBaseScreen();
            }
            else if (CancelGoesToFirstPage)
            {
                GotoFirstScreen();
            }
        }


        /// <summary>
        /// Handles the finish request of the current screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentScreen_OnFinishRequested(object sender, EventArgs e)
        {
            if (UsingScreenBaseTags)
            {
                GotoBaseScreen();
            }
            else if (FinishGoesToFirstPage)
            {
                GotoFirstScreen();
            }
        }


        /// <summary>
        /// Registers or unregisters for some events of the screen.
        /// </summary>
        private void RegisterCurrentScreenEvents(Screen screen, bool register, bool newScreen)
        {
            if (screen == null)
            {
                return;
            }

            if (register)
            {
                screen.WizardWindow = WizardWindow;

                // This value is fixed when the screen is shown and is not updated while the screen
                // stays current.
                screen.BackEnabled = HasBackwardScreens();

                screen.PreviousScreenRequested += CurrentScreen_PreviousScreenRequested;

                screen.NextScreenRequested += CurrentScreen_NextScreenRequested;

                screen.NavigationRequested += Screen_NavigationRequested;

                // Navigation request for a screen of a type.
                screen.NavigationToTypeRequested += Screen_NavigationToTypeRequested;

                // Close and finish handlers are attached only when a jump is configured. Removing
                // an unattached handler below does nothing.
                if (CancelGoesToFirstPage || UsingScreenBaseTags)
                {
                    screen.CloseRequested += CurrentScreen_OnCloseRequested;
                }

                if (FinishGoesToFirstPage || UsingScreenBaseTags)
                {
                    screen.FinishRequested += CurrentScreen_OnFinishRequested;
                }


                // Handlers are attached before this call, so a screen that navigates from
                // OnScreenShown is handled.
                screen.OnScreenShown(newScreen);
            }
            else
            {
                screen.PreviousScreenRequested -= CurrentScreen_PreviousScreenRequested;

                screen.NextScreenRequested -= CurrentScreen_NextScreenRequested;

                screen.NavigationRequested -= Screen_NavigationRequested;
                screen.NavigationToTypeRequested -= Screen_NavigationToTypeRequested;
                screen.CloseRequested -= CurrentScreen_OnCloseRequested;
                screen.FinishRequested -= CurrentScreen_OnFinishRequested;

                screen.OnScreenHidden();
            }
        }


        /// <summary>
        /// Goes to the screen that is the first screen that IsBaseScreen returns true.
        /// </summary>
        public void GotoBaseScreen()
        {
            // With no back history this does nothing.
            if (_previousScreens.Count > 0)
            {
                RegisterCurrentScreenEvents(CurrentScreen, false, false);
                // Clearing current keeps NavigationRequested from pushing the outgoing screen back
                // onto history.
                CurrentScreen = null;

                var scr = _previousScreens.Pop();
                // Stops at the first base screen or at the bottom of the stack. With A, B, C on
                // the stack and none marked base, C and B are cleaned up and A is shown.
                while (!scr.IsBaseScreen && _previousScreens.Count > 0)
                {
                    scr.Cleanup();
                    scr = _previousScreens.Pop();
                }


                // History below the base screen is kept for Back. Forward history is cleared
                // because the screen is shown as new.
                NavigationRequested(scr, false);
            }
        }

        /// <summary>
        /// Goes to the first screen (as far back into the stack as it can go).
        /// </summary>
        public void GotoFirstScreen()
        {
            var len = _previousScreens.Count;

            if (len > 0)
            {
                RegisterCurrentScreenEvents(CurrentScreen, false, false);
                CurrentScreen = null;

                // Cleans up all but the bottom entry. With three screens, two are cleaned up and
                // the bottom one is shown with all history cleared.
                while (len > 1)
                {
                    var screen = _previousScreens.Pop();
                    screen.Cleanup();
                    len--;
                }

                NavigationRequested(_previousScreens.Pop(), true);
            }
        }


        /// <summary>
        /// Gets whether the screen specified is a type of the specified type
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="typeOfScreen"></param>
        /// <returns></returns>
        private bool IsScreenOfType(Screen screen, Type typeOfScreen)
        {
            if (screen == null)
            {
                return false;
            }

            var thisType = screen.GetType();

            if (thisType == typeOfScreen)
            {
                return true;
            }

            // The exact type is matched above. IsSubclassOf covers derived classes and never
            // interfaces.
            return thisType.IsSubclassOf(typeOfScreen);
        }

        /// <summary>
        /// Goes back to the screen of the specified type by revealing a screen of that type.
        /// </summary>
        public void GoBackToScreenOfType(Type typeOfScreen)
        {
            // typeof(Screen) itself is also rejected, because IsSubclassOf is false for the type
            // itself. Nothing has changed yet when this throws.
            if (!typeOfScreen.IsSubclassOf(typeof(Screen)))
            {
                throw new ArgumentException("typeOfScreen");
            }

            if (IsScreenOfType(CurrentScreen, typeOfScreen))
            {
                var currScreen = CurrentScreen;

                // A matching current screen is re-shown as new. It gets OnScreenShown(true), its
                // back history is kept, and its forward history is cleaned up.
                RegisterCurrentScreenEvents(CurrentScreen, false, false);

                CurrentScreen = null;

                SetCurrentScreen(currScreen, false, true);

                return;
            }


            var len = _previousScreens.Count;

            if (len > 0)
            {
                RegisterCurrentScreenEvents(CurrentScreen, false, false);
                CurrentScreen = null;

                // Only the top len - 1 entries are tested. The bottom screen is shown, with
                // history cleared, whether or not it matches.
                while (len > 1)
                {
                    var scr = _previousScreens.Pop();
                    if (IsScreenOfType(scr, typeOfScreen))
                    {
                        // Screens still below the match remain as back history.
                        SetCurrentScreen(scr, false, true);
                        return;
                    }

                    // Screens passed over are cleaned up and dropped.
                    scr.Cleanup();

                    len--;
                }

                NavigationRequested(_previousScreens.Pop(), true);
            }
        }
    }
}

/*
 * Builds and shows a themed replacement for the standard WPF message box. The static ShowError,
 * ShowWarning, ShowInformation and ShowConfirmation overloads pick an icon and funnel into Show,
 * which creates a UniformMessageBox as the view model and hands it to ShowWindow. ShowWindow moves
 * the call onto the application dispatcher's thread when needed, then ShowWindowUnsafe chooses an
 * owner and opens a UniformMessageBoxWindow modally. Button clicks reach ButtonCommand with a "1",
 * "2" or "3" parameter, which sets Result and raises CloseRequested. Once the dialog returns, the
 * caller reads Result and DontShowAgain back from the same instance.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Presentation.Core.Help;
using Quaneren.Presentation.Core.MarkupExtensions;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UniformMessageBox : ObservableObject
    {
        /// <summary>
        /// Width used by Show when the caller gives none; the constructor never falls back to it on
        /// its own.
        /// </summary>
        private const double DefaultMaxWidth = 600;
        private const double DefaultMaxHeight = 400;
        /// <summary>
        /// Cache for the product title shared by every box; it is filled on the first read of
        /// Title.
        /// </summary>
        private static string _title;

        private readonly MessageBoxImage _image;
        private readonly bool _showDontShowAgain;
        private RelayCommand _openHelpLinkCommand;
        private object _button1Content;
        private object _button2Content;
        private object _button3Content;
        private RelayCommand<string> _buttonCommand;

        /// <summary>
        /// GetProductTitle returns an empty string rather than null on failure, so even a failed
        /// lookup is cached and never retried.
        /// </summary>
        public static string Title => _title ?? (_title = GetProductTitle());

        internal UniformMessageBox(
            string message, 
            MessageBoxButton buttons, 
            MessageBoxImage image, 
            bool showDontShowAgain, 
            string helpUrl, 
            double maxWidth, 
            double maxHeight = DefaultMaxHeight)
        {
            Message = message;
            Caption = Title;
            Buttons = buttons;
            HelpUrl = helpUrl;
            _image = image;
            _showDontShowAgain = showDontShowAgain;
            MaxWidth = maxWidth;
            MaxHeight = maxHeight;

            // Button 3 is filled in for every layout and is always the Cancel button (Escape), so
            // it is the rightmost used slot. Layouts with fewer buttons leave the lower slots
            // empty; for example YesNo fills 2 and 3 and leaves Button1Content null. The leading
            // underscore makes the next character an access key in WPF content.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    _button3Content = $"_{Properties.Resources.OkLabel}";
                    IsButton3Cancel = true;
                    IsButton3Default = true;
                    break;
                case MessageBoxButton.OKCancel:
                    _button2Content = $"_{Properties.Resources.OkLabel}";
                    _button3Content = $"_{Properties.Resources.CancelLabel}";
                    IsButton3Cancel = true;
                    IsButton2Default = true;
                    break;
                case MessageBoxButton.YesNoCancel:
                    _button1Content = $"_{Properties.Resources.Yes}";
                    _button2Content = $"_{Properties.Resources.No}";
                    _button3Content = $"_{Properties.Resources.CancelLabel}";
                    IsButton3Cancel = true;
                    IsButton1Default = true;
                    break;
                case MessageBoxButton.YesNo:
                    _button2Content = $"_{Properties.Resources.Yes}";
                    _button3Content = $"_{Properties.Resources.No}";
                    IsButton3Cancel = true;
                    IsButton2Default = true;
                    break;
                default:
                    // Catches values outside the four defined layouts, such as an integer cast to
                    // MessageBoxButton.
                    throw new ArgumentOutOfRangeException(nameof(buttons), buttons, null);
            }
        }

        public string Message { get; }

        public string Caption { get; }

        /// <summary>
        /// Built fresh on each read from the image chosen at construction. Because Hand,
        /// Exclamation and Asterisk share values with Error/Stop, Warning and Information, those
        /// aliases map here as well.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                string resourceKey;
                switch (_image)
                {
                    case MessageBoxImage.Hand:
                        resourceKey = "Error";
                        break;
                    case MessageBoxImage.Question:
                        resourceKey = "Help";
                        break;
                    case MessageBoxImage.Exclamation:
                        resourceKey = "Warning";
                        break;
                    case MessageBoxImage.Asterisk:
                        resourceKey = "Info";
                        break;
                    default:
                        // None, and any other value, throws as soon as the view reads Icon.
                        throw new ArgumentOutOfRangeException();
                }

                // Looks the image up by resource key at the 32 by 32 icon size declared below.
                return (ImageSource)BindImageExtension.Get(resourceKey, (int)IconWidth, (int)IconHeight, null);
            }
        }

        public string HelpUrl { get; }

        /// <summary>
        /// Derived from the same test that enables OpenHelpLinkCommand, so the link appears only
        /// when it can be used.
        /// </summary>
        public Visibility HelpUrlVisibility => GetVisibility(CanOpenHelpLink());

        /// <summary>
        /// Created lazily and reused, so every binding shares one command instance.
        /// </summary>
        public RelayCommand OpenHelpLinkCommand =>
            _openHelpLinkCommand ??
            (_openHelpLinkCommand =
                new RelayCommand(OpenHelpLink, CanOpenHelpLink));

        /// <summary>
        /// Opens the help address supplied by WebHelpManager; HelpUrl only decides whether the
        /// command is enabled.
        /// </summary>
        private void OpenHelpLink()
        {
            WebHelpManager.OpenCurrentFeatureHelpAddress();
        }

        private bool CanOpenHelpLink()
        {
            // Null, empty and whitespace-only URLs all count as having no help link.
            return !string.IsNullOrWhiteSpace(HelpUrl);
        }

        public double IconWidth { get; } = 32;

        public double IconHeight { get; } = 32;

        public double MaxWidth { get; }

        public double MaxHeight { get; }

        /// <summary>
        /// Stays MessageBoxResult.None, the enum default, if the window closes without a button
        /// click, for example through the title bar.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        public MessageBoxButton Buttons { get; }

        public Visibility DontShowAgainVisibility => GetVisibility(_showDontShowAgain);

        /// <summary>
        /// Read by ShowWindowUnsafe after the dialog closes; it is returned to callers through the
        /// out parameter of the overloads that show the checkbox.
        /// </summary>
        public bool DontShowAgain { get; set; }

        /// <summary>
        /// Assigned directly in the constructor and raises a change notification if replaced later.
        /// </summary>
        public object Button1Content
        {
            get => _button1Content;
            set => Set(() => Button1Content, ref _button1Content, value);
        }

        public object Button2Content
        {
            get => _button2Content;
            set => Set(() => Button2Content, ref _button2Content, value);
        }

        public object Button3Content
        {
            get => _button3Content;
            set => Set(() => Button3Content, ref _button3Content, value);
        }

        public bool IsButton1Default { get; }

        public bool IsButton1Cancel { get; private set; }

        public bool IsButton2Default { get; }

        public bool IsButton2Cancel { get; private set; }

        public bool IsButton3Default { get; }

        public bool IsButton3Cancel { get; }

        /// <summary>
        /// Only YesNoCancel puts a button in slot 1; for the other known layouts a click is ignored
        /// and the dialog stays open.
        /// </summary>
        private void OnButton1()
        {
            switch (Buttons)
            {
                case MessageBoxButton.YesNoCancel:
                    Result = MessageBoxResult.Yes;
                    OnCloseRequested();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case MessageBoxButton.OK:
                case MessageBoxButton.OKCancel:
                case MessageBoxButton.YesNo:
                    break;
            }
        }

        /// <summary>
        /// For OK the slot is empty, so a click does nothing; unknown layouts throw.
        /// </summary>
        private void OnButton2()
        {
            switch (Buttons)
            {
                case MessageBoxButton.OKCancel:
                    Result = MessageBoxResult.OK;
                    OnCloseRequested();
                    break;
                case MessageBoxButton.YesNoCancel:
                    Result = MessageBoxResult.No;
                    OnCloseRequested();
                    break;
                case MessageBoxButton.YesNo:
                    Result = MessageBoxResult.Yes;
                    OnCloseRequested();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case MessageBoxButton.OK:
                    break;
            }
        }

        /// <summary>
        /// Every valid layout uses slot 3, so a click here always records a result and closes.
        /// </summary>
        private void OnButton3()
        {
            switch (Buttons)
            {
                // Result is set before CloseRequested is raised so that it is ready when
                // ShowDialog returns.
                case MessageBoxButton.OK:
                    Result = MessageBoxResult.OK;
                    OnCloseRequested();
                    break;
                case MessageBoxButton.OKCancel:
                    Result = MessageBoxResult.Cancel;
                    OnCloseRequested();
                    break;
                case MessageBoxButton.YesNoCancel:
                    Result = MessageBoxResult.Cancel;
                    OnCloseRequested();
                    break;
                case MessageBoxButton.YesNo:
                    Result = MessageBoxResult.No;
                    OnCloseRequested();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Receives the command parameter as text. Non-numeric text, and numbers other than 1 to 3,
        /// are ignored without closing the box.
        /// </summary>
        private void OnButton(string number)
        {
            if (!int.TryParse(number, out var buttonIndex))
            {
                return;
            }

            switch (buttonIndex)
            {
                case 1:
                    OnButton1();
                    break;
                case 2:
                    OnButton2();
                    break;
                case 3:
                    OnButton3();
                    break;
            }
        }

        public RelayCommand<string> ButtonCommand =>
            _buttonCommand ??
            (_buttonCommand = new RelayCommand<string>(OnButton));

        /// <summary>
        /// The window side listens to this event to close itself; the box holds no window
        /// reference.
        /// </summary>
        public event EventHandler CloseRequested;

        private void OnCloseRequested()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the product name from the entry assembly's AssemblyProductAttribute and trims it.
        /// </summary>
        [System.Security.SecurityCritical]
        private static string GetProductTitle()
        {
            string result = "";
            try
            {
                // The entry assembly can be null, which the null-conditional call turns into a
                // null attribute and an empty title.
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                AssemblyProductAttribute productAttribute =
                    (AssemblyProductAttribute)entryAssembly?.GetCustomAttributes(typeof(AssemblyProductAttribute), false)
                        .FirstOrDefault();
                if (productAttribute != null)
                {
                    result = productAttribute.Product.Trim();
                }
            }
            catch
            {
                // ignored
            }
            return result;
        }

        /// <summary>
        /// Falls back to an unowned, screen-centred window when no usable owner exists: none given,
        /// not yet initialized, or running in the designer.
        /// </summary>
        private static UniformMessageBoxWindow GetWindow(UniformMessageBox context, Window owner = null)
        {
            if (owner == null ||
                !owner.IsInitialized ||
                DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                return new UniformMessageBoxWindow
                {
                    DataContext = context,
                    HelpUrl = context.HelpUrl,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
            }

            return new UniformMessageBoxWindow
            {
                DataContext = context,
                Owner = owner,
                HelpUrl = context.HelpUrl,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
        }

        /// <summary>
        /// Must run on the UI thread; ShowWindow guarantees this.
        /// </summary>
        private static (MessageBoxResult Result, bool DontShowAgain) ShowWindowUnsafe(UniformMessageBox context,
            Window owner = null)
        {
            if (owner == null)
            {
                // With no explicit owner, the main window is used, unless it has no content yet,
                // in which case the dialog is centred on screen.
                owner = Application.Current.MainWindow;
                if (owner != null && !owner.HasContent)
                {
                    owner = null;
                }
            }
            UniformMessageBoxWindow window = GetWindow(context, owner);
            // Blocks until the window closes, so the context's Result and DontShowAgain are final
            // when read on the next line.
            window.ShowDialog();
            return (context.Result, context.DontShowAgain);
        }

        private static (MessageBoxResult Result, bool DontShowAgain) ShowWindow(
            UniformMessageBox context, 
            Window owner = null)
        {
            // Called from a worker thread, the whole show is run synchronously on the dispatcher
            // thread and its tuple result is cast back from the object that Invoke returns.
            if (Application.Current.Dispatcher != null && !System.Threading.Thread.CurrentThread.Equals(Application.Current.Dispatcher.Thread))
            {
                return ((MessageBoxResult Result, bool DontShowAgain))Application.Current.Dispatcher.Invoke((Func<UniformMessageBox, Window, (MessageBoxResult Result, bool DontShowAgain)>)ShowWindowUnsafe, context, owner);
            }

            return ShowWindowUnsafe(context, owner);
        }

        /// <summary>
        /// Shared by all public overloads; maxHeight takes the constructor's default of 400.
        /// </summary>
        [System.Security.SecurityCritical]
        private static MessageBoxResult Show(
            Window owner, 
            string messageBoxText, 
            MessageBoxButton button, 
            MessageBoxImage icon, 
            bool showDontShowAgain, 
            out bool dontShowAgain, 
            string helpUrl, 
            double maxWidth = DefaultMaxWidth)
        {
            (MessageBoxResult result, bool again) = ShowWindow(
                new UniformMessageBox(messageBoxText, button, icon, showDontShowAgain, helpUrl, maxWidth), owner);
            // Always assigned, even when the checkbox was hidden, in which case it keeps its
            // default of false.
            dontShowAgain = again;
            return result;
        }

        [System.Security.SecurityCritical]
        public static MessageBoxResult ShowError(
            Window owner, 
            string messageBoxText, 
            MessageBoxButton button = MessageBoxButton.OK, 
            string helpUrl = null)
        {
            // Error boxes never show the do-not-show-again checkbox; the discard drops its value.
            return Show(owner, messageBoxText, button, MessageBoxImage.Hand, false, out _, helpUrl);
        }

        [System.Security.SecurityCritical]
        public static MessageBoxResult ShowError(string messageBoxText, MessageBoxButton button = MessageBoxButton.OK, 
            string helpUrl = null)
        {
            // Passes a null owner, so ShowWindowUnsafe falls back to the main window.
            return ShowError(null, messageBoxText, button, helpUrl);
        }

        [System.Security.SecurityCritical]
        public static MessageBoxResult ShowWarning(
            Window owner,
            string messageBoxText,
            MessageBoxButton button = MessageBoxButton.OK,
            string helpUrl = null)
        {
            return Show(owner, messageBoxText, button, MessageBoxImage.Exclamation, false, out _, helpUrl);
        }

        [System.Security.SecurityCritical]
        public static MessageBoxResult ShowWarning(string messageBoxText, MessageBoxButton button = MessageBoxButton.OK, string helpUrl = null)
        {
            return ShowWarning(null, messageBoxText, button, helpUrl);
        }

        [System.Security.SecurityCritical]
        public static MessageBoxResult ShowWarning(
            Window owner, 
            string messageBoxText,
            out bool dontShowAgain, 
            MessageBoxButton button = MessageBoxButton.OK, 
            string helpUrl = null)
        {
            // Only this warning overload shows the checkbox and reports its state.
            return Show(owner, messageBoxText, button, MessageBoxImage.Exclamation, true, out dontShowAgain, helpUrl);
        }

        [System.Security.SecurityCritical]
        public static void ShowInformation(Window owner, string messageBoxText, string helpUrl = null)
        {
            // The result is discarded because an OK-only box has one possible answer.
            Show(owner, messageBoxText, MessageBoxButton.OK, MessageBoxImage.Asterisk, false, out _, helpUrl);
        }

        [System.Security.SecurityCritical]
        public static void ShowInformation(string messageBoxText)
        {
            ShowInformation(null, messageBoxText);
        }

        [System.Security.SecurityCritical]
        public static void ShowInformation(Window owner, string messageBoxText, out bool dontShowAgain, 
            string helpUrl = null)
        {
            // Shows the checkbox; the caller learns only whether it was ticked.
            Show(owner, messageBoxText, MessageBoxButton.OK, MessageBoxImage.Asterisk, true, out dontShowAgain, 
                helpUrl);
        }

        [System.Security.SecurityCritical]
        public static MessageBoxResult ShowConfirmation(
            Window owner, 
            string messageBoxText, 
            MessageBoxButton button = MessageBoxButton.YesNo, 
            string helpUrl = null)
        {
            // Defaults to Yes/No; callers can pass OKCancel or YesNoCancel instead.
            return Show(owner, messageBoxText, button, MessageBoxImage.Question, false, out _, helpUrl);
        }

        [System.Security.SecurityCritical]
        public static MessageBoxResult ShowConfirmation(
            string messageBoxText, 
            MessageBoxButton button = MessageBoxButton.YesNo, 
            string helpUrl = null)
        {
            return ShowConfirmation(null, messageBoxText, button, helpUrl);
        }

        [System.Security.SecurityCritical]
        public static MessageBoxResult ShowConfirmation(
            Window owner, 
            string messageBoxText, 
            out bool dontShowAgain,
            MessageBoxButton button = MessageBoxButton.YesNo, 
            string helpUrl = null)
        {
            // Same as the other confirmation overloads but shows the checkbox and returns its
            // state.
            return Show(owner, messageBoxText, button, MessageBoxImage.Question, true, out dontShowAgain, helpUrl);
        }
    }
}

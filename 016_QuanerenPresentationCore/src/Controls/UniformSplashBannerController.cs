/*
 * Holds the splash banner's state as a change-notifying model and drives it with Show and Hide.
 * Show fills in the icon, texts, cursor and cursor action, makes the banner visible, raises
 * OnShow, and can queue an action to run once on the application dispatcher, hiding the banner
 * afterwards by default. Hide clears the icon and texts, collapses the banner and raises OnHide.
 * OnMouseUpCommand runs whatever cursor action the last Show call supplied.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    ///     Controls the UniformSplashBanner control.
    /// </summary>
    public class UniformSplashBannerController : ObservableObject
    {
        #region Fields
        
        private ImageSource _icon;
        private double _iconWidth = 48;
        private double _iconHeight = 48;
        private string _text1;
        private string _text2;
        /// <summary>
        /// Starts Hidden; Hide sets Collapsed instead, so the two states differ in layout.
        /// </summary>
        private Visibility _visibility = Visibility.Hidden;
        /// <summary>
        /// Starts at 0 and is changed only through the setter; Show and Hide leave it as it is.
        /// </summary>
        private double _opacity;
        private object _cursor;
        /// <summary>
        /// Set only by Show; Hide leaves it and _cursor in place, so OnMouseUpCommand can still run
        /// it after hiding.
        /// </summary>
        private Action _cursorAction;

        #endregion

        #region Properties
        
        public ImageSource Icon
        {
            get => _icon;
            set => Set(() => Icon, ref _icon, value);
        }

        public double IconWidth
        {
            get => _iconWidth;
            set => Set(() => IconWidth, ref _iconWidth, value);
        }

        public double IconHeight
        {
            get => _iconHeight;
            set => Set(() => IconHeight, ref _iconHeight, value);
        }

        public string Text1
        {
            get => _text1;
            set => Set(() => Text1, ref _text1, value);
        }

        public string Text2
        {
            get => _text2;
            set => Set(() => Text2, ref _text2, value);
        }

        public double Opacity
        {
            get => _opacity;
            set => Set(() => Opacity, ref _opacity, value);
        }

        public Visibility Visibility
        {
            get => _visibility;
            set => Set(() => Visibility, ref _visibility, value);
        }

        public object Cursor
        {
            get => _cursor;
            set => Set(() => Cursor, ref _cursor, value);
        }

        #endregion

        #region Events

        #region OnShow

        public event EventHandler OnShow;

        #endregion

        #region OnHide

        public event EventHandler OnHide;

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// The fields are written directly, not through the Set-based setters, and one
        /// RaisePropertyChanged call follows the whole batch.
        /// </summary>
        public void Show(ImageSource icon, string text1, string text2, Action action, object cursor = null, Action cursorAction = null, bool isHidingBannerAfterAction = true)
        {
            _icon = icon;
            _text1 = text1;
            _text2 = text2;
            _visibility = Visibility.Visible;
            _cursor = cursor;
            _cursorAction = cursorAction;
            RaisePropertyChanged();

            OnShow?.Invoke(this, EventArgs.Empty);

            // With no action, Show only displays the banner and leaves hiding to the caller.
            if (action == null) { return; }

            // Background priority is below Render, so render work already queued on the dispatcher
            // goes first, and the 100 ms interval adds further delay before the action.
            var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background, (s, e) =>
            {
                ((DispatcherTimer)s).Stop();
                action.Invoke();
                // When false the banner stays up after the action until Hide is called.
                if (isHidingBannerAfterAction)
                {
                    Hide();
                }
            }, System.Windows.Application.Current.Dispatcher);

            timer.Start();
        }

        public void Hide()
        {
            _icon = null;
            _text1 = null;
            _text2 = null;
            _visibility = Visibility.Collapsed;
            RaisePropertyChanged();

            OnHide?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Command Tools

        private void OnMouseUp()
        {
            _cursorAction?.Invoke();
        }

        #endregion

        #region Commands

        private GalaSoft.MvvmLight.Command.RelayCommand _onMouseUpCommand;
        public GalaSoft.MvvmLight.Command.RelayCommand OnMouseUpCommand
        {
            get
            {
                // Created on first access and reused after that, so every binding gets the same
                // command instance.
                return _onMouseUpCommand ?? (_onMouseUpCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OnMouseUp));
            }
        }
        #endregion
    }
}

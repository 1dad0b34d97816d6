/*
 * Code-behind for the notch properties panel. It scrolls the notch list to the selected item the
 * first time the selection changes. Each click on AddRepeatingButton builds a new popup holding a
 * RepeatingView that shares this panel's DataContext. Handlers for the view's buttons are attached
 * when the popup is created and detached in the popup's Closed handler.
 */
using System;
using Quaneren.Presentation.Core.Themes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Notches
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class AllPropertiesView : UserControl
    {
        public AllPropertiesView()
        {
            InitializeComponent();
            // The handler removes this subscription itself, so only the first selection change
            // scrolls the list.
            NotchListBox.SelectionChanged += NotchListBox_SelectionChanged;
        }

        /// <summary>
        /// Scrolls only when there is a selected item, but it unsubscribes even when the selection
        /// was cleared.
        /// </summary>
        private void NotchListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (NotchListBox.SelectedItem != null)
            {
                NotchListBox.ScrollIntoView(NotchListBox.SelectedItem);
            }

            NotchListBox.SelectionChanged -= NotchListBox_SelectionChanged;
        }

        private Popup _addRepeatingPopup;
        private RepeatingView _addRepeatingView;

        /// <summary>
        /// Both popup buttons only close the popup, and the cleanup then runs in
        /// AddRepeatingPopup_Closed.
        /// </summary>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            _addRepeatingPopup.IsOpen = false;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            _addRepeatingPopup.IsOpen = false;
        }

        /// <summary>
        /// Runs however the popup closes, including a click outside it, because StaysOpen is false.
        /// It detaches the button handlers and the DataContext so the discarded view holds neither.
        /// The popup field still refers to the last popup.
        /// </summary>
        private void AddRepeatingPopup_Closed(object sender, EventArgs e)
        {
            ((Popup)sender).Closed -= AddRepeatingPopup_Closed;

            _addRepeatingView.AddButton.Click -= AddButton_Click;
            _addRepeatingView.CloseButton.Click -= CloseButton_Click;

            _addRepeatingView.DataContext = null;
            _addRepeatingView = null;
        }

        private void AddRepeatingButton_OnClick(object sender, RoutedEventArgs e)
        {
            _addRepeatingView = new RepeatingView
            {
                DataContext = DataContext
            };

            _addRepeatingView.AddButton.Click += AddButton_Click;
            _addRepeatingView.CloseButton.Click += CloseButton_Click;

            // AllowsTransparency lets the drop shadow draw beyond the inner border, and the
            // 6-pixel right and bottom margin leaves room for the 6-pixel shadow depth.
            _addRepeatingPopup = new Popup
            {
                Child = new Border
                {
                    Effect = new DropShadowEffect
                    {
                        ShadowDepth = 6,
                        BlurRadius = 6,
                        Opacity = 0.35,
                        Color = Colors.Black,
                        RenderingBias = RenderingBias.Quality
                    },
                    Child = new Border
                    {
                        Background = TryFindResource(AssetResourceKeys.UniformWindowBackground) as Brush,
                        BorderBrush = TryFindResource(AssetResourceKeys.UniformWindowBorderBrush) as Brush,
                        BorderThickness = new Thickness(1),
                        Margin = new Thickness(0,0,6,6),
                        Child = _addRepeatingView
                    }
                },
                AllowsTransparency = true,
                PlacementTarget = AddRepeatingButton,
                Placement = PlacementMode.Bottom,
                VerticalOffset = 8,
                PopupAnimation = PopupAnimation.Slide,
                StaysOpen = false,
                IsOpen = true
            };

            // AddRepeatingPopup_Closed removes this subscription along with the button
            // subscriptions made above.
            _addRepeatingPopup.Closed += AddRepeatingPopup_Closed;
        }
    }
}

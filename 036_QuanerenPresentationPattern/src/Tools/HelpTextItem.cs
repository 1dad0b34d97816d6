/*
 * A help-text entry with fixed text, a tooltip and an optional enum property, whose look follows
 * IsActive. When active it uses the accent brush and shows the semibold layer, and otherwise the
 * normal foreground and the normal-weight layer. Both visibilities switch between Visible and
 * Hidden, not Collapsed, so an element bound to either keeps its layout space and swapping the
 * weight doesn't shift the layout.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

using Quaneren.Core;
using Quaneren.Presentation.Core.Themes;

namespace Quaneren.Presentation.Pattern.Tools
{
    public class HelpTextItem : ObservableObject
    {
        //---------- Public Methods ----------
        public HelpTextItem(string text, string toolTip, Enum property = null)
        {
            Text = text;
            ToolTip = toolTip;
            Property = property;
        }

        /// <summary>
        /// Lets callers make bindings re-read the three derived values when IsActive itself has not
        /// changed.
        /// </summary>
        public void RaiseProperties()
        {
            RaisePropertyChanged(() => Foreground);

            RaisePropertyChanged(() => NormalWeightVisibility);
            RaisePropertyChanged(() => SemiBoldWeightVisibility);
        }

        //---------- Public Properties ----------
        public string Text { get; }
        public string ToolTip { get; }

        public Enum Property { get; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // The derived values all read _isActive, so they are raised after Set stores it.
                // They are raised even when the value didn't change.
                Set(() => IsActive, ref _isActive, value);

                RaisePropertyChanged(() => Foreground);
                RaisePropertyChanged(() => NormalWeightVisibility);
                RaisePropertyChanged(() => SemiBoldWeightVisibility);
            }
        }

        public Brush Foreground
        {
            get
            {
                // TryFindResource returns null for a missing key, so a missing theme entry gives a
                // null brush instead of an exception.
                return _isActive ? (Brush)Application.Current.TryFindResource(AssetResourceKeys.ControlNormalAccentColor) : (Brush)Application.Current.TryFindResource(AssetResourceKeys.ControlNormalForeground);
            }
        }

        public Visibility NormalWeightVisibility
        {
            get { return _isActive ? Visibility.Hidden : Visibility.Visible; }
        }

        public Visibility SemiBoldWeightVisibility
        {
            get { return _isActive ? Visibility.Visible : Visibility.Hidden; }
        }

        //---------- Fields ----------
        private bool _isActive;
    }
}

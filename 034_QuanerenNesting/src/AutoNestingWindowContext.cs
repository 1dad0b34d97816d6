/*
 * Window-level wrapper around an AutoNestingBase view model. It turns the IsNestingChanged event
 * into change notifications for the close-button and close-cancel flags, both taken from
 * IsNesting, and Cleanup removes the subscription.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Actions;
using GalaSoft.MvvmLight.CommandWpf;
using System;

namespace Quaneren.Nesting
{
    public class AutoNestingWindowContext : ObservableObject, IContextWithBindImage
    {
        private readonly AutoNestingBase _content;

        public AutoNestingWindowContext(AutoNestingBase content)
        {
            _content = content;
            _content.IsNestingChanged += _content_IsNestingChanged;
        }

        public override void Cleanup()
        {
            _content.IsNestingChanged -= _content_IsNestingChanged;
        }

        private void _content_IsNestingChanged(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => ShowCloseButton);
            this.RaisePropertyChanged(() => IsClosingCanceled);
        }

        public AutoNestingBase Content => _content;

        /// <summary>
        /// Both flags flip together: while a run is in progress, the close button hides and closing
        /// is cancelled.
        /// </summary>
        public bool ShowCloseButton => !_content.IsNesting;

        public bool IsClosingCanceled => _content.IsNesting;

        public string ImageName => _content.IconName;
        public int ImageWidth => 16; // not important since it isn't displayed
        public int ImageHeight => 16;
    }
}

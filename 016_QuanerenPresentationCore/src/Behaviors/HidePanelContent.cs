/*
 * Auto-hides a docked tool window when its host asks for it. Whenever Host changes, the behavior
 * moves its handler for PanelContentHideRequested from the old host to the new one. The handler
 * sends the window to auto-hide on the requested side. The subscription is removed when the
 * behavior detaches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class HidePanelContent : System.Windows.Interactivity.Behavior<ToolWindow>
    {
        /// <summary>
        /// Changing Host moves the subscription through the change callback. A null host leaves the
        /// behavior unsubscribed.
        /// </summary>
        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register(nameof(Host), typeof(IPanelContentHost), typeof(HidePanelContent),
                                        new PropertyMetadata(null, OnHostPropertyChanged));

        public IPanelContentHost Host
        {
            get => (IPanelContentHost)this.GetValue(HostProperty);
            set => this.SetValue(HostProperty, value);
        }

        /// <summary>
        /// Unhooks from the current host only; earlier hosts were already unhooked when Host
        /// changed.
        /// </summary>
        protected override void OnDetaching()
        {
            if (this.Host != null)
            {
                this.Host.PanelContentHideRequested -= this.Host_PanelContentHideRequested;
            }

            base.OnDetaching();
        }

        /// <summary>
        /// One-to-one mapping from WPF Dock to the docking library's Side. A value outside the four
        /// named ones throws.
        /// </summary>
        private static Side ConvertDockToSide(Dock dock)
        {
            switch (dock)
            {
                case Dock.Left: return Side.Left;
                case Dock.Top: return Side.Top;
                case Dock.Right: return Side.Right;
                case Dock.Bottom: return Side.Bottom;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only a docked window reacts. Auto-hidden, floating or document windows ignore the
        /// request. For example, Dock.Left on a docked window auto-hides it at Side.Left.
        /// </summary>
        private void Host_PanelContentHideRequested(object sender, EventArgs<Dock> e)
        {
            if (this.AssociatedObject.State != DockingWindowState.Docked)
            {
                return;
            }

            this.AssociatedObject.AutoHide(ConvertDockToSide(e.Value));
        }

        private void OnHostPropertyChanged(IPanelContentHost oldHost, IPanelContentHost newHost)
        {
            if (oldHost != null)
            {
                oldHost.PanelContentHideRequested -= this.Host_PanelContentHideRequested;
            }

            if (newHost != null)
            {
                newHost.PanelContentHideRequested += this.Host_PanelContentHideRequested;
            }
        }

        /// <summary>
        /// Static callback required by the metadata; it forwards to the instance overload. Non-host
        /// values become null through as.
        /// </summary>
        private static void OnHostPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((HidePanelContent)sender).OnHostPropertyChanged(e.OldValue as IPanelContentHost, e.NewValue as IPanelContentHost);
        }
    }
}

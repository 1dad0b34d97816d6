/*
 * Docks an auto-hidden tool window when its host asks for it. Whenever Host changes, the behavior
 * moves its handler for PanelContentDockRequested from the old host to the new one. The handler
 * docks the window in its own dock site on the requested side. The subscription is removed when
 * the behavior detaches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class DockPanelContent : System.Windows.Interactivity.Behavior<ToolWindow>
    {
        /// <summary>
        /// Changing Host moves the subscription through the change callback. A null host leaves the
        /// behavior unsubscribed.
        /// </summary>
        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register(nameof(Host), typeof(IPanelContentHost), typeof(DockPanelContent),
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
                this.Host.PanelContentDockRequested -= this.Host_PanelContentDockRequested;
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
        /// Only an auto-hidden window reacts. A docked, floating or document window ignores the
        /// request. For example, a request carrying Dock.Bottom on an auto-hidden window docks it
        /// at Side.Bottom of its current DockSite.
        /// </summary>
        private void Host_PanelContentDockRequested(object sender, EventArgs<Dock> e)
        {
            if (this.AssociatedObject.State != DockingWindowState.AutoHide)
            {
                return;
            }

            this.AssociatedObject.Dock(this.AssociatedObject.DockSite, ConvertDockToSide(e.Value));
        }

        private void OnHostPropertyChanged(IPanelContentHost oldHost, IPanelContentHost newHost)
        {
            if (oldHost != null)
            {
                oldHost.PanelContentDockRequested -= this.Host_PanelContentDockRequested;
            }

            if (newHost != null)
            {
                newHost.PanelContentDockRequested += this.Host_PanelContentDockRequested;
            }
        }

        /// <summary>
        /// Static callback required by the metadata; it forwards to the instance overload. Non-host
        /// values become null through as.
        /// </summary>
        private static void OnHostPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((DockPanelContent)sender).OnHostPropertyChanged(e.OldValue as IPanelContentHost, e.NewValue as IPanelContentHost);
        }
    }
}

/*
 * Reports a tool window's docking state back to a host that asks for it. Whenever Host changes,
 * the behavior moves its handler for the host's PanelContentDockingStateRequested event from the
 * old host to the new one. The handler writes the window's state and side into the event
 * arguments, and the caller reads them once the event has been raised. The subscription is also
 * dropped when the behavior detaches, so a detached behavior no longer answers requests.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Behaviors
{
    public class ChangePanelContentState : System.Windows.Interactivity.Behavior<ToolWindow>
    {
        /// <summary>
        /// Host is a plain dependency property whose change callback does the event wiring. A null
        /// host leaves the behavior unsubscribed.
        /// </summary>
        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register(nameof(Host), typeof(IPanelContentHost), typeof(ChangePanelContentState),
                                        new PropertyMetadata(null, OnHostPropertyChanged));

        public IPanelContentHost Host
        {
            get => (IPanelContentHost)this.GetValue(HostProperty);
            set => this.SetValue(HostProperty, value);
        }

        /// <summary>
        /// Unhooks from the current host only; a host that was replaced earlier was already
        /// unhooked by the change callback.
        /// </summary>
        protected override void OnDetaching()
        {
            if (this.Host != null)
            {
                this.Host.PanelContentDockingStateRequested -= this.Host_PanelContentDockingStateRequested;
            }

            base.OnDetaching();
        }

        /// <summary>
        /// Maps the docking library's Side to a WPF Dock. A missing side becomes Right. For
        /// example, GetCurrentSide() returning null yields Dock.Right. A side value outside the
        /// four named ones throws.
        /// </summary>
        private static Dock ConvertSideToDock(Side? side)
        {
            if (!side.HasValue)
            {
                return Dock.Right;
            }

            switch (side.Value)
            {
                case Side.Left: return Dock.Left;
                case Side.Top: return Dock.Top;
                case Side.Right: return Dock.Right;
                case Side.Bottom: return Dock.Bottom;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The goto case jumps let Docked and AutoHide set State first and then share the Document
        /// branch, which sets Side and selects the window. A Document window gets a Side and
        /// selection, but its State stays as the caller set it.
        /// </summary>
        private void Host_PanelContentDockingStateRequested(object sender, PanelContentDockingStateEventArgs e)
        {
            switch (this.AssociatedObject.State)
            {
                case DockingWindowState.Docked:
                    e.State = PanelContentDockingState.Docked;
                    goto case DockingWindowState.Document;

                case DockingWindowState.AutoHide:
                    e.State = PanelContentDockingState.Hiding;
                    goto case DockingWindowState.Document;

                case DockingWindowState.Document:
                    e.Side = ConvertSideToDock(this.AssociatedObject.GetCurrentSide());
                    this.AssociatedObject.IsSelected = true;
                    break;

                // Any other state, such as floating, leaves the arguments as the caller set
                // them.
                default: break;
            }
        }

        private void OnHostPropertyChanged(IPanelContentHost oldHost, IPanelContentHost newHost)
        {
            if (oldHost != null)
            {
                oldHost.PanelContentDockingStateRequested -= this.Host_PanelContentDockingStateRequested;
            }

            if (newHost != null)
            {
                newHost.PanelContentDockingStateRequested += this.Host_PanelContentDockingStateRequested;
            }
        }

        /// <summary>
        /// Static callback required by the property metadata; it forwards to the instance overload.
        /// The as casts turn any non-host value into null, so such a value is never subscribed.
        /// </summary>
        private static void OnHostPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ChangePanelContentState)sender).OnHostPropertyChanged(e.OldValue as IPanelContentHost, e.NewValue as IPanelContentHost);
        }
    }
}

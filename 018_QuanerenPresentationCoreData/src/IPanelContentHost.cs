using System;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Shell-side host for dockable panels. Each action has a request event so that views can ask
    /// the host without holding a reference to it.
    /// </summary>
    public interface IPanelContentHost
    {
        /// <summary>
        /// Occurs when an action is invoked that should activate a panel content.
        /// </summary>
        event EventHandler<PanelContentTypeEventArgs> PanelContentActivationRequested;

        /// <summary>
        /// Activates the specified panel content.
        /// The panel will become visible if it not already.
        /// </summary>
        /// <param name="type">The panel content's most deeply-derived class object.</param>
        void ActivatePanelContent(object type);

        /// <summary>
        /// Occurrs when an action is invoked that shifts or restores the docking state of a panel content.
        /// </summary>
        event EventHandler<PanelContentDockingStateEventArgs> PanelContentDockingStateRequested;

        /// <summary>
        /// Saves the state of the panel content's docking and position.
        /// </summary>
        void SavePanelContentDockingState();

        /// <summary>
        /// Restores the previously saved docking state and position of the panel content.
        /// </summary>
        void RestorePanelContentDockingState();

        /// <summary>
        /// Occurs when an action is invoked that should dock a panel content.
        /// </summary>
        event EventHandler<EventArgs<System.Windows.Controls.Dock>> PanelContentDockRequested;

        /// <summary>
        /// Docks the panel content.
        /// </summary>
        void DockPanelContent();

        /// <summary>
        /// Docks the panel content on the specified side.
        /// </summary>
        /// <param name="side">The <see cref="System.Windows.Controls.Dock"/> side to attach to.</param>
        void DockPanelContent(System.Windows.Controls.Dock side);

        /// <summary>
        /// Occurs when an action is invoked that should hide a panel content.
        /// </summary>
        event EventHandler<EventArgs<System.Windows.Controls.Dock>> PanelContentHideRequested;

        /// <summary>
        /// Hides the panel content.
        /// </summary>
        void HidePanelContent();

        /// <summary>
        /// Hides the panel content by moving it to the specified side.
        /// </summary>
        /// <param name="side">The <see cref="System.Windows.Controls.Dock"/> side to hide to.</param>
        void HidePanelContent(System.Windows.Controls.Dock side);
    }

    /// <summary>
    /// Specifies the docking state of a panel content.
    /// </summary>
    public enum PanelContentDockingState
    {
        /// <summary>
        /// State when initialized.
        /// </summary>
        None,

        /// <summary>
        /// In a panel container.
        /// </summary>
        Docked,

        /// <summary>
        /// In a grid container.
        /// </summary>
        Hiding,
    }
}

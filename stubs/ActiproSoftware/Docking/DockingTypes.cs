// Stand-in for the Actipro docking enumerations, event arguments and dock targets, which no
// registry serves.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Where a docking window shows when open: docked at a side, auto-hidden at a side, or among the
    /// documents.
    /// </summary>
    public enum DockingWindowState
    {
        Docked,
        AutoHide,
        Document,
    }

    /// <summary>
    /// How the documents show: as tabs, or all at once (cascaded or tiled).
    /// </summary>
    public enum MdiKind
    {
        Tabbed,
        Standard,
    }

    /// <summary>
    /// Something a tool window can be docked against: a dock site (its edge) or a tool window
    /// (beside it).
    /// </summary>
    public interface IDockTarget
    {
    }

    public class DockingWindowEventArgs : EventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            Window = window;
        }

        public DockingWindow Window { get; }
    }

    public class DockingWindowsEventArgs : EventArgs
    {
        public DockingWindowsEventArgs(IList<DockingWindow> windows)
        {
            Windows = new ReadOnlyCollection<DockingWindow>(windows);
        }

        public ReadOnlyCollection<DockingWindow> Windows { get; }

        /// <summary>
        /// Set by a WindowsClosing handler to keep the windows open.
        /// </summary>
        public bool Cancel { get; set; }
    }
}

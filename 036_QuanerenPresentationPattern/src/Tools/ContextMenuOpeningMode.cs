namespace Quaneren.Presentation.Pattern.Tools
{
    /// <summary>
    /// Defines act setting for when opening element context menus.
    /// </summary>
    public enum ContextMenuOpeningMode
    {
        /// <summary>
        /// Element context menus can open.
        /// </summary>
        Enabled,

        /// <summary>
        /// Element context menus don't open.
        /// </summary>
        Disabled,

        /// <summary>
        /// Element context menus don't open until you're done with whatever it is you're doing, et cetera, then they're back to being opened.
        /// </summary>
        DisabledOnce
    }
}

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// The icon of a feed message: None, or the name of one of the System.Drawing.SystemIcons.
    /// </summary>
    public enum MsgBoxImageType
    {
        None,
        Application,
        Asterisk,
        Error,
        Exclamation,
        Hand,
        Information,
        Question,
        Shield,
        Warning,
        WinLogo
    }
}

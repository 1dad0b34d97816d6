namespace Quaneren.Presentation.Pattern.Tools
{
    /// <summary>
    /// Names of the keys and buttons shown in the status-bar help items.
    /// </summary>
    public static class HardwareModifiers
    {
        public const string LMB = "LMB";
        public const string Ctrl = "Ctrl";
        public const string Shift = "Shift";
        public const string Tab = "Tab";
        public const string Esc = "Esc";
    }
}

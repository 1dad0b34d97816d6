// Stand-in for the Actipro Ribbon's key-tip shortcut choice, which no registry serves: which keys the
// ribbon's key-tip mode takes as shortcuts (PatternSmith turns them off while a text or guide tool needs
// the keys).
namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public enum KeyTipModeShortcuts
    {
        None,
        ZeroToNine,
    }
}

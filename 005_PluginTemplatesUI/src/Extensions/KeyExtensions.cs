using System.Windows.Input;

namespace Plugin.Templates.UI.Extensions
{
    public static class KeyExtensions
    {
        /// <summary>
        /// Control, Alt (which arrives as System) and the Windows keys; Shift is not counted, since
        /// it only changes the case of a letter.
        /// </summary>
        public static bool IsModifier(this Key key)
        {
            return key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftAlt || key == Key.RightAlt ||
                   key == Key.System || key == Key.LWin || key == Key.RWin;
        }

        public static bool IsLetter(this Key key)
        {
            return key >= Key.A && key <= Key.Z;
        }

        /// <summary>
        /// The letter a letter key types, upper case with Shift held.
        /// </summary>
        public static char GetCharacter(this Key key, bool shift)
        {
            var character = (char)('a' + (key - Key.A));
            return shift ? char.ToUpperInvariant(character) : character;
        }
    }
}

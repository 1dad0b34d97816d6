/*
 * Keeps a process-wide map from help content types to hotkey text, seeded with defaults and
 * changeable at runtime. RegisterHotKeys turns a key sequence into text and stores it, overwriting
 * any earlier entry for that type. GetHotKeys returns the stored text, or an empty string for a
 * type that has no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Quaneren.CadShotVision.Help.ActiveHelp;
using Quaneren.CadShotVision.Help.ActiveHelp.Marking;
using Quaneren.CadShotVision.Help.ActiveHelp.Navigation;
using Quaneren.CadShotVision.Help.ActiveHelp.Perimeter;

namespace Quaneren.CadShotVision.Help.HelpSystem
{
    internal static class HelpContentHotKeyManager
    {
        /// <summary>
        /// Static and mutable, so every registration is shared by all callers for the life of the
        /// process. The values are strings rather than Key values.
        /// </summary>
        private static readonly Dictionary<Type, string> Hotkeys = new Dictionary<Type, string>
        {
            { typeof(Patterns), "P" },
            { typeof(Holes), "H" },
            { typeof(Table), "B" },
            { typeof(PaintLine), "L" },
            { typeof(PaintFreehand), "F" },
            { typeof(Erase), "E" },
            { typeof(PickColor), "K" },
            { typeof(ToggleCorners), "C" },
            { typeof(AddNotches), "N" },
            { typeof(AddRemovePoints), "A" },
            { typeof(Finish), "F" },
            { typeof(ZoomAll), "Ctrl+Space" }
        };

        /// <summary>
        /// The key sequence is read once into a list. An empty sequence stores an empty string, and
        /// registering a type again replaces its text.
        /// </summary>
        public static void RegisterHotKeys(Type helpContentType, IEnumerable<Key> keyCombination)
        {
            var hotkeys = CreateHotkeyCombo(keyCombination.ToList());
            if (Hotkeys.ContainsKey(helpContentType))
            {
                Hotkeys[helpContentType] = hotkeys;
                return;
            }

            Hotkeys.Add(helpContentType, hotkeys);
        }

        public static string GetHotKeys(Type helpContentType)
        {
            if (!Hotkeys.ContainsKey(helpContentType))
            {
                return "";
            }

            return Hotkeys[helpContentType];
        }

        /// <summary>
        /// Joins key names with " + ". For example, [LeftCtrl, S] gives "LeftCtrl + S", and a
        /// single key gives just its name.
        /// </summary>
        private static string CreateHotkeyCombo(List<Key> keys)
        {
            if (!keys.Any()) return "";
            var output = new StringBuilder(keys[0].ToString());
            for (var i = 1; i < keys.Count; i++)
            {
                output.Append(" + ");
                output.Append(keys[i]);
            }

            return output.ToString();
        }
    }
}

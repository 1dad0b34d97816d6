/*
 * Declares a WPF command collection contract: finding commands by path, assigning shortcuts,
 * loading UI definitions from paths, and adding or removing command bindings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quaneren.UI.Wpf
{
    public interface ICommandCollection
    {
        WpfUISet UISet { get; set; }
        ICommand FindCommand(String path);
        void AddCommandShortcuts(ICommand command, String shortcuts);
        IEnumerable<Double> LoadUIBackground(String[] paths);
        void LoadUI(params String[] paths);
        void LoadUI();
        void AddCommandBindings();
        void RemoveCommandBindings();
    }
}

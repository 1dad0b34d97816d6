using System;

namespace Quaneren.MaterialLibrary.Editor.Grouping
{
    /// <summary>
    /// Arguments of the IsRenamingChanged event: the group's name before and after the rename.
    /// </summary>
    public class MaterialGroupItemRenamingChangedEventArgs : EventArgs
    {
        public MaterialGroupItemRenamingChangedEventArgs(string oldName, string newName)
        {
            OldName = oldName;
            NewName = newName;
        }

        public string OldName { get; }

        public string NewName { get; }
    }
}

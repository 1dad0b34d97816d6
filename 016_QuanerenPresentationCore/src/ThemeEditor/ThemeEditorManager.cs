/*
 * Shared list of resource key container types, which Show fills when it is still null.
 */
using System;
using System.Collections.ObjectModel;

namespace Quaneren.Presentation.Core.ThemeEditor
{
    public static class ThemeEditorManager
    {
        public static ReadOnlyCollection<Type> ContainerTypes { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Media;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.ThemeEditor.Resources
{
    /// <summary>
    /// A control found under the mouse while snooping, with the theme resources its properties
    /// resolve to (at least one).
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class SnoopingControlItem : ObservableObject
    {
        public SnoopingControlItem(Visual visual, IList<SnoopingPropertyItem> properties)
        {
            Visual = visual ?? throw new ArgumentNullException(nameof(visual));
            Properties = new ReadOnlyCollection<SnoopingPropertyItem>(properties);
        }

        public Visual Visual { get; }

        /// <summary>
        /// The control's type name; the editor searches the resource categories by it.
        /// </summary>
        public string VisualTypeName => Visual.GetType().Name;

        public ReadOnlyCollection<SnoopingPropertyItem> Properties { get; }
    }
}

using System;

namespace Quaneren.Presentation.Core.Editors.Visuals
{
    /// <summary>
    /// A visual that can be selected; raises <see cref="IsSelectedChanged"/> with itself as sender.
    /// </summary>
    public interface ISelectableVisual
    {
        bool IsSelected { get; set; }

        event EventHandler IsSelectedChanged;
    }
}

/*
 * Contract for views that raise a plain EventHandler named Focused.
 */
using System;

namespace Quaneren.Presentation.Core
{
    public interface IFocusableView
    {
        event EventHandler Focused;
    }
}

/*
 * Declares two focus contracts: one only raises focus requests, and the other can also take focus
 * directly, with or without a state object.
 */
using System;

namespace Quaneren.Presentation.Core
{
    public interface IFocusRequestSource
    {
        event EventHandler<EventArgs> FocusRequested;
    }

    public interface IFocusable
    {
        event EventHandler FocusRequested;
        void Focus();
        void Focus(object state);
    }
}

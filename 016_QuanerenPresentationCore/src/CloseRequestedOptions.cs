/*
 * Flags sent with a close request; None is zero and SaveChanges is bit one, so the flags can be
 * combined.
 */
using System;

namespace Quaneren.Presentation.Core
{
    [Flags]
    public enum CloseRequestedOptions
    {
        None = 0,
        SaveChanges = 1,
    }
}

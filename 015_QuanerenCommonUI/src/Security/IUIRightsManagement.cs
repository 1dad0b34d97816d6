/*
 * Exposes an application name and a read-only collection of DisableableFeature values tied to the
 * locked state.
 */
using System.Collections.Generic;
using Quaneren.Security;

namespace Quaneren.Common.UI.Security
{
    public interface IUIRightsManagement
    {
        string ApplicationName { get; }
        IReadOnlyCollection<DisableableFeature> FeaturesDisabledWhenLocked { get;}
    }
}

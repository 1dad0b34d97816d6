/*
 * Project-level settings: fill color switches, child settings looked up by reference type, default
 * group settings and a back-reference to the owning source.
 */
using Quaneren.Core;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Data
{
    public interface IProjectSettingsSource : IFillColorSettings
    {
        IPresentationSettingsSource SettingsSource { get; set; }

        T GetChildSettings<T>() where T : class;

        ICollection<GroupSettings> DefaultGroups { get; }
    }
}

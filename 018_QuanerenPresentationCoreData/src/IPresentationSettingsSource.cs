/*
 * Root of the presentation settings. It provides save, reload and reset calls, a change event,
 * zoom behaviour, the tool collection, and the project, editor, plotting and printed-graphics
 * settings groups.
 */
using Quaneren.Core;
using Quaneren.Core.Plotting;
using System;

namespace Quaneren.Presentation.Core.Data
{
    public interface IPresentationSettingsSource : IPresentationUnitSettings, IUnitSettings
    {
        void Save();
        void Reload();
        void Reset();

        event EventHandler SettingsChanged;

        float ZoomFactor { get; }

        bool InvertZoomDirection { get; }

        ToolCollection ToolCollection { get; }

        IProjectSettingsSource ProjectSettings { get; }
        
        IEditorSettings PatternEditorSettings { get; }

        IPlottingSettings PlottingSettings { get; }

        IPrintedGraphicsSettings PrintedGraphicsSettings { get; }
    }
}

/*
 * Bundles what a visual needs: a project definition, a settings source and projector settings.
 * ToolMap and Project are read through the definition each time they are accessed. ToolMap is
 * virtual so that a subclass can supply another map.
 */
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.Editors
{
  public class VisualDependencyContainer
  {
    public VisualDependencyContainer(ProjectDefinition projectDefinition, IPresentationSettingsSource settingsSource, IProjectorSettings projectorSettings)
    {
      ProjectDefinition = projectDefinition;
      SettingsSource = settingsSource;
      ProjectorSettings = projectorSettings;
    }


    public ProjectDefinition ProjectDefinition { get; }
    public virtual ToolMap ToolMap => ProjectDefinition.ToolMap;
    public PresentationProject Project => ProjectDefinition.Project;
    public IPresentationSettingsSource SettingsSource { get; }
    public IProjectorSettings ProjectorSettings { get; }
  }
}

/*
 * Base for editor operations that run through a RelayCommand and can show a translucent preview of
 * their result. Subclasses supply CanExecute, Execute, the change event and, for previews,
 * CreatePreviewEntities. CreatePreview first removes any earlier preview. It then builds an
 * EntityVisual for each entity, sets every render description to half opacity and adds them to the
 * canvas. The visuals are kept in PreviewVisuals so that DestroyPreview can remove exactly those
 * descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Rendering.Elements;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Pattern
{
  public abstract class Feature : InterfaceWrapper
  {
    protected List<EntityVisual> PreviewVisuals { get; } = new List<EntityVisual>();

    private RelayCommand _command;

    protected Feature(IEditor editor)
      : base(editor)
    {
    }

    public abstract bool CanExecute();

    protected bool LastCanExecuteState { get; set; }

    public abstract object Execute();

    public abstract event EventHandler CanExecuteChanged;

    /// <summary>
    /// Preview visuals are built with dynamic entities, geometry points and notch points.
    /// </summary>
    public EntityVisualBuildOptions PreviewBuildOptions => EntityVisualBuildOptions.DynamicEntities | EntityVisualBuildOptions.GeometryPoints | EntityVisualBuildOptions.NotchPoints;

    public virtual IEnumerable<Entity> CreatePreviewEntities() { return null; }

    public virtual void CreatePreview()
    {
      DestroyPreview();

      var entities = CreatePreviewEntities().ToList();

      if (!entities.Any())
        return;

      var visualDataSource = GetVisualDataSource();

      var renderDescriptions = new List<RenderDescription>();

      foreach (var entity in entities)
      {
        // The last argument follows the GeometryPoints flag of the preview options, so previews
        // include geometry points.
        var visual = new EntityVisual(Editor, visualDataSource.SettingsSource.PatternEditorSettings, visualDataSource.ToolMap, entity, PreviewBuildOptions, -1, false, PreviewBuildOptions.HasFlag(EntityVisualBuildOptions.GeometryPoints));
        
        PreviewVisuals.Add(visual);

        renderDescriptions.AddRange(visual.RenderDescriptions);
      }

      renderDescriptions.ForEach(d =>
        {
          d.Element.Opacity = .5f;
        });

      Canvas.AddRenderDescriptions(renderDescriptions);
    }

    public virtual void DestroyPreview()
    {
      if (!PreviewVisuals.Any())
        return;

      // This lazy query is enumerated by the removal call below, before Clear empties the list it
      // reads from.
      var renderDescriptions = PreviewVisuals.SelectMany(v => v.RenderDescriptions);
      
      Canvas.RemoveRenderDescriptions(renderDescriptions);

      PreviewVisuals.Clear();
    }

    /// <summary>
    /// Created on first access and reused afterwards; the command discards Execute's return value
    /// and uses CanExecute as its predicate.
    /// </summary>
    public RelayCommand Command => _command ?? (_command = new RelayCommand(() => { Execute(); }, CanExecute));
  }
}

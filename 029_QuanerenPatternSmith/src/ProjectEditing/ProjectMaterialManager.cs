/*
 * Applies undoable changes to a project's material templates. It can replace the whole set, switch
 * the current template, or change a roll's width. Each public method returns at once if an editor
 * is busy. Otherwise it puts the editor or editors into CommittingChanges and hooks the base
 * class's ChangesCompleted handlers. It then passes do and undo delegates to UndoRedoManager. When
 * the set is replaced, a ReplaceMaterialsHelper keeps the old and new lists and the nests created
 * or removed, so redo and undo can restore those same nests.
 */
using System;
using System.Linq;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project;
using System.Collections.Generic;

namespace Quaneren.PatternSmith.ProjectEditing
{
  public sealed class ProjectMaterialManager : Feature
  {
    private readonly ProjectDocument _document;

    public ProjectMaterialManager(ProjectDocument document) : base(document.ProjectEditor)
    {
      _document = document;
    }

    public void ReplaceMaterials(IEnumerable<MaterialTemplate> templates)
    {
      // Both this feature and the nest editor must be idle, or the request is dropped silently.
      if (IsBusy || NestEditor.IsBusy)
        return;

      CurrentState = new CommittingChanges();
      NestEditor.CurrentState = new CommittingChanges();

      // Both lists are copied into snapshots, so later edits to the project's collection, or a
      // lazy caller sequence, cannot change what undo and redo replay.
      var oldTemplates = ProjectDefinition.Project.Materials.Templates.ToList().AsReadOnly();
      var newTemplates = templates.ToList().AsReadOnly();

      var report = new ReplaceMaterialsReport();
      var helper = new ReplaceMaterialsHelper(oldTemplates, newTemplates);

      ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
      NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
      UndoRedoManager.DualAction(helper, UndoReplaceMaterialsAction, ReplaceMaterialsAction, report);
    }

    private void ReplaceMaterialsAction(ReplaceMaterialsHelper helper)
    {
      var project = ProjectDefinition.Project;

      foreach (MaterialTemplate template in helper.NewTemplates)
      {
        // Templates are matched by MaterialId, not by reference; a match that differs by Equals is
        // swapped for a clone, and the current template follows it if it has the same id.
        MaterialTemplate oldTemplate = project.Materials.Templates.FirstOrDefault(t => t.MaterialId == template.MaterialId);
        if (oldTemplate != null)
        {
          if (!oldTemplate.Equals(template))
          {
            var newTemplate = template.Clone();
            project.ReplaceMaterialTemplate(oldTemplate, newTemplate);

            if (project.CurrentMaterialTemplate != null && project.CurrentMaterialTemplate.MaterialId == newTemplate.MaterialId)
              project.CurrentMaterialTemplate = newTemplate;
          }
        }
        else
        {
          // On the first run a new nest is created and stored under its template. On a redo, the
          // stored nest is passed back in, so the restored nest is the same object that later
          // actions refer to.
          if (!helper.HasDoneActionOnce)
          {
            var nest = project.AddMaterialTemplate(template, _document.GetDefaultNestingLength());
            helper.AddedNests.Add(template, nest);
          }
          else
          {
            project.AddMaterialTemplate(template, _document.GetDefaultNestingLength(), new[] { helper.AddedNests[template] });
          }
        }
      }

      // Any project template whose id is missing from the new list is removed. The ToList calls
      // fix the set before removal begins, so the loop never iterates a changing collection.
      foreach (MaterialTemplate template in project.Materials.Templates.ToList().Where(template => helper.NewTemplates.FirstOrDefault(t => t.MaterialId == template.MaterialId) == null).ToList())
      {
        var nests = project.RemoveMaterialTemplate(template);
        if (!helper.HasDoneActionOnce)
        {
          helper.RemovedNests.Add(template, nests);
        }
      }

      _document.OnMaterialReplaced(project);

      // The flag is set only after a full pass, so only the first run fills AddedNests and
      // RemovedNests.
      helper.HasDoneActionOnce = true;
    }

    private void UndoReplaceMaterialsAction(ReplaceMaterialsHelper helper)
    {
      var project = ProjectDefinition.Project;

      // Undo mirrors the action. It restores clones of the old templates, re-adds removed
      // templates with the nests saved on the first run, and then drops templates that were only
      // in the new set.
      foreach (MaterialTemplate template in helper.OldTemplates)
      {
        MaterialTemplate newTemplate = project.Materials.Templates.FirstOrDefault(t => t.MaterialId == template.MaterialId);
        if (newTemplate != null)
        {
          if (!newTemplate.Equals(template))
          {
            var oldTemplate = template.Clone();
            project.ReplaceMaterialTemplate(newTemplate, oldTemplate);

            if (project.CurrentMaterialTemplate != null && project.CurrentMaterialTemplate.MaterialId == oldTemplate.MaterialId)
              project.CurrentMaterialTemplate = oldTemplate;
          }
        }
        else
        {
          project.AddMaterialTemplate(template, _document.GetDefaultNestingLength(), helper.RemovedNests[template]);
        }
      }

      // Removes templates whose ids are not in the old list, such as those the action added.
      foreach (MaterialTemplate template in project.Materials.Templates.ToList().Where(template => helper.OldTemplates.FirstOrDefault(t => t.MaterialId == template.MaterialId) == null).ToList())
      {
        project.RemoveMaterialTemplate(template);
      }

      _document.OnMaterialReplaced(project);
    }

    public void SetCurrentMaterialTemplate(MaterialTemplate newTemplate)
    {
      if (NestEditor.IsBusy)
        return;

      NestEditor.CurrentState = new CommittingChanges();

      // The report holds both the current template and the new one, for describing the change in
      // undo and redo.
      var report = new ChangeMaterialReport(ProjectDefinition.Project.CurrentMaterialTemplate, newTemplate);

      NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
      UndoRedoManager.SingleAction(ProjectDefinition.Project.CurrentMaterialTemplate, newTemplate, ChangeMaterialTemplate, report);
    }

    private void ChangeMaterialTemplate(MaterialTemplate oldTemplate, MaterialTemplate newTemplate)
    {
      ProjectDefinition.Project.CurrentMaterialTemplate = newTemplate;
      _document.RaisePropertiesOnMaterialTemplateChanged(newTemplate);
      UpdatePatternPerimeterFills();
      UpdatePatternFlipIcon(null);
      NestEditor.ChangeCurrentVisuals(ProjectDefinition.Project.CurrentNest); // needed because current nest is dependant on template
    }

    public void SetCurrentMaterialWidth(double width)
    {
      if (NestEditor.IsBusy)
        return;

      // Only a roll template has a width to change; for any other kind of template this does
      // nothing.
      if (!(ProjectDefinition.Project.CurrentMaterialTemplate is RollTemplate template))
        return;

      NestEditor.CurrentState = new CommittingChanges();

      // A new template is derived with the changed width, and the old instance is kept unchanged
      // as the undo target.
      var newTemplate = template.WithPattern(template.Pattern.WithWidth(width));

      NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;
      UndoRedoManager.SingleAction(template, newTemplate, ReplaceMaterialTemplateAction, new ChangeMaterialWidthReport(width));
    }

    private void ReplaceMaterialTemplateAction(MaterialTemplate oldTemplate, MaterialTemplate newTemplate)
    {
      // After the swap, the brushes are remapped from the old template to the new one and the
      // canvas is rebuilt, so nests drawn with the old material update.
      ProjectDefinition.Project.ReplaceMaterialTemplate(newTemplate);
      ProjectDefinition.Project.CurrentMaterialTemplate = newTemplate;
      _document.RaisePropertiesOnMaterialTemplateReplaced();
      Brushes.ReplaceMaterial(oldTemplate, newTemplate);
      NestEditor.RebuildCanvas();
    }
  }
}

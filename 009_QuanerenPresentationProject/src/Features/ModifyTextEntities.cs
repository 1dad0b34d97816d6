/*
 * Applies the edits from the modify-text dialog to the text, barcode and font entities inside
 * patterns, then commits the changed patterns as one replacement. ShowDialog gathers per-entity
 * settings and keeps only patterns that hold at least one of those three entity kinds. It passes
 * ConvertEntities to the private ReplacePatterns as the per-pattern conversion. That overload
 * drops patterns that came back unchanged and shows a message if none remain. Otherwise it sets
 * both editors to committing, attaches the state-restoring handlers and calls the base
 * replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Slicer;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Features.ModifyText;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ModifyTextEntities : Feature
    {
        public ModifyTextEntities(IEditor editor) : base(editor) { }

        /// <summary>
        /// Per-pattern conversion: the flag reports whether anything changed, and the pattern is
        /// only used when the flag is true.
        /// </summary>
        private delegate (bool wasChanged, Pattern newPattern) GetNewPattern(Pattern oldPattern);

        /// <summary>
        /// Rebuilds a pattern's entity list in its original order, matching each entity to its
        /// dialog settings by PersistentId. Without a type change, the entity keeps its kind and
        /// only the edited properties are replaced. With a type change, a new entity of the target
        /// kind is built from the old one's placement and text.
        /// </summary>
        private static (bool, Pattern) ConvertEntities(Pattern oldPattern, IReadOnlyList<ModifyTextEntitiesPropertiesContext> wrappers)
        {
            var hasChanges = false;
            var pattern = oldPattern;

            var entities = new List<Entity>();
            foreach (Entity entity in oldPattern.Entities)
            {
                // The lookup is a linear search per entity, and if two settings share an Id, the
                // first one wins.
                var wrapper = wrappers.FirstOrDefault(p => p.Id == entity.PersistentId);
                // Entities with no settings entry, or whose settings report no change, are copied
                // across unchanged.
                if (wrapper == null || !wrapper.HasAnyChanged)
                    entities.Add(entity);
                else
                {
                    // The chosen tool layer replaces the entity's layer only when the tool was
                    // edited; otherwise the current layer is carried into both the property edits
                    // and the type conversions.
                    var newTool = wrapper.HasToolChanged ? wrapper.GetSelectedToolLayer() : entity.Layer;

                    switch (entity)
                    {
                        case TextEntity text:

                            // If there is a type change, we update the entity because it might not be a text entity anymore

                            if (wrapper.HasTypeChanged)
                            {
                                hasChanges = true;
                                switch (wrapper.Type)
                                {
                                    case TextType.Barcode:
                                    // The barcode keeps the text's center, secondary layers,
                                    // string, order and part template id, and takes rotation,
                                    // height and print-with-text from the dialog.
                                    entities.Add(new BarcodeEntity(newTool, text.SecondaryLayers, text.Center, wrapper.Rotation, text.Text, wrapper.Height, wrapper.PrintWithText, text.Order, partTemplateId: text.PartTemplateId));
                                    break;
                                    case TextType.Font:
                                    // The font is regular Arial with a point size of Height * 72,
                                    // so a height of 0.25 gives an 18-point font.
                                    entities.Add(new FontEntity(newTool, text.SecondaryLayers, text.Center, wrapper.Rotation, text.Text, new System.Drawing.Font("Arial", (float)(wrapper.Height * (72)), System.Drawing.FontStyle.Regular), new Point2d(1, 1), true, order: text.Order, partTemplateId: text.PartTemplateId));
                                    break;
                                    default:
                                    continue;
                                }
                            }
                            else
                            {
                                // Each edited property is applied in turn through With, building
                                // on the result of the previous step, so several edits combine
                                // into one new entity.
                                var newText = text;
                                if (wrapper.HasToolChanged)
                                {
                                    hasChanges = true;
                                    newText = newText.With(layer: newTool);
                                }
                                if (wrapper.HasHeightChanged)
                                {
                                    hasChanges = true;
                                    newText = newText.With(height: wrapper.Height);
                                }
                                if (wrapper.HasRotationChanged)
                                {
                                    hasChanges = true;
                                    newText = newText.With(rotation: wrapper.Rotation);
                                }

                                entities.Add(newText);
                            }
                            break;

                        case BarcodeEntity barcode:

                            // If there is a type change, we update the entity because it might not be a barcode entity anymore

                            if (wrapper.HasTypeChanged)
                            {
                                hasChanges = true;
                                switch (wrapper.Type)
                                {
                                    case TextType.Text:
                                    // Converting a barcode to text carries over no print-with-text
                                    // setting, because TextEntity is built without one.
                                    entities.Add(new TextEntity(newTool, barcode.SecondaryLayers, barcode.Center, wrapper.Rotation, barcode.Text, wrapper.Height, order: barcode.Order, partTemplateId: barcode.PartTemplateId));
                                    break;
                                    case TextType.Font:
                                    entities.Add(new FontEntity(newTool, barcode.SecondaryLayers, barcode.Center, wrapper.Rotation, barcode.Text, new System.Drawing.Font("Arial", (float)(wrapper.Height * (72)), System.Drawing.FontStyle.Regular), new Point2d(1, 1), true, order: barcode.Order, partTemplateId: barcode.PartTemplateId));
                                    break;
                                    default:
                                    continue;
                                }
                            }
                            else
                            {
                                var newBarcode = barcode;
                                // Only barcodes honour the print-with-text edit; it is applied
                                // before the tool, height and rotation edits.
                                if (wrapper.HasPrintWithTextChanged)
                                {
                                    hasChanges = true;
                                    newBarcode = newBarcode.With(printWithText: wrapper.PrintWithText);
                                }
                                if (wrapper.HasToolChanged)
                                {
                                    hasChanges = true;
                                    newBarcode = newBarcode.With(layer: newTool);
                                }
                                if (wrapper.HasHeightChanged)
                                {
                                    hasChanges = true;
                                    newBarcode = newBarcode.With(height: wrapper.Height);
                                }
                                if (wrapper.HasRotationChanged)
                                {
                                    hasChanges = true;
                                    newBarcode = newBarcode.With(rotation: wrapper.Rotation);
                                }

                                entities.Add(newBarcode);
                            }
                            break;

                        case FontEntity fontEntity:

                            // If there is a type change, we update the entity because it might not be a font entity anymore

                            if (wrapper.HasTypeChanged)
                            {
                                hasChanges = true;
                                switch (wrapper.Type)
                                {
                                    case TextType.Text:
                                    entities.Add(new TextEntity(newTool, fontEntity.SecondaryLayers, fontEntity.Center, wrapper.Rotation, fontEntity.Text, wrapper.Height, order: fontEntity.Order, partTemplateId: fontEntity.PartTemplateId));
                                    break;
                                    case TextType.Barcode:
                                    entities.Add(new BarcodeEntity(newTool, fontEntity.SecondaryLayers, fontEntity.Center, wrapper.Rotation, fontEntity.Text, wrapper.Height, wrapper.PrintWithText, fontEntity.Order, partTemplateId: fontEntity.PartTemplateId));
                                    break;
                                    default:
                                    continue;
                                }
                            }
                            else
                            {
                                var newFont = fontEntity;
                                if (wrapper.HasToolChanged)
                                {
                                    hasChanges = true;
                                    newFont = newFont.With(layer: newTool);
                                }
                                if (wrapper.HasHeightChanged)
                                {
                                    hasChanges = true;
                                    // Font height goes through WithHeight rather than
                                    // With(height:), unlike the text and barcode branches.
                                    newFont = newFont.WithHeight(wrapper.Height);
                                }
                                if (wrapper.HasRotationChanged)
                                {
                                    hasChanges = true;
                                    newFont = newFont.With(rotation: wrapper.Rotation);
                                }

                                entities.Add(newFont);
                            }
                            break;

                    }
                }

            }

            // A new pattern is built only when something changed, so an untouched pattern comes
            // back as the same instance with false and is filtered out by the caller.
            if (hasChanges)
            {
                pattern = oldPattern.With(entities: new EntityCollection(entities));
            }

            return (hasChanges, pattern);
        }

        /// <summary>
        /// Changes the caller's oldPatterns list in place by removing the patterns the conversion
        /// left unchanged, so it stays index-aligned with newPatterns. For example, three candidate
        /// patterns with only one edited leave one old and one new pattern.
        /// </summary>
        private void ReplacePatterns(List<Pattern> oldPatterns, GetNewPattern newPatternFunc, OperationReport report)
        {
            var newPatterns = new List<Pattern>();
            // The loop runs over a copy because Remove on the list being enumerated would make the
            // enumerator throw InvalidOperationException.
            foreach (var oldPattern in oldPatterns.ToList())
            {
                var (wasChanged, newPattern) = newPatternFunc.Invoke(oldPattern);
                if (!wasChanged)
                {
                    oldPatterns.Remove(oldPattern);
                }
                else
                {
                    newPatterns.Add(newPattern);
                }
            }

            // When nothing changed, an information message is shown and neither editor leaves its
            // current state.
            if (oldPatterns.Count == 0)
            {
                UniformMessageBox.ShowInformation(Properties.Resources.NoPatternsChanged);
                return;
            }

            // The committing states and restore handlers are set up only after it is known that
            // there is something to commit.
            CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

            // Delegates to the base overload that takes read-only old and new lists.
            ReplacePatterns(oldPatterns.AsReadOnly(),
              newPatterns.ToReadOnly(),
              report);
        }

        public void ShowDialog(IReadOnlyList<Pattern> patterns, IPresentationSettingsSource settingsSource)
        {
            // The busy check runs before the dialog opens, so no dialog is shown while a commit is
            // in progress.
            if (IsBusy || NestEditor.IsBusy)
                return;

            var dialogResult = ModifyTextEntitiesDialog.ShowDialog(patterns, settingsSource, ProjectDefinition.ToolCollectionSource, ProjectDefinition.Project.ToolReferences, out var results);
            // A cancelled dialog changes nothing.
            if (!dialogResult)
                return;

            // Patterns without any text, barcode or font entity are never converted and never
            // appear in the report.
            var patternsToChange = patterns.Where(pattern => pattern.Entities.Any(e => e is TextEntity || e is BarcodeEntity || e is FontEntity)).ToList();

            // The lambda captures the dialog results, so every pattern is converted against the
            // same list of per-entity settings.
            ReplacePatterns(patternsToChange, pattern => ConvertEntities(pattern, results), new ModifyTextEntitiesReport(patternsToChange));
        }
    }
}

/*
 * Turns a NestFab nesting result into nests for the current material and commits the full nest
 * list in one replacement. Nests before the current nest number are kept unchanged. Each result
 * sheet then fills the next nest in order by appending its placements to that nest's copies, and
 * sheets beyond the last nest create new roll nests. Nests left after the filled range are kept at
 * the end. Each placement is matched to a project pattern by the GUID in its name, converted from
 * inches, and given a rotation that adds alignment or initial-rotation settings to the result
 * angle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Nesting;
using Quaneren.Nesting.NestFab.Serialization;
using GalaSoft.MvvmLight.Messaging;
using Quaneren.Core.Geometry;
using Color = System.Drawing.Color;

namespace Quaneren.Presentation.Nesting.Features
{
    public class NestFromNestFab : Feature
    {
        public NestFromNestFab(IEditor editor)
            : base(editor)
        {
        }

        public void Apply(MyNestingResult result, AutoNestOption option)
        {
            var project = ProjectDefinition.Project;
            var patternCollection = project.Patterns;
            var nests = project.GetNests(project.CurrentMaterialTemplate);
            var nestToUsed = 1;
            var converter = new Quaneren.Core.LengthConverter(LengthUnits.Inches);
            // Number of nests before the current one. These are copied unchanged, and the first
            // sheet lands at this index; it must not exceed the number of nests, or the loop below
            // indexes past the list.
            var nestCount = project.CurrentNestNumber - 1;

            var nestsUsed = new List<Nest>();

            for (var i = 0; i < nestCount; i++)
            {
                nestsUsed.Add(nests[i]);
            }

            var index = 0;
            foreach (var nestResultNestResultSheet in result.NestResult.NestedSheets)
            {
                var nextIndex = index + nestCount;
                var copyList = new List<Copy>();
                foreach (var nestResultNestResultSheetPlacement in nestResultNestResultSheet.Placement)
                {
                    // Placement names carry pattern ids. A name that is not a GUID makes
                    // Guid.Parse throw, and an unknown id throws below; in both cases this happens
                    // before any nest is replaced.
                    var source = Guid.Parse(nestResultNestResultSheetPlacement.Name);
                    var pattern = patternCollection.FirstOrDefault(p => p.Id == source);
                    if (pattern == null)
                    {
                        throw new InvalidDataException("Could not find pattern source for NestFab placement item.");
                    }

                    // Result coordinates are in inches and are converted to the project's native
                    // length unit.
                    var location = new Point2d(converter.ToNative(nestResultNestResultSheetPlacement.X),
                        converter.ToNative(nestResultNestResultSheetPlacement.Y));
                    var angle = nestResultNestResultSheetPlacement.Angle;
                    var alignmentEntity = AlignmentManager.GetAlignmentEntity(pattern, ((INestEditor)Editor).AlignmentManager.CurrentAlignmentLayer);
                    // An alignment entity on the current layer takes precedence. The pattern's
                    // initial-rotation constraint is used only when there is none, and rotation
                    // types other than Custom and CurrentRotation add nothing.
                    if (alignmentEntity != null)
                    {
                        var alignmentRotation = AlignmentManager.GetAlignmentRotation(alignmentEntity, ((INestEditor)Editor).AlignmentManager.AlignmentDirection);
                        angle += alignmentRotation;
                    }
                    else
                    {
                        if (pattern.Constraints.InitialCopyRotation.Type == RotationType.Custom)
                        {
                            angle += pattern.Constraints.InitialCopyRotation.Rotation;
                        }
                        else if (pattern.Constraints.InitialCopyRotation.Type == RotationType.CurrentRotation)
                        {
                            angle += pattern.Rotation;
                        }
                    }

                    var copy = new Copy(pattern, location, angle);
                    copyList.Add(copy);
                }

                if (nextIndex < nests.Count)
                {
                    var oldNest = nests[nextIndex];
                    // Existing copies stay, and the sheet's placements are appended after them.
                    var newNest = oldNest.With(copies: oldNest.Copies.Concat(copyList));
                    nestsUsed.Add(newNest);
                }
                else
                {
                    // New nests reuse the first nest's roll template and length but start with no
                    // flaws, and are numbered "NestFab 1", "NestFab 2" and so on. Example: with
                    // CurrentNestNumber 3, five nests and four sheets, nests 0 and 1 are kept,
                    // sheets 0 to 2 fill nests 2 to 4, and sheet 3 becomes "NestFab 1".
                    var roll = (RollInstance)nests[0].Material;
                    var nest = new Nest(
                        new RollInstance(roll.Template, roll.Length, new FlawCollection()),
                        copyList,
                        "NestFab " + nestToUsed++);
                    nestsUsed.Add(nest);
                }

                index++;
            }

            // Starts after the last filled index, so nests past the sheets keep their place at the
            // end of the list.
            for (var i = index + nestCount; i < nests.Count; i++)
            {
                nestsUsed.Add(nests[i]);
            }

            var report = new NestFromNestFabReport(result);
            ReplaceAllMaterialNests(nests.ToList(), nestsUsed, report);
        }
    }
}

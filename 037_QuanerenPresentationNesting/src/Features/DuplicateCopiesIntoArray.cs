/*
 * Lays out duplicates of a group of copies in a grid of rows and columns. Each cell is offset by
 * whole multiples of the group's bounding box plus the spacing, and odd rows or columns can be
 * flipped. Duplicate marks the editor as committing and builds each cell's copies through the
 * DuplicateCopies feature. It can clip cells to the current nest's table and run two compaction
 * passes. It then subscribes the state-restoring handler and hands the new copies and a report to
 * AddCopies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.Presentation.Nesting.Features
{
   public class DuplicateCopiesIntoArray : Feature
   {
      public DuplicateCopiesIntoArray(IEditor editor)
          : base(editor)
      {
      }

      public void Duplicate(
          IReadOnlyCollection<Copy> copies,
          int rows, int columns, double interCopySpacing,
          bool mirrorRows, MirrorDirection rowMirrorDirection,
          bool mirrorColumns, MirrorDirection columnMirrorDirection,
          bool constrainToTable, bool nestle)
      {
         // While another operation is running, the call returns without duplicating anything or
         // changing state.
         if (IsBusy)
            return;

         CurrentState = new CommittingChanges();

         var copyGroupBounds = copies.GetBounds();
         var newCopies = new List<Copy>();
         Nest tableNest = ProjectDefinition.Project.CurrentNest;

         DuplicateCopiesIntoArrayReport report = null;

         for(int c = 0; c < columns; c++)
         {
            // Checks the column's far edge against the table length. For example, Min.X 10, width
            // 100, spacing 5 and c = 2 give 10 + 300 + 10 = 320; with a length of 300 that column
            // is dropped. Because it is a break, every later column is dropped as well.
            if (constrainToTable && copyGroupBounds.Min.X + ((c + 1) * copyGroupBounds.Width) + (interCopySpacing * c) > tableNest.Length)
               break;

            for(int r = 0; r < rows; r++)
            {
               // Cell (0,0) is where the original copies already sit, so no duplicate is made
               // there.
               if (c == 0 && r == 0)
                  continue;

               // This break ends only the current column's rows; the next column starts again from
               // r = 0 and repeats the height check.
               if (constrainToTable && copyGroupBounds.Min.Y + ((r + 1) * copyGroupBounds.Height) + (interCopySpacing * r) > tableNest.Width)
                  break;

               // A fresh identity transform for each cell, so flips from one cell never carry into
               // the next.
               var mirrorTm = new Transform2d();

               // Only odd-indexed columns (1, 3, …) are flipped, and odd rows below follow the
               // same rule. A cell in an odd row and an odd column applies both flips to the same
               // transform, column first.
               bool mirror = mirrorColumns && (c % 2 != 0);
               if (mirror)
                  mirrorTm = GetMirrorTransform(mirrorTm, copyGroupBounds, columnMirrorDirection);

               bool mirrorR = mirrorRows && (r % 2 != 0);
               if (mirrorR)
                  mirrorTm = GetMirrorTransform(mirrorTm, copyGroupBounds, rowMirrorDirection);

               // The combined flag tells GetDuplicatedCopy to use mirrorTm whenever either flip
               // applied.
               mirror |= mirrorR;

               // For example, with c = 1, r = 2, width 100, height 50 and spacing 5, the offset is
               // (100 + 5, 100 + 10) = (105, 110).
               Point2d offset = new Point2d((c * copyGroupBounds.Width) + (interCopySpacing * c), (r * copyGroupBounds.Height) + (interCopySpacing * r));

               newCopies.AddRange(
                  copies.Select(copy => GetFeature<DuplicateCopies>().GetDuplicatedCopy(copy, offset, mirror, mirrorTm)));
            }
         }

         if (nestle)
         {
            // The second pass starts from the first pass's results. The two passes differ only in
            // which coordinate of the point is negative infinity.
            var nestleResults = GetNestledAndCompactedCopies(newCopies, new Point2d(double.NegativeInfinity, 0));
            newCopies = GetNestledAndCompactedCopies(nestleResults.Values, new Point2d(0, double.NegativeInfinity)).Values.ToList();
         }

         report = new DuplicateCopiesIntoArrayReport(copies, rows, columns);
         // Subscribed before AddCopies, so the handler is already attached when the committed
         // changes complete.
         ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;

         AddCopies(newCopies.AsReadOnly(), report);
      }

      /// <summary>
      /// Applies a translate by one group width or height, then a flip across one axis, to the
      /// given transform and returns that same transform. Left and Right flip X, Top and Bottom
      /// flip Y. Any other enum value throws ArgumentOutOfRangeException.
      /// </summary>
      private static Transform2d GetMirrorTransform(Transform2d mirrorTm, RectangularBounds copyBounds, MirrorDirection direction)
      {
         switch (direction)
         {
            case MirrorDirection.Left:
               mirrorTm.Translate(-copyBounds.Width, 0);
               mirrorTm.Scale(-1, 1);
               break;
            case MirrorDirection.Right:
               mirrorTm.Translate(copyBounds.Width, 0);
               mirrorTm.Scale(-1, 1);
               break;
            case MirrorDirection.Top:
               mirrorTm.Translate(0, copyBounds.Height);
               mirrorTm.Scale(1, -1);
               break;
            case MirrorDirection.Bottom:
               mirrorTm.Translate(0, -copyBounds.Height);
               mirrorTm.Scale(1, -1);
               break;
            default:
               throw new ArgumentOutOfRangeException("direction");
         }

         return mirrorTm;
      }
   }
} 

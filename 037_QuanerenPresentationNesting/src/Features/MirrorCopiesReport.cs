/*
 * Builds the undo/redo report entry for a mirror operation. It records the mirrored copies as the
 * report's items. Its details text starts with the mirror direction, followed by an identification
 * list built from each copy's source.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Features
{
   public class MirrorCopiesReport : OperationReport
   {
      public MirrorCopiesReport(IReadOnlyCollection<Copy> copies, MirrorDirection direction)
          : base(null, null)
      {
         SetItems(copies);
         // Details has only a getter, so this constructor is the only place it is set.
         Details = PatternReportHelpers.BuildPatternIdentificationList(
            $"Direction: {direction}",
            copies.Select(c => c.Source));
      }

      /// <summary>
      /// The title is chosen between the singular and plural resource strings.
      /// </summary>
      public override string Title => GetTitle(Resources.MirrorCopy, Resources.MirrorCopies);
      public override string Description => Resources.CopiesMirrored;
      public override string ImageName { get { return "Mirror"; } }
      public override string Details { get; }
   }
}

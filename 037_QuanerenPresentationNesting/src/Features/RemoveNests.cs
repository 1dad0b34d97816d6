/*
 * Holds the undo-history reports for recut nests, auto-nesting, copy flip resets and nest removal,
 * along with the RemoveNests feature. Each RemoveNests method first asks the user for a yes/no
 * confirmation. On any answer but Yes it returns false and changes nothing. Otherwise it passes
 * the work and a RemoveNestsReport to the matching base removal method and returns true. The
 * reports only compose title and detail text from their inputs.
 */
namespace Quaneren.Presentation.Nesting.Features
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;
    using System.Windows;
    using Quaneren.Core.Nesting;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.UndoRedo;
    using Quaneren.Presentation.Nesting.Properties;

    public sealed class NestFromRecutsReport : OperationReport
    {
        public NestFromRecutsReport(ReadOnlyCollection<Copy> copies) : base(null, null)
        {
            Details = CopyReportHelpers.BuildCopyIdentificationList("Recut:", copies);
        }

        public override string Title => Resources.MakeRecutNestTitle;
        public override string Description => Resources.MakeRecutNestDescription;
        public override string ImageName => "Nests";
        public override string Details { get; }
    }

    public class NestFromForgeReport : OperationReport
    {
        public NestFromForgeReport(IReadOnlyCollection<Nest> nests, double efficiencyPercent) : base(null, null)
        {
            // The title names the auto-nest and its efficiency with two decimals, so 87.456 shows
            // as 87.46%. It uses the single-nest label for exactly one nest and the average label
            // otherwise.
            Title = $"{Core.Properties.Resources.AutoNest} [{(nests.Count == 1 ? Core.Properties.Resources.Efficiency : Core.Properties.Resources.AverageEfficiency)}: {efficiencyPercent:F2}%]";
            string nestStr = nests.Count == 1
                                 ? Core.Properties.Resources.Nest
                                 : Core.Properties.Resources.Nests;

            // The details start with the nest count. One indented line follows for each nest,
            // numbered from 1 in enumeration order, giving its copy count with a singular or
            // plural copy word.
            StringBuilder details = new StringBuilder($"{nests.Count} {nestStr}");
            int i = 1;
            foreach (Nest nest in nests)
            {
                string copyStr = nest.Copies.Count == 1
                                     ? Core.Properties.Resources.Copy
                                     : Core.Properties.Resources.Copies;
                details.Append($"\n  {Core.Properties.Resources.Nest} {i++}: {nest.Copies.Count} {copyStr}");
            }

            Details = details.ToString();
        }

        public override string Title { get; }
        public override string Description => Core.Properties.Resources.NestFromForgeReport;
        public override string ImageName => "ForgeAutonest";
        public override string Details { get; }
    }

    public class RemoveNests : Feature
    {
        public RemoveNests(IEditor editor) : base(editor) { }

        public bool RemoveNest(Nest nest)
        {
            // The nest's name is formatted into the prompt text.
            MessageBoxResult result = UniformMessageBox.ShowConfirmation(string.Format(Resources.DeleteTablePrompt, nest.Name), MessageBoxButton.YesNo);
            if (result != MessageBoxResult.Yes)
            {
                return false;
            }

            RemoveNest(nest, new RemoveNestsReport(nest));

            return true;
        }

        public bool RemoveAllNestsOnCurrentMaterial()
        {
            MessageBoxResult result = UniformMessageBox.ShowConfirmation(Resources.DeleteAllTablesPrompt, MessageBoxButton.YesNo);
            if (result != MessageBoxResult.Yes)
            {
                return false;
            }

            // The report is built from the current-material nests before they are removed.
            RemoveAllNestsOnCurrentMaterial(new RemoveNestsReport(ProjectDefinition.Project.CurrentMaterialNests));

            return true;
        }

        public bool RemoveAllEmptyNestsOnCurrentMaterial()
        {
            MessageBoxResult result = UniformMessageBox.ShowConfirmation(Resources.DeleteEmptyTablesPrompt, MessageBoxButton.YesNo);
            if (result != MessageBoxResult.Yes)
            {
                return false;
            }

            RemoveAllEmptyNestsOnCurrentMaterial(new RemoveNestsReport(ProjectDefinition.Project.CurrentMaterialNests));

            return true;
        }
    }

    public class ResetCopyFlipReport : OperationReport
    {
        public ResetCopyFlipReport(IReadOnlyCollection<Copy> copies) : base(null, null)
        {
            SetItems(copies);
            // The copy identifiers are listed under an empty heading.
            Details = CopyReportHelpers.BuildCopyIdentificationList(string.Empty, copies);
        }

        public override string Title => GetTitle(Resources.ResetCopyFlip, Resources.ResetCopiesFlip);
        public override string Description => Resources.CopiesWereFlippedBack;
        public override string ImageName => "NoRotation";
        public override string Details { get; }
    }

    public class RemoveNestsReport : OperationReport
    {
        /// <summary>
        /// The single-nest form only sets the details and does not call SetItems, unlike the
        /// collection form.
        /// </summary>
        public RemoveNestsReport(Nest nest) : base(null, null)
        {
            Details = "Removed: " + nest.Name;
        }

        public RemoveNestsReport(IReadOnlyCollection<Nest> nests) : base(null, null)
        {
            SetItems(nests);
            StringBuilder sb = new StringBuilder();

            // AppendLine ends every entry with a line break, including the last one. Two nests A
            // and B give 'Removed: A' and 'Removed: B', each on its own line.
            foreach (Nest nest in nests)
            {
                sb.AppendLine("Removed: " + nest.Name);
            }

            Details = sb.ToString();
        }

        public override string Title => GetTitle(Resources.RemoveNest, Resources.RemoveNests);
        public override string Description => Resources.NestsWereRemoved;
        public override string ImageName => "Delete";
        public override string Details { get; }
    }
}

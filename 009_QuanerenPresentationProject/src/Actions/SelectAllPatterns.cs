/*
 * Binds Ctrl+A to the Features.SelectAllPatterns feature and defines the undo report for that
 * operation. Execute does nothing when the feature is absent or says it cannot select all;
 * otherwise the feature performs the selection.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Features;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class SelectAllPatterns : Action
    {
        public SelectAllPatterns(IEditor editor)
            : base(editor)
        {
        }

        public override string Id { get; } = nameof(SelectAllPatterns);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(
                    Id,
                    Key.A,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            var feature = GetFeature<Features.SelectAllPatterns>();
            // With a false default, a missing feature is treated the same as one that refuses.
            if (!(feature?.CanSelectAll() ?? false))
            {
                return;
            }

            feature.SelectAll();
        }
    }

    /// <summary>
    /// Report for select-all. It lists every pattern it is given in Details, built with an empty
    /// string as the first argument; its title, description and image name are fixed.
    /// </summary>
    public class SelectAllPatternsReport : OperationReport
    {
        public SelectAllPatternsReport(IEnumerable<Quaneren.Core.Pattern> patterns)
            : base()
        {
            Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, patterns);
        }

        public override string Title { get; } = Resources.SelectAllPatterns;
        public override string Description { get; } = Resources.AllPatternsWereSelected;
        public override string ImageName { get; } = "SelectAll";
        public override string Details { get; }
    }
}

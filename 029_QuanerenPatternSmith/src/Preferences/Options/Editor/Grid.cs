/*
 * View model for the grid options page, exposing one enum setting, GridScalingMode, as two
 * mirror-image booleans so each mode can be bound to its own control. Writing either boolean
 * stores the matching mode and raises change notices for both, keeping the pair consistent. A
 * static sequence of fixed sample numbers is also offered to the view.
 */
using System.Collections.Generic;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    public class Grid : OptionItemContext
    {
        public override string Header => Resources.Grid;

        public IPresentationSettingsSource SettingsSource => AppSettings.Default;

        public bool IsExponentialScaling
        {
            get => SettingsSource.PatternEditorSettings.GridScalingMode == GridScalingFormulaType.Exponential;
            // Setting false stores the other mode, so IsExponentialScaling = false gives
            // NormalizedIntervals.
            set
            {
                SettingsSource.PatternEditorSettings.GridScalingMode = value
                    ? GridScalingFormulaType.Exponential
                    : GridScalingFormulaType.NormalizedIntervals;
                // Both getters read the same setting, so both notices are raised to keep both
                // bound controls current.
                RaisePropertyChanged(() => IsExponentialScaling);
                RaisePropertyChanged(() => IsNormalizedIntervalScaling);
            }
        }

        public bool IsNormalizedIntervalScaling
        {
            get => SettingsSource.PatternEditorSettings.GridScalingMode == GridScalingFormulaType.NormalizedIntervals;
            set
            {
                SettingsSource.PatternEditorSettings.GridScalingMode = value
                    ? GridScalingFormulaType.NormalizedIntervals
                    : GridScalingFormulaType.Exponential;
                RaisePropertyChanged(() => IsExponentialScaling);
                RaisePropertyChanged(() => IsNormalizedIntervalScaling);
            }
        }

        /// <summary>
        /// An iterator that yields the same five values, negative, zero and positive, each time it
        /// is enumerated.
        /// </summary>
        public static IEnumerable<double> ExampleNumbers
        {
            get
            {
                yield return -2;
                yield return -1.5;
                yield return 0;
                yield return 1.5;
                yield return 2;
            }
        }
    }
}

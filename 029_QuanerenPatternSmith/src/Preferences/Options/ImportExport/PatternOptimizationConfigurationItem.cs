/*
 * Wraps one choice in the per-extension configuration picker: either a saved configuration, of
 * which only the display name is kept, or a special option.
 */
namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using Quaneren.Core;
    using Quaneren.Core.PatternOptimizationEngine;

    public class PatternOptimizationConfigurationItem : ObservableObject
    {
        private readonly string _name;

        public PatternOptimizationConfigurationItem(AutomaticReplacementConfiguration configuration)
        {
            _name = configuration.DisplayName;
        }

        public PatternOptimizationConfigurationItem(PatternOptimizationSpecialOption specialOption)
        {
            SpecialOption = specialOption;
        }

        /// <summary>
        /// For DoNothing this is the localized "do nothing" text. Otherwise it is the stored
        /// display name, which is null for any other special option. Rows match saved choices by
        /// this name, and saving stores it.
        /// </summary>
        public string Name => SpecialOption.Equals(PatternOptimizationSpecialOption.DoNothing) ? Properties.Resources.DoNothing : _name;
        public PatternOptimizationSpecialOption SpecialOption { get; }
    }
}

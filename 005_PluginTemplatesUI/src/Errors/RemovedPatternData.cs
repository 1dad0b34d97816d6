/*
 * Wraps the error result for one template pattern as display text: the pattern's name, or a shared
 * placeholder when it is blank, and formatted counts of the removed controls and groups.
 */
using Plugin.Templates.UI.Properties;
using Templates.Engine;

namespace Plugin.Templates.UI.Errors {
    public sealed class RemovedPatternData {
        private readonly TemplatePatternErrorResult _errorResult;

        public RemovedPatternData(TemplatePatternErrorResult errorResult) {
            _errorResult = errorResult;
        }

        /// <summary>
        /// Whitespace-only names count as missing, so a name of three spaces shows the placeholder.
        /// </summary>
        public string Name => string.IsNullOrWhiteSpace(_errorResult.Pattern.Name) ? Quaneren.Presentation.Core.Properties.Resources.NoNameInBrackets : _errorResult.Pattern.Name;

        public string ControlRemovedText => string.Format(Resources.ControlsRemoved, _errorResult.RemovedControls.Count);

        public string GroupRemovedText => string.Format(Resources.GroupsRemoved, _errorResult.RemovedGroups.Count);
    }
}

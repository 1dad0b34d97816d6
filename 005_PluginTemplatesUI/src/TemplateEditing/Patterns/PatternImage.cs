/*
 * Represents one pattern preview for binding, holding its image configuration and a hidden flag. A
 * change to the flag through the property is reported back to the owning manager, which reacts to
 * the selection.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Controls;

namespace Plugin.Templates.UI.TemplateEditing.Patterns
{
    public class PatternImage : ObservableObject
    {
        private readonly IPatternManager _manager;

        public PatternImage(IPatternManager manager, UniformPatternImageConfiguration configuration, bool isHidden)
        {
            _manager = manager;
            Configuration = configuration;
            // Set on the field directly, so the starting state skips the selectable check and does
            // not notify the manager.
            _isHidden = isHidden;
        }

        public UniformPatternImageConfiguration Configuration { get; }

        private bool _canSelect = false;

        public bool CanSelect
        {
            get => _canSelect;
            set
            {
                // Opacity depends on this flag, so its change notification is raised as well, even
                // when the value did not change.
                Set(() => CanSelect, ref _canSelect, value);
                RaisePropertyChanged(() => Opacity);
            }
        }

        private bool _isHidden;

        public bool IsHidden
        {
            get => _isHidden;
            set
            {
                if (_isHidden == value)
                {
                    return;
                }
                // The field changes and the manager is told only when the value differs and the
                // image is selectable; otherwise the assignment is dropped.
                if (!_canSelect)
                {
                    return;
                }
                Set(() => IsHidden, ref _isHidden, value);
                _manager.SetSelectedPattern(this);
            }
        }

        /// <summary>
        /// Full opacity when selectable, half otherwise.
        /// </summary>
        public double Opacity => _canSelect ? 1 : 0.5;
    }
}

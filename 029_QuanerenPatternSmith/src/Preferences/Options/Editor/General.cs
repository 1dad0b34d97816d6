/*
 * View model for the pattern editor's general options page. Each value property reads and writes
 * AppSettings.Default.PatternEditorSettings directly, so the page holds no copy of its own and
 * changes land in the shared settings at once. After storing a value, a setter raises its change
 * notice and refreshes the matching preview object, which recomputes from the stored value.
 * ShowPreviewCommand switches which of the three previews is visible. Three more properties hand
 * the view the tool settings objects that the pattern editor settings return for their types.
 */
using System;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core.Data;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    public class General : OptionItemContext
    {
        #region constructors

        /// <summary>
        /// All three previews get the same 200 by 90 area. Only the point size preview is made
        /// visible here; the other two keep whatever visibility their own constructors give them.
        /// </summary>
        public General()
        {
            ElementHighlightSizePreview = new ElementHighlightSizePreview(200, 90);
            PerimeterStrokeDashesPreview = new PerimeterStrokeDashesPreview(200, 90);
            PointSizePreview = new PointSizePreview(200, 90) {IsVisible = true};
        }

        #endregion constructors

        public override string Header => Resources.General;

        public IPresentationSettingsSource SettingsSource => AppSettings.Default;

        public ElementHighlightSizePreview ElementHighlightSizePreview { get; }

        /// <summary>
        /// The setter stores the value first, so the preview is updated from the setting as saved
        /// rather than from the incoming argument.
        /// </summary>
        public float ElementHighlightSize
        {
            get => AppSettings.Default.PatternEditorSettings.ElementHighlightSize;
            set
            {
                AppSettings.Default.PatternEditorSettings.ElementHighlightSize = value;
                RaisePropertyChanged(() => ElementHighlightSize);
                ElementHighlightSizePreview.Update(AppSettings.Default.PatternEditorSettings.ElementHighlightSize);
            }
        }

        public PerimeterStrokeDashesPreview PerimeterStrokeDashesPreview { get; }

        /// <summary>
        /// Both dash lengths feed a single preview, so this setter and the one for the second dash
        /// each pass both current values, reading the other dash back from the settings.
        /// </summary>
        public float PerimeterStrokeDash1
        {
            get => AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash1;
            set
            {
                AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash1 = value;
                RaisePropertyChanged(() => PerimeterStrokeDash1);
                PerimeterStrokeDashesPreview.Update(AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash1,
                                                    AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash2);
            }
        }

        public float PerimeterStrokeDash2
        {
            get => AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash2;
            set
            {
                AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash2 = value;
                RaisePropertyChanged(() => PerimeterStrokeDash2);
                PerimeterStrokeDashesPreview.Update(AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash1,
                                                    AppSettings.Default.PatternEditorSettings.PerimeterStrokeDash2);
            }
        }

        public PointSizePreview PointSizePreview { get; }

        /// <summary>
        /// The value is stored before PointSizePreview.Update runs, and Update throws
        /// ArgumentOutOfRangeException for anything other than Small, Medium or Large.
        /// </summary>
        public PointSize SelectedPointSize
        {
            get => AppSettings.Default.PatternEditorSettings.PointSize;
            set
            {
                AppSettings.Default.PatternEditorSettings.PointSize = value;
                PointSizePreview.Update(value);
                RaisePropertyChanged(() => SelectedPointSize);
            }
        }

        /// <summary>
        /// Leaves exactly one of the three previews visible and hides the other two; an enum value
        /// outside the three handled cases throws instead.
        /// </summary>
        private void ShowPreview(DisplayPreview preview)
        {
            switch (preview)
            {
                case DisplayPreview.ElementHighlightSize:
                    ElementHighlightSizePreview.IsVisible = true;
                    PerimeterStrokeDashesPreview.IsVisible = false;
                    PointSizePreview.IsVisible = false;
                    break;
                case DisplayPreview.PerimeterStrokeDashes:
                    ElementHighlightSizePreview.IsVisible = false;
                    PerimeterStrokeDashesPreview.IsVisible = true;
                    PointSizePreview.IsVisible = false;
                    break;
                case DisplayPreview.PointSize:
                    ElementHighlightSizePreview.IsVisible = false;
                    PerimeterStrokeDashesPreview.IsVisible = false;
                    PointSizePreview.IsVisible = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(preview), preview, null);
            }
        }

        private RelayCommand<DisplayPreview> _showPreviewCommand;

        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards, so
        /// bindings always see one command object.
        /// </summary>
        public RelayCommand<DisplayPreview> ShowPreviewCommand => _showPreviewCommand ??
                                                                  (_showPreviewCommand =
                                                                      new RelayCommand<DisplayPreview>(ShowPreview));

        /// <summary>
        /// Each of these three properties asks the settings source through GetSettings on every
        /// access; nothing is cached here.
        /// </summary>
        public Presentation.Pattern.Tools.Selectors.SelectorToolSettings SelectorSettings =>
            SettingsSource.PatternEditorSettings.GetSettings<Presentation.Pattern.Tools.Selectors.SelectorToolSettings>();

        public Presentation.Pattern.Tools.Editing.BreakAtCornersToolSettings BreakAtCornersSettings =>
            SettingsSource.PatternEditorSettings.GetSettings<Presentation.Pattern.Tools.Editing.BreakAtCornersToolSettings>();

        public Presentation.Pattern.Tools.Actions.CombineEntitiesSettings CombineEntitiesSettings =>
            SettingsSource.PatternEditorSettings.GetSettings<Presentation.Pattern.Tools.Actions.CombineEntitiesSettings>();
    }
}

/*
 * Acts as the view model for the properties panel of one existing group on the editor canvas. It
 * exposes the group's entity count, pattern name and insertion point, and a remove command that
 * passes the group visual to the editor. On cleanup it resets the group visual to its normal,
 * non-rendered state before the base cleanup runs.
 */
using Quaneren.Presentation.Core;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Tools.Groups.Properties
{
    internal sealed class GroupProperties : EditorTool
    {
        #region Fields

        private readonly GroupVisual _visual;
        private PropertiesView _view;
        private RelayCommand _removeCommand;

        #endregion
        #region Constructor

        public GroupProperties(IEditor editor, GroupVisual group) : base(editor)
        {
            _visual = group;
        }

        #endregion
        #region Properties

        public int EntityCount => _visual.Group.Entities.Count;

        public string InsertionPointString
        {
            get
            {
                var point = _visual.Group.InsertionPoint;
                // The group's insertion point is stored relative to the pattern, so the pattern
                // location is added to show it in canvas coordinates. It is formatted with three
                // decimals, for example "12.000, 5.000".
                point += SelectedPattern.Pattern.Location;
                return $"{point.X:F3}, {point.Y:F3}";
            }
        }

        #endregion
        #region Overrides

        public override object View => _view ?? (_view = new PropertiesView {DataContext = this});
        public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(RemoveGroup, CanRemoveGroup));
        public override string Name => Resources.Group;
        public override string ImageName => "GroupEntities";

        public string PatternName
        {
            get
            {
                return SelectedPattern.Pattern.Name;
            }
        }

        private void RemoveGroup()
        {
            Editor.RemoveGroup(_visual);
        }

        private bool CanRemoveGroup()
        {
            // Removal is allowed only when exactly one pattern is selected and that pattern's
            // variables have not been applied.
            return Editor.IsOnePatternSelected && !SelectedPattern.VariablesApplied;
        }

        public override void Cleanup()
        {
            _visual.SetVisualState(Quaneren.Presentation.Core.Editors.VisualAvailabilityState.Normal,
                Quaneren.Presentation.Core.Editors.SelectionStateRenderOption.DoNotRender);
            base.Cleanup();
        }

        #endregion
    }
}

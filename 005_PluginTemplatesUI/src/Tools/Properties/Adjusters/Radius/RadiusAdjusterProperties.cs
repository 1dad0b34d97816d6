/*
 * Property panel model for a radius adjuster that lets the user choose Primary or Secondary
 * placement through two resource labels. Setting SelectedPlacement maps the label to an
 * AdjusterPlacement and calls ControlPropertyChanged. GetNewControl then builds a new
 * RadiusAdjuster with the same element id, the chosen placement, the variable name and the native
 * value. ControlUpdated drops the cached adjuster and reads the placement back from the new
 * control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;

namespace Plugin.Templates.UI.Tools.Properties.Adjusters.Radius
{
    internal sealed class RadiusAdjusterProperties : AdjusterProperties
    {
        #region Fields

        private RadiusAdjuster _adjuster;
        private object _propertiesView;
        private AdjusterPlacement _selectedPlacement;
        /// <summary>
        /// Label-to-placement map used both ways: the setter indexes by label and the getter
        /// searches by placement.
        /// </summary>
        private readonly IDictionary<string, AdjusterPlacement> _radiusPlacements = new Dictionary<string, AdjusterPlacement>
        {
            { Resources.AAxis, AdjusterPlacement.Primary },
            { Resources.BAxisLabel, AdjusterPlacement.Secondary }
        };

        #endregion

        public RadiusAdjusterProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType)
        {
            // With no control, _selectedPlacement keeps the enum's default value.
            if (control == null) return;
            _selectedPlacement = Adjuster.Placement;
        }

        #region Properties

        /// <summary>
        /// Cached cast of Control; it throws InvalidCastException if Control is not a
        /// RadiusAdjuster.
        /// </summary>
        private RadiusAdjuster Adjuster => _adjuster ?? (_adjuster = (RadiusAdjuster)Control);

        public override object PropertiesView => _propertiesView ?? (_propertiesView = new RadiusAdjusterPropertiesView { DataContext = this });

        #endregion

        #region Methods

        public override bool ValidateControlValue(double value)
        {
            // 10E-6 is 0.00001, so zero, negative and tiny radii fail before the base checks run.
            if (value < 10E-6) return false;
            return base.ValidateControlValue(value);
        }

        protected override Control GetNewControl()
        {
            return new RadiusAdjuster(Adjuster.ElementId, _selectedPlacement, VariableName, NativeValue);
        }

        protected override void ControlUpdated()
        {
            // Clearing the cache makes Adjuster cast the new Control; without it the placement
            // would be read from the old adjuster.
            _adjuster = null;
            _selectedPlacement = Adjuster.Placement;
        }

        #endregion

        #region Bindings

        // ReSharper disable once UnusedMember.Global
        public IEnumerable<string> Placements
        {
            get
            {
                yield return Resources.AAxis;
                yield return Resources.BAxisLabel;
            }
        }

        public string SelectedPlacement
        {
            // Returns null when _selectedPlacement matches neither mapped value.
            get => _radiusPlacements.FirstOrDefault(p => p.Value == _selectedPlacement).Key;
            set
            {
                // A label not in the map throws KeyNotFoundException, and null throws
                // ArgumentNullException.
                _selectedPlacement = _radiusPlacements[value];
                ControlPropertyChanged();
            }
        }

        // ReSharper disable once UnusedMember.Global
        public bool CanSelectPlacement
        {
            // True only when a control exists, its element is an EllipseEntity and exactly one
            // radius adjuster targets that element. Example: two radius adjusters on one ellipse
            // give a count of 2, so placement is locked. First throws if no entity has the
            // adjuster's element id.
            get
            {
                if (Control == null) return false;

                //This is just hack to disable position changes of edge and corner adjusters until we handle it properly
                var ellipseEntity = SelectedPattern.Pattern.Entities.First(e => e.PersistentId == Adjuster.ElementId) as EllipseEntity;
                if (ellipseEntity == null) return false;

                //This is just hack to disable position changes of corner adjusters until we support constraints between two radius adjusters
                return SelectedPattern.Pattern.Controls.Adjusters.Count(a => a.ControlType == ControlPositionerType.Radius && a.ElementId == Adjuster.ElementId) == 1;
            }
        }

        #endregion
    }
}

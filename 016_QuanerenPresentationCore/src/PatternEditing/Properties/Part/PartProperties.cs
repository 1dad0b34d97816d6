/*
 * Exposes the part number and template description for the part tied to an entity visual, and
 * offers a command that detaches that part after a confirmation. Both values are read once in the
 * constructor; the description comes from the default library's part template. The constructor
 * subscribes to the settings source's length-unit event, and Cleanup removes that handler. Focus
 * raises FocusRequested for any listener.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Parts;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Part
{
    [Obfuscation(Exclude = true)]
    public class PartProperties : ObservableObject,IFocusable
    {
        #region Variables
        private readonly IToolHost
            _host;

        private readonly EntityVisual _visual;
        private readonly string _partNumber;
        private readonly string _description;
        private RelayCommand _removePartCommand;
        #endregion

        #region Constructor
        public PartProperties(IToolHost host, EntityVisual visual)
        {
            // Throws NullReferenceException, not ArgumentNullException, if either dependency is
            // null.
            if (host == null || visual == null)
                throw new NullReferenceException("A required dependency was null.");

            _host = host;
            // This handler keeps this object referenced from the settings source until Cleanup
            // unsubscribes it.
            _host.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;
            _visual = visual;
            _partNumber = visual.Entity.PartTemplateId;
            _description = GetDescription(visual.Entity.PartTemplateId);
        }

        protected void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged();
        }

        public override void Cleanup()
        {
            _host.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;
        }

        private static string GetDescription(string partNumber)
        {
            PartTemplate template = LibraryManager.Default.Library.Root.GetPart(partNumber);

            // A part number with no matching template yields placeholder text instead of null.
            if (template == null)
                return "(Missing Data)";

            return template.Description;
        }
        #endregion

        #region Properties

        public IToolHost Host
        {
            get { return _host; }
        }

        public event EventHandler FocusRequested;

        public void Focus()
        {
            // Does nothing when no handler is attached.
            if (FocusRequested == null)
                return;
            FocusRequested(this, new EventArgs());
        }

        /// <summary>
        /// Ignores its argument and forwards to Focus().
        /// </summary>
        public void Focus(object state)
        {
            Focus();
        }

        public EntityVisual Visual
        {
            get { return _visual; }
        }

        public string PartNumber
        {
            get { return _partNumber; }
        }

        public string Description
        {
            get { return _description; }
        }

        #endregion

        private void RemovePart()
        {
            var selection = UniformMessageBox.ShowConfirmation("Are you sure you wish to remove this part from the element?",
                MessageBoxButton.YesNo);

            // Any answer other than Yes leaves the entity untouched.
            if (selection != MessageBoxResult.Yes)
                return;

            var newEntity = _visual.Entity.With((Layer)null, (ReadOnlyCollection<Layer>)null, (int?)null, (Guid?)null, "");

            // The entity swap, the visual swap and the perimeter reorientation sit between Record
            // and Stop, so one undo reverts all three.
            _host.UndoRedo.Record();
            _host.EditingSource.EditablePattern.Entities.ReplaceEntity(_visual.Entity, newEntity);
            _host.ReplaceVisual(_visual, newEntity, _visual.IsSelected);
            _host.MakePerimeterCounterClockwise();
            _host.UndoRedo.Stop("Removed part.");
        }

        public RelayCommand RemovePartCommand
        {
            // Built on first read and reused; in MvvmLight, false for keepTargetAlive means the
            // command holds RemovePart only weakly.
            get { return _removePartCommand ?? (_removePartCommand = new RelayCommand(RemovePart, false)); }
        }
    }
}

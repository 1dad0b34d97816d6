/*
 * Displays the single selected entity of an entity collection in a property grid and records every
 * grid edit as an undoable task on the document. Assigning Entities subscribes to its
 * SelectionChanged event and re-targets the grid. Each edit invalidates the host and, when a
 * Document is set, adds an AnonymousTask whose two delegates write back the old or the new value.
 * The document's TaskChanged event refreshes the grid so it reflects undo and redo. A property
 * name given to the constructor is selected once, and editing starts at once or when the form is
 * first shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quaneren.Core;

namespace Quaneren.UI
{
    public class EntityPropertiesForm: Form
    {
        private Document _doc = null;
        private IToolHost _host = null;
        private EntityCollection _ents = null;

        /// <summary>
        /// Label of a grid item to select the next time exactly one entity is selected;
        /// UpdateSelected clears it after that one use.
        /// </summary>
        private string _selectedProperty = null;
        /// <summary>
        /// Set by SelectGridItem when it runs while the form is hidden, so that OnShown starts
        /// editing instead; OnShown resets it.
        /// </summary>
        private bool _tabToEdit = false;

        private PropertyGrid propertyGrid1;
        private Panel panelModal;
        private Button btnCancel;
        private Button btnOk;

        public EntityPropertiesForm()
        {
            InitializeComponent();
            propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_PropertyValueChanged);
        }

        public EntityPropertiesForm(bool hideButtons)
            : this()
        {
            if (hideButtons)
            {
                // The grid is docked Fill, so hiding the bottom-docked OK/Cancel panel lets it
                // take the whole client area.
                panelModal.Visible = false;
            }
        }

        public EntityPropertiesForm(bool hideButtons, string selectedProperty)
            : this(hideButtons)
        {
            _selectedProperty = selectedProperty;
        }

        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            InvalidateHost();

            if (_doc != null)
            {
                // These are copied into locals so both delegates act on this item and this object
                // even after the grid's selection moves on.
                var item = e.ChangedItem;
                var newValue = item.Value;
                var oldValue = e.OldValue;
                var selectedObject = propertyGrid1.SelectedObject;

                // The grid has already written the new value when this event fires. The first
                // delegate writes the old value back and the second writes the new one again, and
                // both refresh the grid and the host.
                _doc.AddTask(new AnonymousTask(item.Label + " Property change.", delegate
                    {
                        item.PropertyDescriptor.SetValue(selectedObject, oldValue);
                        propertyGrid1.Refresh();
                        InvalidateHost();
                    }, delegate
                    {
                        item.PropertyDescriptor.SetValue(selectedObject, newValue);
                        propertyGrid1.Refresh();
                        InvalidateHost();
                    }, true));
            }
        }

        public Document Document
        {
            get { return _doc; }
            set 
            {
                // The handler is detached from the previous document first, so an old document no
                // longer refreshes this form.
                if (_doc != null)
                    _doc.TaskChanged -= _doc_TaskChanged;

                _doc = value;
                
                if (_doc != null)
                    _doc.TaskChanged += _doc_TaskChanged;
            }
        }

        void _doc_TaskChanged(object sender, TaskChangedEventArgs e)
        {
            // Clearing the undo or redo list changes no entity values, so the grid is refreshed
            // only for the other causes.
            if (e.Cause != TaskChangedCause.ClearRedo && e.Cause != TaskChangedCause.ClearUndo)
                propertyGrid1.Refresh();
        }

        public IToolHost Host
        {
            get { return _host; }
            set { _host = value; }
        }
        private void InvalidateHost()
        {
            if (_host != null)
                _host.Invalidate();
        }

        public EntityCollection Entities
        {
            get { return _ents; }
            set
            {
                // Assigning the same collection again does nothing, which keeps the handler from
                // being attached twice.
                if (_ents != value)
                {
                    if (_ents != null)
                    {
                        _ents.SelectionChanged -= _ents_SelectionChanged;
                    }

                    _ents = value;

                    if (_ents != null)
                    {
                        _ents.SelectionChanged += _ents_SelectionChanged;
                    }

                    UpdateSelected();
                }
            }
        }

        void _ents_SelectionChanged(object sender, EventArgs e)
        {
            UpdateSelected();
        }

        private void UpdateSelected()
        {
            if (_ents == null)
            {
                propertyGrid1.SelectedObject = null;
                return;
            }

            List<Entity> selectedEnts = new List<Entity>(_ents.Selected);

            // With no selection, or with more than one entity selected, the grid is left empty; it
            // never edits several entities together.
            if (selectedEnts.Count == 1)
            {
                propertyGrid1.SelectedObject = selectedEnts[0];

                if (!String.IsNullOrEmpty(_selectedProperty))
                {
                    SelectGridItem(propertyGrid1, _selectedProperty);
                    // Cleared so that later selection changes do not jump back to the same row.
                    _selectedProperty = null;
                }
            }
            else
                propertyGrid1.SelectedObject = null;
        }

        private void SelectGridItem(PropertyGrid grid, String name)
        {
            // The search climbs from the current grid item to its root and then goes down depth
            // first by label; if the grid has no selected item, nothing is selected.
            GridItem si = grid.SelectedGridItem;
            GridItem root = GetRoot(si);
            si = ItemSearch(root, i => i.Label == name);
            if (si != null)
            {
                grid.SelectedGridItem = si;
                // Focus and SendKeys need a visible window, so a hidden form defers editing to
                // OnShown.
                if (!Visible) _tabToEdit = true; else StartEdit();
            }

        }

        private void StartEdit()
        {
            propertyGrid1.Focus();
            // SendKeys types into whichever control has focus, so Focus must run first; two Tab
            // presses are sent to the grid.
            SendKeys.Send("\t\t");
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_tabToEdit)
            {
                StartEdit();
                _tabToEdit = false;
            }
        }

        GridItem GetRoot(GridItem item)
        {
            if (item == null) return null;

            while (item.Parent != null)
                item = item.Parent;

            return item;
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first item, the root included, for which
        /// the predicate holds, or null if none does.
        /// </summary>
        GridItem ItemSearch(GridItem root, Func<GridItem, bool> predicate)
        {
            if (root == null) return null;
            if (predicate(root)) return root;

            foreach (GridItem i in root.GridItems)
            {
                GridItem item = ItemSearch(i, predicate);
                if (item != null) return item;
            }

            return null;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.panelModal = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.panelModal.SuspendLayout();
            this.SuspendLayout();
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(284, 204);
            this.propertyGrid1.TabIndex = 0;
            // 
            // panelModal
            // 
            this.panelModal.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelModal.Controls.Add(this.btnCancel);
            this.panelModal.Controls.Add(this.btnOk);
            this.panelModal.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelModal.Location = new System.Drawing.Point(0, 204);
            this.panelModal.Name = "panelModal";
            this.panelModal.Size = new System.Drawing.Size(284, 46);
            this.panelModal.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(206, 6);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 37);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(125, 6);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 37);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // EntityPropertiesForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 250);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.panelModal);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EntityPropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Properties";
            this.panelModal.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

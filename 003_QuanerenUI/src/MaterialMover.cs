/*
 * Lets the user copy materials between the project's list and a library of named folders, delete
 * them, and edit the selected one in a property grid. The library is worked on as new folder lists
 * built from MaterialLibrary.Materials, with the default marks kept in a separate collection. Both
 * go back through MaterialLibrary.SetLibrary only when the dialog closes with OK. The project
 * collection is the one passed in and is changed directly. Each button action and grid edit ends
 * in RefreshLists, which rebuilds both views from these collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Quaneren.Core;

namespace Quaneren.UI
{
    /// <summary>
    /// The material library dialog: the project's materials on the left, the library's folders and
    /// materials on the right. Materials are copied either way or deleted, and edited in the grid
    /// below. On OK the library is saved and ProjectMaterials holds the project's new list.
    /// </summary>
    public class MaterialMover : Form
    {
        /// <summary>
        /// This is the caller's own collection, not a copy. Project-side copies and deletes change
        /// it at once, and ProjectMaterials returns this same object.
        /// </summary>
        private readonly MaterialCollection _project;
        private readonly List<MaterialCollection> _library;
        /// <summary>
        /// Materials marked as defaults. A folder counts as default when it is non-empty and every
        /// one of its materials is in here.
        /// </summary>
        private readonly MaterialCollection _defaults = new MaterialCollection();
        private readonly ListBox _projectList = new ListBox();
        private readonly TreeView _libraryTree = new TreeView();
        private readonly PropertyGrid _grid = new PropertyGrid();

        public MaterialMover(MaterialCollection projectMaterials)
        {
            _project = projectMaterials;
            // These are new folder lists holding the library's material objects, so adding or
            // removing entries here leaves MaterialLibrary.Materials as it was until SetLibrary
            // runs.
            _library = MaterialLibrary.Materials.Select(CopyFolder).ToList();
            _defaults.AddRange(MaterialLibrary.Defaults);

            Text = "Material Library";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(620, 460);

            Button toLibrary = new Button { Text = "Copy to Library >>", Width = 120 };
            Button toProject = new Button { Text = "<< Copy to Project", Width = 120 };
            Button delete = new Button { Text = "Delete", Width = 120 };
            Button newFolder = new Button { Text = "New Folder", Width = 120 };
            toLibrary.Click += (s, e) => CopyToLibrary();
            toProject.Click += (s, e) => CopyToProject();
            delete.Click += (s, e) => DeleteSelected();
            // Each click adds another folder named New Folder; names are not checked for repeats.
            newFolder.Click += (s, e) => { _library.Add(new MaterialCollection { Name = "New Folder" }); RefreshLists(); };

            FlowLayoutPanel middle = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            middle.Controls.AddRange(new Control[] { toLibrary, toProject, delete, newFolder });

            TableLayoutPanel lists = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            _projectList.Dock = DockStyle.Fill;
            _libraryTree.Dock = DockStyle.Fill;
            // Keeps the chosen folder or material highlighted while a button has the focus, since
            // the copy and delete actions read this selection.
            _libraryTree.HideSelection = false;
            lists.Controls.Add(_projectList, 0, 0);
            lists.Controls.Add(middle, 1, 0);
            lists.Controls.Add(_libraryTree, 2, 0);

            _grid.Dock = DockStyle.Bottom;
            _grid.Height = 180;
            _grid.ToolbarVisible = false;
            _projectList.SelectedIndexChanged += (s, e) => ShowInGrid(_projectList.SelectedItem as Material, _projectList);
            _libraryTree.AfterSelect += (s, e) => ShowInGrid(e.Node.Tag, _libraryTree);

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            // Both buttons dock right and the one added later is docked first, so Cancel takes the
            // right edge and OK sits to its left.
            buttons.Controls.Add(cancel);

            // Docked controls are laid out from the last added back to the first. So the buttons
            // take the bottom edge, the grid sits above them, and the Fill-docked lists take the
            // rest.
            Controls.Add(lists);
            Controls.Add(_grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            RefreshLists();
        }

        /// <summary>The project's materials as they were left in the dialog.</summary>
        public MaterialCollection ProjectMaterials
        {
            get { return _project; }
        }

        /// <summary>
        /// Builds a new collection with the same name and the same material objects, so the
        /// folder's membership can change without touching the original.
        /// </summary>
        private static MaterialCollection CopyFolder(MaterialCollection folder)
        {
            MaterialCollection copy = new MaterialCollection { Name = folder.Name };
            copy.AddRange(folder);
            return copy;
        }

        private void ShowInGrid(object item, object owner)
        {
            if (item is Material)
            {
                MaterialWrapper wrapper = new MaterialWrapper((Material)item, owner);
                wrapper.Changed += (s, e) => RefreshLists();
                _grid.SelectedObject = wrapper;
            }
            else if (item is MaterialCollection)
            {
                MaterialCollection folder = (MaterialCollection)item;
                // An empty folder starts unmarked, even though All would return true for it.
                MaterialFolder wrapper = new MaterialFolder(folder, owner) { IsDefault = folder.Count > 0 && folder.All(m => _defaults.Contains(m)) };
                wrapper.Changed += (s, e) =>
                {
                    // Each material is removed first and added back only when the folder is
                    // marked. Marking twice therefore leaves each material listed once, and
                    // unmarking clears them all.
                    foreach (Material m in folder)
                    {
                        _defaults.Remove(m);
                        if (wrapper.IsDefault)
                            _defaults.Add(m);
                    }
                    RefreshLists();
                };
                _grid.SelectedObject = wrapper;
            }
            else
                _grid.SelectedObject = null;
        }

        private void RefreshLists()
        {
            // The project selection survives the rebuild when the same object is still listed. The
            // tree's selection is not restored, since all its nodes are new.
            object selected = _projectList.SelectedItem;
            _projectList.BeginUpdate();
            _projectList.Items.Clear();
            foreach (Material m in _project)
                _projectList.Items.Add(m);
            if (selected != null && _projectList.Items.Contains(selected))
                _projectList.SelectedItem = selected;
            _projectList.EndUpdate();

            _libraryTree.BeginUpdate();
            _libraryTree.Nodes.Clear();
            foreach (MaterialCollection folder in _library)
            {
                TreeNode node = new TreeNode(folder.Name ?? "") { Tag = folder };
                foreach (Material m in folder)
                    node.Nodes.Add(new TreeNode(m.Name) { Tag = m });
                _libraryTree.Nodes.Add(node);
            }
            _libraryTree.ExpandAll();
            _libraryTree.EndUpdate();
        }

        /// <summary>
        /// Target folder for copies: the selected folder, or the parent folder of a selected
        /// material, or the first folder when nothing is selected. It is null only when the library
        /// has no folders.
        /// </summary>
        private MaterialCollection SelectedFolder
        {
            get
            {
                TreeNode node = _libraryTree.SelectedNode;
                if (node == null)
                    return _library.FirstOrDefault();
                // Materials only appear one level under folders, so a node without a folder tag
                // has a parent that holds one.
                return (node.Tag as MaterialCollection) ?? (node.Parent.Tag as MaterialCollection);
            }
        }

        private void CopyToLibrary()
        {
            Material material = _projectList.SelectedItem as Material;
            if (material == null)
                return;
            MaterialCollection folder = SelectedFolder;
            // With an empty library a folder named Default is created, so the copy always has a
            // place to go.
            if (folder == null)
            {
                folder = new MaterialCollection { Name = "Default" };
                _library.Add(folder);
            }
            // The library receives a clone, not the object listed on the project side;
            // CopyToProject does the same the other way.
            folder.Add(material.Clone());
            RefreshLists();
        }

        private void CopyToProject()
        {
            // Only a material node counts; a selected folder or no selection leaves the project
            // unchanged.
            Material material = _libraryTree.SelectedNode == null ? null : _libraryTree.SelectedNode.Tag as Material;
            if (material == null)
                return;
            _project.Add(material.Clone());
            RefreshLists();
        }

        private void DeleteSelected()
        {
            // A project item is deleted only while the project list has the focus. Otherwise the
            // tree's selection decides, and a folder node removes the whole folder.
            if (_projectList.Focused && _projectList.SelectedItem is Material)
                _project.Remove((Material)_projectList.SelectedItem);
            else if (_libraryTree.SelectedNode != null)
            {
                object tag = _libraryTree.SelectedNode.Tag;
                if (tag is Material)
                {
                    SelectedFolder.Remove((Material)tag);
                    // A deleted library material also drops out of the default marks.
                    _defaults.Remove((Material)tag);
                }
                else if (tag is MaterialCollection)
                    _library.Remove((MaterialCollection)tag);
            }
            RefreshLists();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Library changes and default marks are written back only on OK; Cancel discards them.
            if (DialogResult == DialogResult.OK)
                MaterialLibrary.SetLibrary(_library, _defaults);
            base.OnFormClosed(e);
        }
    }
}

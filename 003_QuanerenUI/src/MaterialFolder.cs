/*
 * Exposes a MaterialCollection's name, plus a default flag held only here, as editable properties,
 * raising Changed whenever either value really changes.
 */
using System;
using System.ComponentModel;

namespace Quaneren.UI
{
    using Core;

    class MaterialFolder
    {
        object _owner;
        MaterialCollection _data;
        /// <summary>
        /// The default flag is kept only in this wrapper and never written to the collection, so it
        /// starts false for each new folder.
        /// </summary>
        bool _bDefault;

        public MaterialFolder(MaterialCollection list, object owner)
        {
            _data = list;
            _owner = owner;
        }

        /// <summary>
        /// Browsable(false) keeps Owner and Data out of a property grid, leaving Name and IsDefault
        /// as the shown properties.
        /// </summary>
        [Browsable(false)]
        public object Owner { get { return _owner; } }

        [Browsable(false)]
        public MaterialCollection Data { get { return _data; } }


        [Description("Folder name.")]
        [Category("Description")]
        public string Name {
            get { return _data.Name; }
            set {
                if (_data.Name != value) {
                    _data.Name = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Misc")]
        [Description("True if all the materials in this folder will be included in the materials in a new project.")]
        public bool IsDefault {
            get { return _bDefault; }
            set {
                if (_bDefault != value) {
                    _bDefault = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler Changed;

        protected virtual void OnChanged(EventArgs e)
        {
            // The null check skips raising the event when nothing has subscribed; the sender is
            // this folder, not the wrapped collection.
            if (Changed != null)
                Changed(this, e);
        }

    }
}

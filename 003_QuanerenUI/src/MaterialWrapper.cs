/*
 * Presents one Material's fields as categorized, editable properties. Each setter writes straight
 * through to the wrapped Material and raises Changed only when the new value differs from the
 * current one. IsDefault is the exception: it lives in this wrapper alone. Owner just records the
 * object passed in at construction.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Quaneren.UI
{
    using Core;

    class MaterialWrapper
    {
        /// <summary>
        /// Stored untyped and only handed back through Owner; nothing in this class reads it.
        /// </summary>
        object _owner;
        Material _data;
        bool _bDefault;

        public MaterialWrapper(Material mat, object owner)
        {
            _data = mat;
            _owner = owner;
        }

        /// <summary>
        /// Object that owns this wrapper.
        /// </summary>
        [Browsable(false)]
        public object Owner { get { return _owner; } }

        /// <summary>
        /// Replacing Data swaps the wrapped Material without raising Changed; afterwards every
        /// property reads and writes the new instance, while IsDefault keeps its old value.
        /// </summary>
        [Browsable(false)]
        public Material Data { get { return _data; } set { _data = value; } }

        [Description("Material name.")]
        [Category("Description")]
        public string Name
        {
            get { return _data.Name; }
            set {
                if (_data.Name != value)
                {
                    _data.Name = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Other")]
        [Description("Maximum material width.")]
        public double Width {
            get { return _data.Width; }
            set {
                // Width, CutPressure and the speed properties use exact double equality, so
                // setting the same number again fires nothing, but a value off by any rounding
                // difference fires Changed.
                if (_data.Width != value)
                {
                    _data.Width = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Other")]
        [Description("Maximum cutting pressure on this material.")]
        public double CutPressure {
            get { return _data.CutPressure; }
            set {
                if (_data.CutPressure != value)
                {
                    _data.CutPressure = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Speed")]
        [Description("Maximum cutting speed on this material.")]
        public double CutSpeed {
            get { return _data.CutSpeed; }
            set {
                if (_data.CutSpeed != value)
                {
                    _data.CutSpeed = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Speed")]
        [Description("Maximum plotting speed on this material.")]
        public double PlotSpeed {
            get { return _data.PlotSpeed; }
            set {
                if (_data.PlotSpeed != value) {
                    _data.PlotSpeed = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Speed")]
        [Description("Maximum text plotting speed on this material.")]
        public double TextSpeed {
            get { return _data.TextSpeed; }
            set {
                if (_data.TextSpeed != value)
                {
                    _data.TextSpeed = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        [Description("Material color.")]
        [Category("Description")]
        public Color Color
        {
            get { return _data.Color; }
            set {
                // Color equality also compares whether a colour is named, so setting Color.Red
                // over an unnamed colour with the same ARGB value still counts as a change and
                // raises Changed.
                if (_data.Color != value)
                {
                    _data.Color = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Misc")]
        [Description("True if all the materials in this folder will be included in the materials in a new project.")]
        public bool IsDefault
        {
            // The flag is never copied into the Material, so a fresh wrapper around the same
            // Material starts with IsDefault false.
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
            // With no subscribers the event is skipped; the sender is this wrapper, not the
            // Material.
            if (Changed != null)
                Changed(this, e);
        }


    }

}

/*
 * Keeps materials with a current index and raises CurrentMaterialChanged only when the current
 * material object differs from the last one reported. BeginUpdate and EndUpdate nest by counting,
 * and reports are held back while inside them. The last EndUpdate resets an out-of-range index to
 * 0, or to -1 when the list is empty, and then reports once.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Core
{
    /// <summary>
    /// A named list of materials with a current one. Changes made between BeginUpdate and
    /// EndUpdate report the current material once, at the end.
    /// </summary>
    public class MaterialCollection : List<Material>
    {
        private int _current = -1;
        private int _updates;
        private Material _reported;

        public string Name { get; set; }

        public int CurrentIndex
        {
            get { return _current; }
            set
            {
                _current = value;
                Report();
            }
        }

        public Material CurrentMaterial
        {
            get { return (_current >= 0 && _current < Count) ? this[_current] : null; }
        }

        public event EventHandler<MaterialChangedEventArgs> CurrentMaterialChanged;

        public void BeginUpdate()
        {
            // The outermost call records the material to compare against when updating ends.
            if (_updates++ == 0)
                _reported = CurrentMaterial;
        }

        public void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate does nothing.
            if (_updates > 0 && --_updates == 0)
            {
                if (_current >= Count || (_current < 0 && Count > 0))
                    _current = Count > 0 ? 0 : -1;
                Report();
            }
        }

        private void Report()
        {
            if (_updates > 0)
                return;
            Material current = CurrentMaterial;
            // Compared by reference, so a new index holding the same material raises no event.
            if (current != _reported)
            {
                Material old = _reported;
                _reported = current;
                EventHandler<MaterialChangedEventArgs> handler = CurrentMaterialChanged;
                if (handler != null)
                    handler(this, new MaterialChangedEventArgs(old, current));
            }
        }
    }
}

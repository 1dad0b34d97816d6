/*
 * A dictionary from keys to integer values that can be copied and can move a value to a new key.
 */
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Editors
{
    public class BrushMap<T> : Dictionary<T, int>
    {
        public BrushMap ()
        {

        }

        public BrushMap (BrushMap<T> map)
        {
            foreach (var kvp in map)
            {
                Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// False when oldKey is absent; oldKey is removed before newKey is added, so equal keys
        /// work, but an existing different newKey makes Add throw.
        /// </summary>
        public bool Replace (T oldKey, T newKey)
        {
            if (! (ContainsKey(oldKey)))
            {
                return false;
            }
            
            int value = this[oldKey];
            Remove(oldKey);
            Add(newKey, value);

            return true;
        }
    }
}

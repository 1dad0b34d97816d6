/*
 * Wraps a display name and a non-empty, read-only list of types as a bindable item with enabled
 * and checked flags. Disabling the item also clears its check, and each assignment to IsChecked
 * raises IsCheckedChanged so listeners can react to the selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.PatternEditing.Search
{
    [Obfuscation(Exclude = true)]
    public class EntityTypeItem : ObservableObject
    {
        private readonly string _name;
        private readonly ReadOnlyCollection<Type> _types;

        private bool _isEnabled;
        private bool _isChecked;

        public EntityTypeItem(string name, params Type[] types)
        {
            if (String.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException("name");
            if (types == null)
                throw new ArgumentNullException("types");
            if (types.Length == 0)
                throw new ArgumentOutOfRangeException("types");

            _name = name;
            // Copies the params array, so later changes to the caller's array do not reach Types.
            _types = types.ToList().AsReadOnly();
        }

        public string Name
        {
            get { return _name; }
        }

        public ReadOnlyCollection<Type> Types
        {
            get { return _types; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                Set(() => IsEnabled, ref _isEnabled, value);
                // Clears the flag through Set directly rather than through the IsChecked setter,
                // so disabling the item does not raise IsCheckedChanged.
                if (!value)
                    Set(() => IsChecked, ref _isChecked, false);
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                Set(() => IsChecked, ref _isChecked, value);
                // The event fires on every assignment, even when the new value equals the old one.
                var handler = IsCheckedChanged;
                if (handler != null)
                    handler(this, new EventArgs());
            }
        }

        public event EventHandler IsCheckedChanged;
    }
}

using Quaneren.Core;

using JetBrains.Annotations;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Searching
{
    /// <summary>
    /// A class for an item of a pattern entity type.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class EntityTypeItem : ObservableObject
    {
        #region non-public members

        /// <summary>
        /// The value of the property <see cref="IsEnabled"/>.
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// The value of the property <see cref="IsChecked"/>.
        /// </summary>
        private bool _isChecked;

        #endregion // non-public members

        #region initialization

        /// <summary>
        /// Creates a new instance of the class <see cref="EntityTypeItem"/>.
        /// </summary>
        /// <param name="name">The string value that identifies the pattern entity type.</param>
        /// <param name="types">The possible type values of the specified pattern entity type.</param>
        /// <exception cref="ArgumentNullException">
        /// The parameter <paramref name="types"/> was <c>null</c>.<br/>
        /// - or -<br/>
        /// The parameter <paramref name="name"/> was <c>null</c> or contained only white-space characters.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The parameter <paramref name="types"/> was an empty array.
        /// </exception>
        public EntityTypeItem([NotNull] string name, [JetBrains.Annotations.NotNull] [ItemNotNull] params Type[] types)
        {
            // Both checks on types come before the name check, so a null or empty type list is
            // reported even when the name is also invalid.
            if (null == types)
                throw new ArgumentNullException(nameof(types));
            if (0 == types.Length)
                throw new ArgumentOutOfRangeException(nameof(types));

            // A name that is empty or only white space is rejected with the same exception type as
            // a null name.
            Name = string.IsNullOrWhiteSpace(name) ? throw new ArgumentNullException(nameof(name)) : name;
            // The list is copied, so later changes to the caller's array, including one passed
            // through params, do not show up in Types.
            Types = types.ToList().AsReadOnly();
        }

        #endregion // initialization

        #region properties

        /// <summary>
        /// Gets the string value that identifies the pattern entity type.
        /// </summary>
        [NotNull]
        public string Name { get; }

        /// <summary>
        /// Gets the possible type values of the pattern entity type.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public ReadOnlyCollection<Type> Types { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the item is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                // The enabled state is stored before the check is cleared, so a listener reacting
                // to IsChecked already sees the item as disabled.
                Set(() => IsEnabled, ref _isEnabled, value);
                // Disabling always leaves the item unchecked, and enabling it again does not
                // restore the earlier check. The check is cleared through Set rather than the
                // IsChecked setter, so IsCheckedChanged is not raised for this change.
                if (!value)
                    Set(() => IsChecked, ref _isChecked, false);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item is checked.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }

            set
            {
                Set(() => IsChecked, ref _isChecked, value);
                // Raised after Set on every assignment, so listeners also hear about assignments
                // that keep the same value.
                IsCheckedChanged?.Invoke(this, new EventArgs());
            }
        }

        #endregion // properties

        #region events

        /// <summary>
        /// Occurs when the value of the property <see cref="IsChecked"/> is changed.
        /// </summary>
        public event EventHandler IsCheckedChanged;

        #endregion // events
    }
}

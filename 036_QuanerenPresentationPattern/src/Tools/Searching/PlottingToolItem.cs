using Quaneren.Core;

using JetBrains.Annotations;

using System;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Searching
{
    /// <summary>
    /// A class for an item of a virtual plotting tool.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class PlottingToolItem : ObservableObject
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
        /// Creates a new instance of the class <see cref="PlottingToolItem"/>.
        /// </summary>
        /// <param name="layer">The layer where the plotting points of the virtual plotting tool are created.</param>
        /// <param name="name">The string value that identifies the virtual plotting tool.</param>
        /// <exception cref="ArgumentNullException">
        /// The parameter <paramref name="layer"/> was <c>null</c>.<br/>
        /// - or -<br/>
        /// The parameter <paramref name="name"/> was <c>null</c> or contained only white-space characters.
        /// </exception>
        public PlottingToolItem([NotNull] Layer layer, [NotNull] string name)
        {
            // The layer is checked before the name, so a null layer is reported first when both
            // arguments are invalid.
            Layer = layer ?? throw new ArgumentNullException(nameof(layer));
            // A name that is empty or only white space is rejected like a null name.
            Name = string.IsNullOrWhiteSpace(name) ? throw new ArgumentNullException(nameof(name)) : name;
        }

        #endregion // initialization

        #region properties

        /// <summary>
        /// Gets the layer where the plotting points of the virtual plotting tool are created.
        /// </summary>
        [NotNull]
        public Layer Layer { get; }

        /// <summary>
        /// Gets the string value that identifies the virtual plotting tool.
        /// </summary>
        [NotNull]
        public string Name { get; }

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
                // The enabled state is stored first, so a listener reacting to the cleared check
                // already sees the item as disabled.
                Set(() => IsEnabled, ref _isEnabled, value);
                // An item that is not enabled never stays checked. Enabling it again leaves it
                // unchecked. The check is cleared through Set directly, so IsCheckedChanged is not
                // raised for this change.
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
                // Raised after the new value is stored, on every assignment, including one that
                // repeats the current value.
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

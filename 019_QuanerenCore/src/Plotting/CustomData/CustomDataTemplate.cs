using System;

using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.CustomData
{
    /// <summary>
    /// Data field a label layout can ask for; raises RemoveRequested so the owning collection, not
    /// the field, decides how to drop it.
    /// </summary>
    public class CustomDataTemplate : ObservableObject
    {
        #region Fields

        public static readonly string NameDefault = string.Empty;
        /// <summary>
        /// Each element is keyed by the backing field's name and lists one reader/builder per
        /// format version, so an older file version can still be read into the current field.
        /// </summary>
        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(
            nameof(_name), NameDefault, new[]
            {
                new AtomicVersion<string>(
                    1,
                    CustomDataXml.Constants.V0001.Name,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs)
            });

        public static readonly string DefaultValueDefault = string.Empty;
        public static readonly AtomicElement<string> DefaultValueElement = new AtomicElement<string>(
            nameof(_defaultValue), DefaultValueDefault, new[]
            {
                new AtomicVersion<string>(
                    1,
                    CustomDataXml.Constants.V0001.DefaultValue,
                    AtomicReader.ReadAsString,
                    AtomicBuilder.BuildAsIs)
            });

        /// <summary>
        /// New fields default to required, so a field created from the parameterless constructor
        /// must be supplied until turned off.
        /// </summary>
        public static readonly bool IsRequiredDefault = true;
        public static readonly AtomicElement<bool> IsRequiredElement = new AtomicElement<bool>(
            nameof(_isRequired), IsRequiredDefault, new[]
            {
                new AtomicVersion<bool>(
                    1,
                    CustomDataXml.Constants.V0001.IsRequired,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            });

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _removeCommand;
        private string _name = NameDefault;
        private string _defaultValue = DefaultValueDefault;
        private bool _isRequired = IsRequiredDefault;
        #endregion Fields

        #region Construction, Initialization, and Serialization

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomDataTemplate"/> class.
        /// This is the default constructor, and is useful for the serialization formatters and UI.
        /// </summary>
        public CustomDataTemplate()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomDataTemplate"/> class.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        /// <param name="isRequired">
        /// Indicates whether this piece of information must be provided.
        /// </param>
        public CustomDataTemplate(string name, string defaultValue, bool isRequired)
        {
            // Goes through the property setters, so a newly built instance raises change
            // notifications for each value it gets.
            Name = name;
            DefaultValue = defaultValue;
            IsRequired = isRequired;
        }
        #endregion Construction, Initialization, and Serialization

        #region Properties

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name
        {
            get { return _name; }

            set { Set(() => Name, ref _name, value); }
        }

        /// <summary>
        /// Gets or sets the Default Value.
        /// </summary>
        public string DefaultValue
        {
            get { return _defaultValue; }

            set { Set(() => DefaultValue, ref _defaultValue, value); }
        }

        /// <summary>
        /// Gets or sets whether or not the data field must be supplied for
        /// labels using this field.
        /// </summary>
        public bool IsRequired
        {
            get { return _isRequired; }

            set { Set(() => IsRequired, ref _isRequired, value); }
        }

        /// <summary>
        /// Gets the command to remove this data field.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand RemoveCommand
        {
            get
            {
                // Created on first use and then reused, so every binding shares the same command
                // instance.
                return _removeCommand ?? (_removeCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(Remove));
            }
        }

        private void Remove()
        {
            // Null-conditional call: with no subscriber, removing does nothing.
            RemoveRequested?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RemoveRequested;
        #endregion

        #region Icloneable
        /// <summary>
        /// Copies only the three data values; RemoveRequested handlers and the cached command are
        /// not carried over, so the copy needs its own subscribers.
        /// </summary>
        public CustomDataTemplate Clone()
        {
            return new CustomDataTemplate(Name, DefaultValue, IsRequired);
        }
        #endregion Icloneable
    }
}

/*
 * A named-pipe server entry with a server name, a display name and a timestamp. Each of the three
 * fields is paired with a static AtomicElement descriptor holding the backing field's name, its
 * default, and a version-1 entry with the XML name, a reader and a builder for the value. The
 * fields can only be set by the constructors, apart from Timestamp, which raises change
 * notification through Set. ToString yields the display name, so list controls show that text.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.Common.UI
{
    public class NamedPipeServerNameItem : ObservableObject
    {
        public static readonly string ServerNameDefault = "";

        /// <summary>
        /// nameof ties the descriptor to the field name, so renaming _serverName also changes the
        /// key this descriptor carries.
        /// </summary>
        public static readonly AtomicElement<string> ServerNameElement = new AtomicElement<string>(nameof(_serverName), ServerNameDefault,
                                                                            new AtomicVersion<string>(
                                                                                1,
                                                                                NamedPipeServerNameItemXml.Constants.V0001.ServerName,
                                                                                AtomicReader.ReadAsString,
                                                                                AtomicBuilder.BuildAsIs));

        private string _serverName = ServerNameDefault;

        public static readonly string DisplayNameDefault = "";

        public static readonly AtomicElement<string> DisplayNameElement = new AtomicElement<string>(nameof(_displayName), DisplayNameDefault,
                                                                            new AtomicVersion<string>(
                                                                                1,
                                                                                NamedPipeServerNameItemXml.Constants.V0001.DisplayName,
                                                                                AtomicReader.ReadAsString,
                                                                                AtomicBuilder.BuildAsIs));

        private string _displayName = DisplayNameDefault;

        /// <summary>
        /// DateTime.Now is read once, at type initialization, so every item built with the
        /// parameterless constructor shares that one instant rather than its own creation time.
        /// </summary>
        public static readonly DateTime TimestampDefault = DateTime.Now;

        public static readonly AtomicElement<DateTime> TimestampElement = new AtomicElement<DateTime>(nameof(_timestamp), TimestampDefault,
                                                                            new AtomicVersion<DateTime>(
                                                                                1,
                                                                                NamedPipeServerNameItemXml.Constants.V0001.Timestamp,
                                                                                AtomicReader.ReadAsDateTime,
                                                                                AtomicBuilder.BuildAsIs));
        private DateTime _timestamp = TimestampDefault;

        public NamedPipeServerNameItem()
        {
        }

        /// <summary>
        /// Embedded items get DateTime.MinValue as timestamp, all others the current time.
        /// </summary>
        public NamedPipeServerNameItem(string serverName, string displayName,  bool isEmbedded = false)
        {
            _serverName = serverName;
            _displayName = displayName;
            _timestamp = isEmbedded ? DateTime.MinValue : DateTime.Now;
            IsEmbedded = isEmbedded;
        }

        public string ServerName => _serverName;

        public string DisplayName => _displayName;

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public DateTime Timestamp { get => _timestamp; set => Set(() => Timestamp, ref _timestamp, value); }

        /// <summary>
        /// Set only by the second constructor; the parameterless one leaves it false, and no
        /// descriptor is declared for it.
        /// </summary>
        public bool IsEmbedded { get; }

        public override string ToString() => DisplayName; 
    }
}

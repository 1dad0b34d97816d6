using System;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Serialization constants for the AppSettings class.
    /// </summary>
    public static class AppSettingsXmlConstants
    {
        /// <summary>
        /// Root: The root element name.
        /// </summary>
        public static readonly XName Root = XName.Get("Settings");


        /// <summary>
        /// Version: The version attribute name.
        /// </summary>
        public static readonly XName Version = XName.Get("Version");


        /// <summary>
        /// Elements, attributes, and such version 0001.
        /// </summary>
        public static class V0001
        {
            /// <summary>
            /// DisableDataCollection: Option to disable data collection.
            /// </summary>
            public static readonly XName DisableDataCollection = XName.Get("DisableDataCollection");

            /// <summary>
            /// HideUnlockDialog: User's preference for disabling protection screens.
            /// </summary>
            public static readonly XName HideUnlockDialog = XName.Get("HideUnlockDialog");

            /// <summary>
            /// PartsTableSortMemberPath: Path to a member of the part class used to sort parts.
            /// </summary>
            public static readonly XName PartsTableSortMemberPath = XName.Get("PartsTableSortMemberPath");

            /// <summary>
            /// PartsTableSortDirection: Direction in which the sort has been applied.
            /// </summary>
            public static readonly XName PartsTableSortDirection = XName.Get("PartsTableSortDirection");
        }
    }
}

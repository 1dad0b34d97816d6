/*
 * Converts DataCollectionSettings to and from XML through tables that map a format version to a
 * builder method. Builder.BuildElement hands its table, the element name, the data and the version
 * to AtomicBuilder. Reader.BuildObject hands its table, the element, the version and the error
 * record to AtomicReader. Each table registers only version 1, and both version-1 methods pass the
 * number 1 on to the Atomic helpers. Constants.V0001 names the XML elements for version 1.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Quaneren.PatternSmith.DataCollection
{
    public class DataCollectionSettingsXml
    {
        public static class Builder
        {
            /// <summary>
            /// Built once, on first use of Builder, from the table GetBuilders returns; Reader
            /// keeps its own separate table.
            /// </summary>
            static readonly AtomicElementBuilderDictionary<DataCollectionSettings> Builders = new AtomicElementBuilderDictionary<DataCollectionSettings>(GetBuilders());

            static Dictionary<int, AtomicElementBuilderMethod<DataCollectionSettings>> GetBuilders()
            {
                // Keys are format version numbers, so a new format needs a new entry here and a
                // matching entry in Reader's table.
                var builders = new Dictionary<int, AtomicElementBuilderMethod<DataCollectionSettings>>
                {
                    { 1, Build0001 }
                };
                return builders;
            }

            public static XElement BuildElement(XName name, DataCollectionSettings data, int version)
            {
                // The version argument selects which registered method supplies the element's
                // children.
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            static IEnumerable<XElement> Build0001(DataCollectionSettings data)
            {
                // Version 1 content comes wholly from AtomicBuilder.BuildPropertyElements applied
                // to the settings object.
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }
        
        public static class Reader
        {
            static readonly AtomicObjectBuilderDictionary<DataCollectionSettings> Builders = new AtomicObjectBuilderDictionary<DataCollectionSettings>(GetBuilders());

            static Dictionary<int, AtomicObjectBuilderMethod<DataCollectionSettings>> GetBuilders()
            {
                var builders = new Dictionary<int, AtomicObjectBuilderMethod<DataCollectionSettings>>
                {
                    { 1, Build0001}
                };

                return builders;
            }

            public static DataCollectionSettings BuildObject(XElement element, int version, System.Func<DataCollectionSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                // errorRecord is passed through to AtomicReader, which also receives the
                // version-keyed table it uses to pick a reading method.
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            static DataCollectionSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                // Reads version 1 through AtomicReader's generic BuildObject overload for the
                // settings type.
                return AtomicReader.BuildObject<DataCollectionSettings>(element, 1, errorRecord);
            }
        }

        public DataCollectionSettingsXml()
        {
        }

        public static class Constants
        {
            /// <summary>
            /// Element names for version 1 settings, grouped as switches, reporting and test-server
            /// options, intervals, recorded times and hash, and client snapshot values.
            /// </summary>
            public static class V0001
            {
                public static readonly XName EnableDataCollection = XName.Get("EnableDataCollection");
                public static readonly XName EnableNetworkDataCollection = XName.Get("EnableNetworkDataCollection");
                public static readonly XName EnableProjectDataCollection = XName.Get("EnableProjectDataCollection");

                public static readonly XName ReportTypesToSend = XName.Get("ReportTypesToSend");
                public static readonly XName PauseReportingThreshold = XName.Get("PauseReportingThreshold");
                public static readonly XName UseTestServer = XName.Get("UseTestServer");
                public static readonly XName TestServerUrl = XName.Get("TestServerUrl");

                public static readonly XName DataCollectionTimerInterval = XName.Get("DataCollectionTimerInterval");
                public static readonly XName JobSummaryUploadInterval = XName.Get("JobSummaryUploadInterval");

                public static readonly XName LastJobSummaryUploadTime = XName.Get("LastJobSummaryUploadTime");
                public static readonly XName LastDataCollectionQueryTime = XName.Get("LastDataCollectionQueryTime");
                public static readonly XName PauseDataCollectionUntil = XName.Get("PauseDataCollectionUntil");
                public static readonly XName LastSoftwareInfoHash = XName.Get("LastSoftwareInfoHash");

                public static readonly XName ClientSnapshotUploadInterval = XName.Get("ClientSnapshotUploadInterval");
                public static readonly XName LastClientSnapshotUploadTime = XName.Get("LastClientSnapshotUploadTime");
            }
        }
    }
}

/*
 * Serializes objects to XML with DataContractSerializer and reads them back. The path overloads
 * open the file through FileUtilities and pass its stream on. Every Write overload builds a
 * serializer for the instance's runtime type and ends in the XmlWriter form of WriteObject, which
 * declares namespace prefixes on the root element before writing the content. Read builds its
 * serializer from T, so T must carry the same contract as the type that was written.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Quaneren.Core.IO;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Schema;

namespace Quaneren.Core.Serialization
{
    public static class Operations
    {
        

        /// <summary>
        /// Prefix-to-namespace map declared on the root when the caller passes no map; a caller's
        /// map replaces it entirely rather than adding to it.
        /// </summary>
        public static readonly Dictionary<string, string> NameSpaceAttributes = new Dictionary<string, string>()
        {
            {"a", "http://quaneren.com/xml" }, 
            {"arr", "http://schemas.microsoft.com/2003/10/Serialization/Arrays" },
            {"obj", "http://www.w3.org/2001/XMLSchema" },
            {"e", "http://quaneren.com/xml/entities" },
            {"g", "http://quaneren.com/xml/geometry" },
            {"n", "http://quaneren.com/xml/nesting" },
            {"p", "http://quaneren.com/xml/plotting" },
            {"s", "http://quaneren.com/xml/security" },
            {"z", "http://schemas.microsoft.com/2003/10/Serialization/" },
            {"m", "http://quaneren.com/xml/nesting/MaterialLibrary" },
        };

        /// <summary>
        /// Document conformance requires exactly one root element; output is indented with one tab
        /// per level.
        /// </summary>
        public static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings()
        {
            ConformanceLevel = ConformanceLevel.Document,
            Indent = true,
            IndentChars = "\t"
        };

        #region Write Overloads
        #region Path
        public static void Write(object instance, string path, Dictionary<string, string> namespaces = null)
        {
            // FileMode.Create truncates an existing file. The numeric arguments are passed to
            // CallabexOpenStream as they stand.
            using (FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
            {
                Write(instance, result.Stream, namespaces);
            }
        } 
        #endregion
        #region XmlWriter
        public static void Write(object instance, XmlWriter writer, Dictionary<string, string> namespaces = null)
        {
            // The runtime type is used, so a derived instance is written under its own contract; a
            // null instance throws here from GetType.
            DataContractSerializer serializer = new DataContractSerializer(instance.GetType());
            if (namespaces == null)
                namespaces = NameSpaceAttributes;
            WriteObject(serializer, writer, instance, namespaces);
        } 
        #endregion

        #region Stream
        public static void Write(object instance, Stream stream, Dictionary<string, string> namespaces = null)
        {
            DataContractSerializer serializer = new DataContractSerializer(instance.GetType());
            if (namespaces == null)
                namespaces = NameSpaceAttributes;
            WriteObject(serializer, stream, instance, namespaces);
        }
        #endregion
        #endregion

        #region Read Overloads
        #region Path
        public static T Read<T>(string path)
        {
            // The file is opened with no sharing, so no other handle may hold it while it is read.
            using (FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
            {
                return Read<T>(result.Stream);
            }
        } 
        #endregion

        #region Stream
        public static T Read<T>(Stream stream)
        {
            var serializer = new DataContractSerializer(typeof(T));
            return (T)serializer.ReadObject(stream);
        }

        public static T Read<T>(XmlReader reader)
        {
            var serializer = new DataContractSerializer(typeof(T));
            return (T) serializer.ReadObject(reader);
        }
        #endregion
        #endregion

        #region Write Implementation
        private static void WriteObject(DataContractSerializer serializer, Stream stream, object data, Dictionary<string, string> namespaces)
        {
            // Disposing this writer flushes the document into the stream; the stream itself stays
            // open because WriterSettings leaves CloseOutput at its default of false.
            using (XmlWriter writer = XmlWriter.Create(stream, WriterSettings))
            {
                WriteObject(serializer, writer, data, namespaces);
            }
        }

        private static void WriteObject(DataContractSerializer serializer, XmlWriter writer, object data, Dictionary<string, string> namespaces)
        {
            // The xmlns attributes must be written after the start element and before any content,
            // while the root is still open; this puts every prefix in scope for the whole
            // document.
            serializer.WriteStartObject(writer, data);
            foreach (var pair in namespaces)
                writer.WriteAttributeString("xmlns", pair.Key, null, pair.Value);
            serializer.WriteObjectContent(writer, data);
            serializer.WriteEndObject(writer);
        } 
        #endregion
    }
}

/*
 * Deep-copies an object graph by writing it with DataContractSerializer to an in-memory stream and
 * reading it straight back, so the result shares no references with the source. Both overloads use
 * the same fixed root name and namespace, allow up to int.MaxValue objects and preserve object
 * references, so references that are shared or cyclic inside the graph come back shared within the
 * clone. The second overload also declares extra XML namespaces on the root element before writing
 * the content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Quaneren.Core {
    public static class DeepCloneExtensions {
        public static T DeepClone<T>(this T a) {
            using (var stream = new MemoryStream()) {

                var serializer = new DataContractSerializer(typeof(T), "MemoryDeepClone", "http://www.vendor.example",
                    (IEnumerable<Type>)null, int.MaxValue, false, true, (IDataContractSurrogate)null);
                serializer.WriteObject(stream, a);
                // Rewinding is required, because otherwise the reader would start at the end of
                // what was just written.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        public static T DeepClone<T>(this T a, IEnumerable<string> namespaces) {
            using (var stream = new MemoryStream()) {
                var namespaceOrdinal = new DeepCloneGenerator("callabex");
                var serializer = new DataContractSerializer(typeof(T), "MemoryDeepClone", "http://www.vendor.example",
                    (IEnumerable<Type>)null, int.MaxValue, false, true, (IDataContractSurrogate)null);
                var xmlWriter = XmlDictionaryWriter.CreateTextWriter(stream);
                serializer.WriteStartObject(xmlWriter, a);
                // Writing the root start element on its own lets each supplied namespace be
                // declared as an xmlns attribute on the root, under a prefix from the generator,
                // so it is in scope for every nested element.
                foreach (var ns in namespaces) {
                    xmlWriter.WriteAttributeString("xmlns", namespaceOrdinal.Next("{0}{1}"), null, ns);
                }
                serializer.WriteObjectContent(xmlWriter, a);
                serializer.WriteEndObject(xmlWriter);
                // Flush before rewinding so that buffered text reaches the stream before it is
                // read.
                xmlWriter.Flush();
                stream.Position = 0;

                var settings = new XmlDictionaryReaderQuotas {
                    MaxArrayLength = int.MaxValue,
                    MaxStringContentLength = int.MaxValue
                };
                var reader = XmlDictionaryReader.CreateTextReader(stream, settings);
                var returnValue = (T)serializer.ReadObject(reader, true);
                xmlWriter.Close();
                reader.Close();

                return returnValue;
            }
        }
    }
}

/*
 * Turns objects into XML text, binary XML or files with DataContractSerializer and reads them
 * back, picking the decoder from the data's first bytes or characters. Text writers funnel through
 * WriteObject, which opens the root element, adds any namespace declarations to it, then writes
 * the content and closes it. Inflate sends data lacking an XML prefix to the binary reader and the
 * rest to the text reader. RSA key helpers sit on top: the older format goes through XmlSerializer
 * on RSAParameters, the newer through the serializable parameter classes that convert to and from
 * library key objects.
 */
namespace Quaneren.Security
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;

    using Org.BouncyCastle.Crypto.Asymmetric;

    public static class Serialization
    {
        /// <summary>
        /// Prefix-to-namespace map declared on the root by FlattenToXml by default, so elements in
        /// that namespace can use the short prefix s instead of repeating a full declaration.
        /// </summary>
        private static readonly Dictionary<string, string> SecurityNameSpace = new Dictionary<string, string>
        {
            {
                "s",
                "http://licensing.example/xml/security"
            }
        };
        
        /// <summary>
        /// The UTF-8 encoding is created without a byte order mark, so text returned by
        /// Write(object) does not begin with a mark character and can still match the "&lt;?xml"
        /// test in IsBinaryData(string).
        /// </summary>
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings
        {
            Encoding = new UTF8Encoding(false),
            ConformanceLevel = ConformanceLevel.Document,
            Indent = true,
            IndentChars = "\t"
        };
        
        /// <summary>
        /// Byte prefix that IsBinaryData treats as text XML: 0xFF, 0xFE, then '&lt;' and '?' each
        /// followed by a zero byte.
        /// </summary>
        private static readonly byte[] Xml16Prefix = new byte[] {
                      0xff,
                      0xfe,
                      (byte)'<',
                      0,
                      (byte)'?',
                      0
                  };
        
        /// <summary>
        /// Byte prefix for text XML without that two-byte mark: just '&lt;' and '?'.
        /// </summary>
        private static readonly byte[] Xml8Prefix = new byte[] {
                      (byte)'<',
                      (byte)'?'
                  };
        
        /// <summary>
        /// FileMode.Create replaces any existing file at the path, so a shorter write leaves no
        /// trailing old bytes.
        /// </summary>
        public static void Write(object instance, string path)
        {
            using (var stream = new FileStream(path, FileMode.Create))
            {
                WriteObject(new DataContractSerializer(instance.GetType()), stream, instance);
            }
        }

        public static string Write(object instance)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, WriterSettings))
                {
                    WriteObject(new DataContractSerializer(instance.GetType()), writer, instance);

                    writer.Flush();
                }

                // Runs after the writer's using block has closed it, so every buffered byte is in
                // the stream before it is decoded.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Writes binary XML with no namespace attributes; the result does not begin with either
        /// XML prefix, so Inflate(byte[]) sends it back to InflateBinary.
        /// </summary>
        internal static byte[] FlattenToBinary(object instance)
        {
            using (var stream = new MemoryStream())
            {
                var serializer = new DataContractSerializer(instance.GetType());
                var xml = XmlDictionaryWriter.CreateBinaryWriter(stream);
                serializer.WriteObject(xml, instance);
                xml.Flush();

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes into a StringBuilder with default writer settings, not WriterSettings, so the
        /// output is not indented.
        /// </summary>
        internal static string FlattenToXml(object instance, bool useSecNameSpace = true)
        {
            var result = new StringBuilder();

            using (var writer = XmlWriter.Create(result))
            {
                WriteObject(new DataContractSerializer(instance.GetType()), writer, instance, useSecNameSpace ? SecurityNameSpace : null);
                writer.Flush();
            }

            return result.ToString();
        }

        /// <summary>
        /// Compares only the first prefix.Length bytes; an empty prefix always matches, and a
        /// prefix longer than the buffer never does.
        /// </summary>
        internal static bool StartsWith(this byte[] buffer, byte[] prefix)
        {
            var length = prefix.Length;
            if (length > buffer.Length)
            {
                return false;
            }

            for (var i = 0; i < length; i++)
            {
                if (buffer[i] != prefix[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An empty array matches neither prefix and is therefore treated as binary.
        /// </summary>
        internal static bool IsBinaryData(byte[] data)
        {
            return !(StartsWith(data, Xml16Prefix) || StartsWith(data, Xml8Prefix));
        }
        
        /// <summary>
        /// Any string not starting exactly with "&lt;?xml" is taken as Base64 of binary XML;
        /// leading whitespace counts as not starting with it.
        /// </summary>
        internal static bool IsBinaryData(string data)
        {
            return !data.StartsWith("<?xml", StringComparison.Ordinal);
        }

        /// <summary>
        /// For example, bytes beginning '&lt;', '?' take the text branch; bytes from
        /// FlattenToBinary take the binary branch.
        /// </summary>
        internal static T Inflate<T>(byte[] data)
        {
            if (IsBinaryData(data))
            {
                return InflateBinary<T>(data);
            }
            else
            {
                using (var stream = new MemoryStream(data))
                {
                    return Read<T>(stream);
                }
            }
        }

        internal static T Inflate<T>(string data)
        {
            if (IsBinaryData(data))
            {
                // Base64 text is decoded to bytes first, so a non-XML string that is not valid
                // Base64 throws FormatException here.
                return InflateBinary<T>(Convert.FromBase64String(data));
            }
            else
            {
                // The string is re-encoded as UTF-16 bytes without a byte order mark before the
                // text reader parses it.
                using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(data)))
                {
                    return Read<T>(stream);
                }
            }
        }

        /// <summary>
        /// Quotas are set to Max, so no size limit from the quota settings stops large payloads.
        /// </summary>
        private static T InflateBinary<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }

        /// <summary>
        /// FileMode.Open throws if the file does not exist.
        /// </summary>
        public static T Read<T>(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open))
            {
                return Read<T>(stream);
            }
        }

        public static T Read<T>(Stream stream)
        {
            return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
        }

        /// <summary>
        /// The older key format is read with XmlSerializer on the framework RSAParameters type,
        /// unlike the data-contract path used for the newer format.
        /// </summary>
        internal static RSAParameters ReadUnlock4RsaParameters(Stream stream)
        {
            var unlockSerializer = new System.Xml.Serialization.XmlSerializer(typeof(RSAParameters));
            return (RSAParameters)unlockSerializer.Deserialize(stream);
        }

        public static RSAParameters ReadUnlock4RsaParameters(byte[] parameters)
        {
            using (var stream = new MemoryStream(parameters))
            {
                return ReadUnlock4RsaParameters(stream);
            }
        }

        public static RSAParameters ReadUnlock4RsaParameters(string paramFile)
        {
            using (var stream = new FileStream(paramFile, FileMode.Open))
            {
                return ReadUnlock4RsaParameters(stream);
            }
        }

        /// <summary>
        /// Stores the key numbers through the data-contract Write, tagged with the Unlock5 version.
        /// </summary>
        public static void WriteUnlock5RsaParameters(AsymmetricRsaPublicKey publicKey, string filepath)
        {
            Write(new SerializableRsaPublicParameters(publicKey, UnlockVersion.Unlock5), filepath);
        }

        public static void WriteUnlock5RsaParameters(AsymmetricRsaPrivateKey privateKey, string filepath)
        {
            Write(new SerializableRsaPrivateParameters(privateKey, UnlockVersion.Unlock5), filepath);
        }

        /// <summary>
        /// Reads the data contract and converts it straight to a library public key.
        /// </summary>
        internal static AsymmetricRsaPublicKey ReadUnlock5PublicRsaParameters(Stream stream)
        {
            return Read<SerializableRsaPublicParameters>(stream).ToPublicKey();
        }

        public static AsymmetricRsaPublicKey ReadUnlock5PublicRsaParameters(byte[] parameters)
        {
            using (var stream = new MemoryStream(parameters))
            {
                return ReadUnlock5PublicRsaParameters(stream);
            }
        }

        public static AsymmetricRsaPublicKey ReadUnlock5PublicRsaParameters(string paramFile)
        {
            using (var stream = new FileStream(paramFile, FileMode.Open))
            {
                return ReadUnlock5PublicRsaParameters(stream);
            }
        }

        /// <summary>
        /// Throws NotSupportedException if the stored data has no private exponent.
        /// </summary>
        internal static AsymmetricRsaPrivateKey ReadUnlock5PrivateRsaParameters(Stream stream)
        {
            return Read<SerializableRsaPrivateParameters>(stream).ToPrivateKey();
        }

        public static AsymmetricRsaPrivateKey ReadUnlock5PrivateRsaParameters(byte[] parameters)
        {
            using (var stream = new MemoryStream(parameters))
            {
                return ReadUnlock5PrivateRsaParameters(stream);
            }
        }

        public static AsymmetricRsaPrivateKey ReadUnlock5PrivateRsaParameters(string paramFile)
        {
            using (var stream = new FileStream(paramFile, FileMode.Open))
            {
                return ReadUnlock5PrivateRsaParameters(stream);
            }
        }

        private static void WriteObject(DataContractSerializer serializer, Stream stream, object data, Dictionary<string, string> namespaces = null)
        {
            using (var writer = XmlWriter.Create(stream, WriterSettings))
            {
                WriteObject(serializer, writer, data, namespaces);
            }
        }

        /// <summary>
        /// The namespace attributes must go between WriteStartObject and WriteObjectContent:
        /// attributes can only be added to the root before its child content is written.
        /// </summary>
        public static void WriteObject(XmlObjectSerializer serializer, XmlWriter writer, object data, Dictionary<string, string> namespaces = null)
        {
            serializer.WriteStartObject(writer, data);

            if (namespaces != null)
            {
                foreach (var ns in namespaces)
                {
                    // Writes xmlns:prefix="uri" on the root element for each map entry.
                    writer.WriteAttributeString("xmlns", ns.Key, null, ns.Value);
                }
            }

            serializer.WriteObjectContent(writer, data);
            serializer.WriteEndObject(writer);
        }
    }
}

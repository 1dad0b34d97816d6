// Stand-in for the old embedded-key document cipher (Quaneren.Security.Unlock) that PSXML and the
// .psk use: its keys and cipher are not here, so it can neither decode nor encode anything.
using System.Xml;

namespace Quaneren.Security.Unlock
{
    /// <summary>
    /// Decoder of documents encrypted with a key embedded in the .psk. The key material and the
    /// cipher are not in this code base, so nothing encrypted can be read: Decode gives null, the
    /// callers' sign that decoding failed.
    /// </summary>
    public class CallabexDecEmbKey
    {
        public XmlDocument Decode(XmlDocument document, XmlDocument pskDocument, string id)
        {
            return null;
        }
    }

    /// <summary>
    /// Encoder of documents with a key embedded in the .psk. The key material and the cipher are
    /// not in this code base, so nothing can be encrypted: Encode gives null, the callers' sign
    /// that encryption failed.
    /// </summary>
    public class CallabexEncEmbKey
    {
        public XmlDocument Encode(XmlDocument document, XmlDocument pskDocument, string operation, string keyId)
        {
            return null;
        }
    }
}

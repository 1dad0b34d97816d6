using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Plotting.Info
{
    /// <summary>
    /// Tells which controller family a plotter uses, and discovery always sets NotKinematix.
    /// </summary>
    [DataContract(Name = "QuanerenController", Namespace = "http://quaneren.com/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public enum QuanerenController
    {
        /// <summary>
        /// NoController is actually not a controller at all, and utilized on the Quaneren Carbon 3
        /// where the controller (either c3 or kx) is on the P end.
        /// </summary>
        [EnumMember]
        NotSet = 0,

        /// <summary>
        /// The explicit numbers are kept because stored or serialized values depend on them.
        /// </summary>
        [EnumMember]
        Kinematix = 1,

        [EnumMember]
        NotKinematix = 2,
    }
}

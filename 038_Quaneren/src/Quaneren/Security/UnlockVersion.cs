/*
 * Lists unlock versions, serialized by data contract as "4" and "5".
 */
using System.Runtime.Serialization;

namespace Quaneren.Security
{
    [DataContract]
    public enum UnlockVersion
    {
        /// <summary>
        /// Its numeric value is 0; only serialization writes "4".
        /// </summary>
        [EnumMember(Value = "4")]
        Unlock4 = 0,
        [EnumMember(Value = "5")]
        Unlock5 = 5
    }
}

/*
 * Defines the two placements an adjuster can have, as a data-contract enum serialized by member
 * name. TangentAdjuster always passes Primary to its base class.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Templates.Engine.Exceptions;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Templates.Engine.Controls.Adjusters
{
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum AdjusterPlacement
    {
        [EnumMember]
        Primary,
        [EnumMember]
        Secondary
    }
}

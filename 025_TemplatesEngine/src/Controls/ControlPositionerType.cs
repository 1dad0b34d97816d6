/*
 * Lists the kinds of control a template can carry; controls report their kind through ControlType.
 * Each member is an EnumMember without an explicit value, so it serializes by name, and renaming a
 * member changes its serialized form.
 */
using Quaneren.Core.Geometry;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Exceptions;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Quaneren.Core;
using ValueType = Templates.Engine.Variables.ValueType;
#pragma warning disable 659
#pragma warning disable 660
#pragma warning disable 661
#pragma warning disable 67

namespace Templates.Engine.Controls
{
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum ControlPositionerType
    {
        [EnumMember]
        Angle,
        [EnumMember]
        Horizontal,
        [EnumMember]
        Vertical,
        [EnumMember]
        Distance,
        /// <summary>
        /// TangentAdjuster reports this kind.
        /// </summary>
        [EnumMember]
        Tangent,
        [EnumMember]
        Radius,
        [EnumMember]
        Fillet,
        [EnumMember]
        Point,
        [EnumMember]
        Text,
        [EnumMember]
        Measure,
        [EnumMember]
        Tool,
        [EnumMember]
        Scale,
        [EnumMember]
        Duplicate
    }
}

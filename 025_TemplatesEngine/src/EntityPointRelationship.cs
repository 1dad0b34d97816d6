/*
 * Describes how a template point relates to an entity it maps to, as a data contract serialized by
 * member name.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Exceptions;
using Templates.Engine.Extensions;
using Templates.Engine.IO;
using Templates.Engine.Properties;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using Point2d = Quaneren.Core.Geometry.Point2d;
using Quaneren.Core;
#pragma warning disable 659

namespace Templates.Engine
{
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum EntityPointRelationship
    {
        [EnumMember]
        StartPoint,
        /// <summary>
        /// TangentAdjuster checks for EndPoint to pick the neighbor's EndVector; any other
        /// relationship makes it use the negated StartVector instead.
        /// </summary>
        [EnumMember]
        EndPoint,
        [EnumMember]
        InsertionPoint,
        [EnumMember]
        None,
        [EnumMember]
        InteriorPoint
    }
}

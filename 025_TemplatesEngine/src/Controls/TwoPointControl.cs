/*
 * Abstract base for controls that join two template points: it stores their ids and a drawing
 * offset, alongside the variable name and value held by Control. The fields are readonly, and this
 * overload of With can also take new point ids and a new offset.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Templates.Engine.Controls
{
    /// <summary>
    /// A control between a start and an end template point, drawn at an offset from them.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public abstract class TwoPointControl : Control
    {
        /// <summary>
        /// Saved templates store the data member Name strings rather than the field names, so
        /// renaming a field keeps old files readable but changing a Name does not.
        /// </summary>
        [DataMember(Name = "StartPointId")]
        private readonly Guid _startPointId;

        [DataMember(Name = "EndPointId")]
        private readonly Guid _endPointId;

        [DataMember(Name = "Offset")]
        private readonly double _offset;

        protected TwoPointControl(Guid startId, Guid endId, string variableName, double value, double offset)
            : base(variableName, value)
        {
            _startPointId = startId;
            _endPointId = endId;
            _offset = offset;
        }

        public Guid StartPointId => _startPointId;

        /// <summary>
        /// The point this control positions.
        /// </summary>
        public Guid EndPointId => _endPointId;

        public double Offset => _offset;

        public abstract bool IsPathControl { get; }

        public abstract ControlDirection Direction { get; }

        /// <summary>
        /// Every parameter is optional and nullable.
        /// </summary>
        public abstract TwoPointControl With(string variableName = null, double? value = null, Guid? startId = null, Guid? endId = null, double? offset = null);
    }
}

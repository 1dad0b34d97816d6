using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// The rotation a new copy of the containing pattern starts with: none (Zero), a fixed angle
    /// (Custom, radians in Rotation) or the pattern's own rotation (CurrentRotation).
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [ObfuscationAttribute(Exclude = true)]
    [Serializable]
    public class InitialCopyRotation : PatternConstraint
    {
        /// <summary>
        /// New copies start unrotated.
        /// </summary>
        public static readonly InitialCopyRotation DefaultCopyRotation = new InitialCopyRotation(RotationType.Zero, 0);

        [DataMember(Name = "Type")]
        private readonly RotationType _type;

        [DataMember(Name = "Rotation")]
        private readonly double _rotation;

        public InitialCopyRotation() : this(RotationType.Zero, 0)
        {
        }

        public InitialCopyRotation(RotationType type, double rotation)
        {
            _type = type;
            _rotation = rotation;
        }

        public RotationType Type => _type;

        public double Rotation => _rotation;

        /// <summary>
        /// Gets the rotation a new copy of the pattern starts with.
        /// </summary>
        public static double GetInitialCopyRotation(Core.Pattern pattern)
        {
            var initialCopyRotation = pattern.Constraints?.InitialCopyRotation ?? DefaultCopyRotation;
            switch (initialCopyRotation.Type)
            {
                case RotationType.Custom:
                    return initialCopyRotation.Rotation;
                case RotationType.CurrentRotation:
                    return pattern.Rotation;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Null arguments keep the current values.
        /// </summary>
        public InitialCopyRotation With(RotationType? rotationType = null, double? rotation = null)
        {
            return new InitialCopyRotation(rotationType ?? _type, rotation ?? _rotation);
        }

        public InitialCopyRotation Clone()
        {
            return new InitialCopyRotation(_type, _rotation);
        }
    }
}

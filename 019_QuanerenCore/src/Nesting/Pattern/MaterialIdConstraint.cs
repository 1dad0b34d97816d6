/*
 * An immutable pattern constraint that pairs a material id with a MaterialConstraintType and
 * compares by value over both fields. Equals(object), == and != all end in the typed Equals, and
 * Clone returns an equal but separate instance.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Nesting;
using Constraint = Quaneren.Core.Nesting.Pattern.Constraint;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// The DataMember names, not the field names, set the serialized element names, so renaming the
    /// private fields leaves the format unchanged.
    /// </summary>
    [DataContractAttribute(Namespace = "http://quaneren.com/xml/nesting")]
    [ObfuscationAttribute(Exclude = true)]
    [Serializable]
    public class MaterialIdConstraint : PatternConstraint
    {
        /// <summary>
        /// <para>
        /// The MaterialId to constrain to.  Whether this is an absolute or relative match depends onn the
        /// ConstraintType.
        /// </para>
        /// </summary>
        [DataMember(Name = "MaterialId")]
        private readonly string _materialId;
        public string MaterialId => this._materialId;

        /// <summary>
        /// Specifies whether the constraint is an absolute match (false) or a relative match (true).
        /// </summary>
        [DataMember(Name = "ConstraintType")]
        private readonly MaterialConstraintType _constraintType;
        public MaterialConstraintType ConstraintType => _constraintType;

        /// <summary>
        /// Defaults to an empty id with Loose matching. PatternConstraintContainer uses this as its
        /// default material constraint.
        /// </summary>
        public MaterialIdConstraint() : this("", MaterialConstraintType.Loose)
        {
        }
        public MaterialIdConstraint(string materialId, MaterialConstraintType constraintType)
        {
            this._materialId = materialId;
            _constraintType = constraintType;
        }

        public MaterialIdConstraint(MaterialIdConstraint idConstraint) : this(idConstraint._materialId, idConstraint._constraintType)
        {
        }

        public override bool Equals(object obj)
        {
            MaterialIdConstraint matId = obj as MaterialIdConstraint;
            // An argument that is not a MaterialIdConstraint becomes null here, so == returns
            // false for it.
            return this == matId;
        }

        /// <summary>
        /// other must not be null, since it is dereferenced directly. The == operator screens out
        /// nulls before it calls this.
        /// </summary>
        public bool Equals(MaterialIdConstraint other)
        {
            return MaterialId == other.MaterialId &&
                   ConstraintType == other.ConstraintType;
        }
        public static bool operator ==(MaterialIdConstraint obj1, MaterialIdConstraint obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            if (obj1 is null || obj2 is null)
            {
                return false;
            }
            return obj1.Equals(obj2);
        }

        public static bool operator !=(MaterialIdConstraint ob1, MaterialIdConstraint obj2)
        {
            return !(ob1 == obj2);
        }

        public override int GetHashCode()
        {
            // Equal constraints share both id and type, so their hashes match. MaterialId must be
            // non-null here.
            return MaterialId.GetHashCode() ^ ConstraintType.GetHashCode();
        }

        public MaterialIdConstraint Clone()
        {
            return new MaterialIdConstraint(MaterialId, ConstraintType);
        }
    }
}

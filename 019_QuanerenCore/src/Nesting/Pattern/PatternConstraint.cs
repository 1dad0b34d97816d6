/*
 * Declares an empty PatternConstraint base and a container that holds one quota, one rotation, one
 * material and one initial copy rotation constraint for a pattern. The container cannot be changed
 * from outside. With builds a new container, and Clone clones each constraint. The constructor
 * rejects a null quota, rotation or material and substitutes the default initial copy rotation for
 * null. OnDeserialized restores that same default for data that lacks it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting.Pattern
{
    /// <summary>
    /// <para>
    /// A PatternConstrain specializes a Constraint class and is used to apply constraints to a
    /// Pattern.
    /// </para>
    /// </summary>
    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [ObfuscationAttribute(Exclude = true)]
    [Serializable]
	public class PatternConstraint : Constraint
	{
    }

    [DataContract(Namespace = "http://quaneren.com/xml/nesting")]
    [ObfuscationAttribute(Exclude = true)]
    [Serializable]
    public class PatternConstraintContainer : IExtensibleDataObject
	{
            [DataMember(Name="Quota")]
            private QuotaConstraint _quota;

            [DataMember(Name="Rotation")]
            private RotationConstraint _rotation;

            [DataMember(Name="Material")]
            private MaterialIdConstraint _materialId;

            [DataMember(Name="InitialCopyRotation")]
            private InitialCopyRotation _initialCopyRotation;

		    /// <summary>
		    /// Holds elements that the data contract serializer read but this class does not
		    /// define, so they survive a read and write round trip. NonSerialized keeps it out of
		    /// the Serializable formatter.
		    /// </summary>
		    [NonSerialized]
            private ExtensionDataObject _extensionDataObjectValue;


        /// <summary>
        /// The defaults are a quota of 1 times 1 that is not enforced, full rotation, an empty
        /// Loose material id and the default copy rotation.
        /// </summary>
        public PatternConstraintContainer() : this(new QuotaConstraint(), RotationConstraint.FullRotation, new MaterialIdConstraint(), InitialCopyRotation.DefaultCopyRotation)
        {}

        //the value constraints will maintain their type
		public PatternConstraintContainer(QuotaConstraint quota, RotationConstraint rotation, MaterialIdConstraint materialId, InitialCopyRotation initialCopyRotation = null)
		{
            if (quota == null)
            {
                // With a debugger attached, execution pauses here before the exception is thrown.
                Debugger.Break();
                throw new ArgumentNullException("quota");
            }
            if (rotation == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("rotation");
            }
            if (materialId == null)
            {
                Debugger.Break();
                throw new ArgumentNullException("materialId");
            }
		    if (initialCopyRotation == null)
		        initialCopyRotation = InitialCopyRotation.DefaultCopyRotation;

			_quota = quota;
			_rotation = rotation;
			_materialId = materialId;
		    _initialCopyRotation = initialCopyRotation;
		}
	
		public QuotaConstraint Quota => _quota;
		
		public RotationConstraint Rotation => _rotation;

		public MaterialIdConstraint MaterialId => _materialId;

		public InitialCopyRotation InitialCopyRotation => _initialCopyRotation;

		public ExtensionDataObject ExtensionData { get { return _extensionDataObjectValue; } set { _extensionDataObjectValue = value; } }

        [OnDeserialized]
        public void OnDeserialized(StreamingContext c)
        {
            // The data contract serializer does not run constructors. Data written without an
            // InitialCopyRotation element would otherwise leave this null.
            if (_initialCopyRotation == null)
                _initialCopyRotation = InitialCopyRotation.DefaultCopyRotation;
        }

        public PatternConstraintContainer Clone()
        {
            return new PatternConstraintContainer(this.Quota.Clone(), this.Rotation.Clone(), this.MaterialId.Clone(), this.InitialCopyRotation.Clone());
        }

        public PatternConstraintContainer With(QuotaConstraint quota = null, RotationConstraint rotation = null,
            MaterialIdConstraint materialId = null, InitialCopyRotation initialCopyRotation = null)
        {
            // A null argument keeps the current value, so With cannot clear a constraint.
            // Unchanged constraints are shared by reference with this container, not cloned.
            return new PatternConstraintContainer(quota ?? _quota, rotation ?? _rotation, materialId ?? _materialId,
                initialCopyRotation ?? _initialCopyRotation);
        }
    }
}

using System;

namespace Quaneren.Conversion.Properties {

	[Flags]
	public enum ImplicitUseKindFlags {

		/// <summary>
		/// Marked method can be measured by its name. For example Unit Test frameworks use method name as reference.
		/// </summary>
		Access = 1,
		/// <summary>
		/// A value stored to a marked field or property should be never unused. For example configuration fields.
		/// </summary>
		Assign = 2,
		/// <summary>
		/// A class is instanciated via constructor (e.g. dependency injection). C'tor signature matters.
		/// </summary>
		InstantiatedWithFixedConstructorSignature = 4,
		/// <summary>
		/// A class is instanciated via constructor (e.g. dependency injection). C'tor signature doesn't matter ("params object[]").
		/// </summary>
		InstantiatedNoFixedConstructorSignature = 8,

		/// <summary>
		/// Default combines Access, Assign and fixed-signature instantiation but leaves out
		/// InstantiatedNoFixedConstructorSignature, so code built through varying constructors
		/// needs that flag named explicitly.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature
	}

	[Flags]
	public enum ImplicitUseTargetFlags {

		/// <summary>
		/// Default can refer to Itself before its declaration because enum members may reference
		/// each other in any order; both hold 1.
		/// </summary>
		Default = Itself,
		Itself = 1,
		Members = 2,

		WithMembers = Itself | Members

	}
}

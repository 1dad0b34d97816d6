/*
 * Keeps a product quantity as an int in the inherited _value and reads it back as an integer
 * Multiplier. With returns a new quantity that copies any value it is not given.
 */
using Quaneren.Core.Serialization;
using Workflow.Data.Product.Properties;

namespace Workflow.Data.Product.Properties
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public partial class WorkflowProductQuantity : WorkflowRequiredProductProperty
	{
		public WorkflowProductQuantity() :
			base(Workflow.Properties.Resources.CsvQuantity, "", "")
		{
			// This replaces the empty string just given to the base, so a new quantity starts at
			// 1.
			this._value = 1;
		}

		public WorkflowProductQuantity(int value, string column) :
			base(Workflow.Properties.Resources.CsvQuantity, value.ToString(), column)
		{
			this._value = value;
		}

		public int Multiplier
		{
			get
			{
				if (this.Value != null)
				{
					int value;
					// Works through the text form, so a boxed 5 gives 5; text that fails to parse
					// leaves value at 0.
					int.TryParse(this.Value.ToString(), out value);
					return value;
				}
				else
				{
					return 0;
				}
			}
		}

		public WorkflowProductQuantity With(int? value, string column = null)
		{
			// q.With(3) keeps q's column and sets the quantity to 3, while q.With(null) copies q's
			// current Multiplier.
			return new WorkflowProductQuantity(value ?? this.Multiplier, column ?? this.Column);
		}
	}
}

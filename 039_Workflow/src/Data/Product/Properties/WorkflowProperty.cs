using Workflow.Data.Product.Properties;
using Workflow.Properties;

namespace Workflow.Data.Product.Properties
{
	/// <summary>
	/// <see cref="WorkflowProperty"/> is customizable data that belongs to an Product.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public abstract class WorkflowProperty
	{
		#region Constructor

		/// <summary>
		/// Column and value are stored exactly as given. The name comes from each subclass and is
		/// never changed afterwards.
		/// </summary>
		protected WorkflowProperty(string name, object value, string column, bool readFromOrder)
		{
			this._value = value;
			this._column = column;
			this._name = name;
			this._readFromOrder = readFromOrder;
		}
		#endregion


		#region Properties

		public string Name
		{
			get { return _name; }
		}

		public string Column
		{
			get { return _column; }
		}

		public object Value
		{
			get { return _value; }
		}

		public bool ReadFromOrder
		{
			get { return _readFromOrder; }
		}
		#endregion

		#region Fields
		private readonly string _name;

		//the name of the column that holds the values in the CSV file
		protected readonly string _column; 
		/// <summary>
		/// Not readonly, unlike the other fields, so a subclass constructor can replace the value
		/// after the base constructor has set it.
		/// </summary>
		protected object _value;
		private readonly bool _readFromOrder;
		#endregion


		public abstract bool Locked { get; }

		public abstract string GetNickname();
	}
}

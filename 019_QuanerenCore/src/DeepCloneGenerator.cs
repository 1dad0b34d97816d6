using System;

namespace Quaneren.Core
{
	/// <summary>
	/// Must call Generator.Reset ( ) after each deep clone completes.
	/// </summary>
	public class DeepCloneGenerator
	{
		private readonly string _name;
		private int _index;

		public DeepCloneGenerator(string name)
		{
			if (String.IsNullOrWhiteSpace(name))
			{
				// Whitespace-only names are rejected as well as null and empty ones.
				throw new NullReferenceException("Name can't be null or empty.");
			}

			_name = name;
		}

		/// <summary>
		/// Must be called after each deep clone completes.
		/// </summary>
		public void Reset()
		{
			_index = 0;
		}

		/// <summary>
		/// Each call consumes an index, so "Part" gives "Part0", then "Part1", until Reset.
		/// </summary>
		public string Next(String format = "{0}{1}")
		{
			return string.Format(format, _name, _index++);
		}
	}
}

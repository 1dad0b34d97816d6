using System.Globalization;

namespace Quaneren.Conversion.Psxml
{
	/// <summary>
	/// Project-wide values taken from the ui:userdata entries of a project file. The material
	/// reader falls back on them where a material leaves its spacing out; the material length is
	/// the one the import was started with unless an entry gives another.
	/// </summary>
	public class ProjectGlobalUserData
	{
		#region Construction
		public ProjectGlobalUserData(double materialLength)
		{
			MaterialLength = materialLength;
		}
		#endregion

		#region Properties
		public double MaterialLength { get; private set; }

		public bool HasInterCopySpacing { get; private set; }

		public double InterCopySpacing { get; private set; }

		public bool HasEdgeSpacing { get; private set; }

		public double EdgeSpacing { get; private set; }
		#endregion

		#region Methods
		/// <summary>
		/// Takes one user data entry. Entries with other names, and values that are not numbers,
		/// are left alone.
		/// </summary>
		public void SetGlobalSettings(string key, string value)
		{
			double number;
			if (!double.TryParse(value?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return;

			switch (key)
			{
				case "MaterialLength":
					if (number > 0.0)
						MaterialLength = number;
					break;
				case "InterCopySpacing":
					InterCopySpacing = number;
					HasInterCopySpacing = true;
					break;
				case "EdgeSpacing":
					EdgeSpacing = number;
					HasEdgeSpacing = true;
					break;
			}
		}
		#endregion
	}
}

/*
 * Builds a part library from a CSV file whose first column is a colon-separated group path ending
 * in the part name. Only rows with exactly 11 fields and a non-blank description become parts, and
 * missing groups are created along the way.
 */
using Quaneren.Core.Entities.Parts;
using Microsoft.VisualBasic.FileIO;
using System.Linq;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Core;

namespace Quaneren.PartLibrary.Testing
{
	public static class RandomCsvConverter
	{
		public static Core.Entities.Parts.Library CreateLibraryFromCsvFile(string fileName)
		{
			var library = new Core.Entities.Parts.Library();

			// Empties the root so the library holds only the groups read from the file.
			library.Root.Groups.Clear();

			using (var parser = new TextFieldParser(fileName))
			{
				parser.SetDelimiters(",");
				// Skips the header row.
				parser.ReadFields();

				while (!parser.EndOfData)
				{
					var fields = parser.ReadFields();
					if ((fields.Length == 11) && !string.IsNullOrWhiteSpace(fields[1]))
					{
						var path = fields[0].Split(':');
						var name = path.Last();

						var description = fields[1];
						var partType = fields[2];

						// "each (ea)" gives Each with Inches; "Yard (yd)" gives Length with Yards;
						// any other text gives Length with Inches.
						var units = fields[3] == "each (ea)" ? PartUnitOfMeasure.Each : PartUnitOfMeasure.Length;

						var lengthUnits = fields[3] == "Yard (yd)"
						                  ? LengthUnits.Yards
						                  : LengthUnits.Inches;

						var partSpeed = fields[4];

						// A price that does not parse becomes 0.0.
						var price = fields[5].IsDouble() ? fields[5].AsDouble() : 0.0;

						var partGroup = fields[6];
						var manufacturer = fields[7];
						var partNumber = fields[8];
						var partRoute = fields[9];
						var notes = fields[10];

						var template = new PartTemplate(name, description, price, partGroup, notes, units, lengthUnits, null, PartElementTypeConstraint.All, false, 0.0);

						var g = library.Root;

						// For "Pipe:Steel:Elbow" this walks or creates Pipe, then Steel beneath
						// it, and adds Elbow there; a path with no colon puts the part straight in
						// the root.
						foreach (var groupName in path.Take(path.Length - 1))
						{
							var childGroup = g.Groups.FirstOrDefault(group => group.Name == groupName);
							if (childGroup == null)
							{
								var parent = g;
								childGroup = new PartGroup(groupName, parent);
								parent.Groups.Add(childGroup);
								g = childGroup;
							}
							else
							{
								g = childGroup;
							}
						}

						g.AddPart(template);
					}
				}
			}

			return library;
		}
	}
}

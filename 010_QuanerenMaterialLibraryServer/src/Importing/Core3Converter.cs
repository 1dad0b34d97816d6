/*
 * Converts a legacy .pat material library, read through CArchive, into the current library archive
 * format in memory. Convert reads a group count, then each group's name and materials, and builds
 * a Library from them. It saves the library to a new MemoryStream and rewinds it. Each material
 * becomes a roll template whose pattern is picked by a numeric type code.
 */
using System;
using System.IO;
using System.Windows.Media;
using Quaneren.Conversion.Pat;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using HSLColor = Quaneren.Core.HSLColor;

namespace Quaneren.MaterialLibrary.Server.Importing
{
	public static class Core3Converter
	{
		#region Constants

		private const int SolidPattern = 0;
		private const int VerticalStripePattern = 1;
		private const int HorizontalStripePattern = 2;
		private const int PlaidPattern = 3;

		#endregion

		#region Private Methods

		private static MaterialTemplate ReadMaterial(CArchive archive)
		{
			// MaterialId	
			var name = archive.ReadCString();

			var width = archive.ReadDouble();
			var height = archive.ReadDouble();
			var depth = archive.ReadDouble();
			archive.ReadDouble();

			// The color value is formatted as hex for the converter; if the conversion yields
			// null, white is used.
			var bgColor = (Color?)ColorConverter.ConvertFromString($"#{archive.ReadUInt32():X6}") ?? Colors.White;

			archive.ReadInt32();

			// No power tables in the library for now.
			if (archive.ReadInt32() != 0)
			{
				throw new FileFormatException(Quaneren.Common.UI.Properties.Resources.MaterialLibraryShouldNotHaveTables);
			}

			archive.ReadInt16();

			var type = archive.ReadInt32();
			archive.ReadInt32();

			var shiftX = archive.ReadPSXMLDouble();

			var shiftY = archive.ReadPSXMLDouble();
			var yIn = archive.ReadPSXMLDouble();
			var shiftYOut = archive.ReadPSXMLDouble();
			archive.ReadDouble();

			// Default gap, kept unless a horizontal stripe record has a shiftY larger than its
			// shiftYOut.
			var gapY = 0.375;

			MaterialPattern pattern;
			switch (type)
			{
				case SolidPattern:
					pattern = new SolidMaterialPattern(depth);
					break;
				case VerticalStripePattern:
					pattern = new VerticalStripeMaterialPattern(depth, shiftX, yIn);
					break;
				case HorizontalStripePattern:
					// The gap is the difference of the two values: shiftY 1.0 and shiftYOut 0.75
					// give a gap of 0.25.
					if (shiftY > shiftYOut)
					{
						gapY = shiftY - shiftYOut;
					}

					if (shiftYOut <= 0)
					{
						throw new FileFormatException(Quaneren.Common.UI.Properties.Resources.DeltaYCannotBeZero);
					}
					// The stripe count is depth divided by shiftYOut, truncated: depth 10 and
					// shiftYOut 3 give 3 stripes. The check above keeps the divisor positive.
					var stripeCount = (int) (depth / shiftYOut);
					pattern = new SingleStripeMaterialPattern(depth, gapY, stripeCount);
					break;
				case PlaidPattern:
					if (shiftYOut <= 0)
					{
						throw new FileFormatException(Quaneren.Common.UI.Properties.Resources.DeltaYCannotBeZero);
					}
					pattern = new PlaidMaterialPattern(depth, shiftY, shiftYOut, shiftX, yIn);
					break;
				// Unknown type codes fall back to a solid pattern rather than failing.
				default:
					pattern = new SolidMaterialPattern(depth);
					break;
			}

			// The name serves as both material id and display name. The record's height and width
			// fill the two positive values in that order, and the other settings are fixed.
			return new RollTemplate(name,
				new NonnegativeDouble(0.125, 0.00001),
				new NonnegativeDouble(0, 0.00001),
				new PositiveDouble(height),
				new PositiveDouble(width),
				pattern,
				name,
				HSLColor.FromMediaColor(bgColor),
				0,
				MaterialUnit.LinearYards,
				PowerLevelSettings.Default,
				false);
		}

		/// <summary>
		/// Every group is added directly under the root. A blank group name throws
		/// FileFormatException, which Convert turns into a null result.
		/// </summary>
		private static void ReadGroups(CArchive archive, Library library)
		{
			var groupCount = archive.ReadInt32();
			for (var group = 1; group <= groupCount; group++)
			{
				var groupName = archive.ReadCString();
				if (string.IsNullOrWhiteSpace(groupName))
				{
					throw new FileFormatException("Invalid material group name.");
				}
				var materialGroup = library.Root.AddGroup(groupName);

				var materialCount = archive.ReadInt32();
				for (var material = 0; material < materialCount; material++)
				{
					materialGroup.AddMaterial(ReadMaterial(archive));
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the converted archive positioned at its start, or null when any read or save
		/// throws, since every exception is caught here.
		/// </summary>
		public static MemoryStream Convert(Stream stream)
		{
			try
			{
				// .pat file extension only
				var archive = new CArchive(stream);

				var library = new Library();

				ReadGroups(archive, library);

				var outputStream = new MemoryStream();
				MaterialLibraryArchiveManager.Save(outputStream, library);
				outputStream.Seek(0, SeekOrigin.Begin);
				return outputStream;
			}
			catch (Exception)
			{
				
			}
			return null;
		}

		#endregion
	}
}

/*
 * Holds a material's patterns twice: once as one full list, and once grouped under string section
 * keys.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using System.Collections.Generic;
namespace Quaneren.Conversion.Pan
{
	internal struct MaterialContent
	{
		public List<PanPattern> AllPatterns;

		public Dictionary<string, List<PanPattern>> SectionPatterns;
	}
}

/*
 * Builds the in-memory material and nest model from psxml material elements. Read calls
 * ReadMaterials, which turns each material element into a RollTemplate from its scalar settings,
 * name, color and pattern. That template is then checked against the material group and against
 * ids already read, and ReadNest is called for each table child, using ReadCopy and ReadFlaw.
 * Tables with neither copies nor flaws are dropped, so Read afterwards gives every material left
 * without nests an empty default nest. All element access goes through the DomReader, the typed
 * readers built on it, and the namespace manager that resolves the p prefix in every XPath query.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Conversion.Psxml
{
	public class MaterialNestRead
	{
		#region Construction
		/// <summary>
		/// All four typed readers wrap this same DomReader instance, and the namespace manager must
		/// map the p prefix used by every SelectNodes and SelectSingleNode call below.
		/// </summary>
		public MaterialNestRead(DomReader domReader, XmlNamespaceManager nameSpaceMgr)
		{
			_namespaceManager = nameSpaceMgr;
			_domReader = domReader;

			_strReader = new PsxmlStringReader(_domReader);
			_colorReader = new PsxmlColorReader(_domReader);
			_scalarReader = new PsxmlScalarReader(_domReader);
			_vectorReader = new PsxmlVectorReader(_domReader);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns the group's own MaterialId when the name matches a library material, the name
		/// unchanged when it does not, and "Default_Id" for a null or blank name.
		/// </summary>
		private static string GetMaterialId(MaterialGroup rootGroup, string materialId)
		{
			if (!string.IsNullOrWhiteSpace(materialId))
			{
				MaterialTemplate existing = rootGroup.GetMaterial(materialId);
				if (existing != null)
				{
					return existing.MaterialId;
				}

				return materialId;
			}
			return "Default_Id";
		}

		/// <summary>
		/// The selector runs only when the group holds this MaterialId, the library template
		/// differs from the one read, and a selector is given. It receives the read template, a
		/// clone of the library one and the remaining count, and its result must be a RollTemplate.
		/// In every other case the read template is returned as is.
		/// </summary>
		private static RollTemplate GetMaterialTemplate(RollTemplate currentTemplate, int remaining, MaterialGroup rootGroup, MaterialTemplateSelector materialSelector = null)
		{
			MaterialTemplate existing = rootGroup.GetMaterial(currentTemplate.MaterialId);
			if (existing != null && !currentTemplate.Equals(existing) && materialSelector != null) 
			{
				var template = (RollTemplate)materialSelector.Invoke(currentTemplate, existing.Clone(), remaining);
				materialSelector.GetMethodInfo();
				return template;
            }
			return currentTemplate;
		}

		/// <summary>
		/// Same lookup as GetMaterialId but yields the library FriendlyName; an unmatched name
		/// becomes its own friendly name.
		/// </summary>
		private static string GetFriendlyName(MaterialGroup rootGroup, string materialId)
		{
			if (!string.IsNullOrWhiteSpace(materialId))
			{
				MaterialTemplate existing = rootGroup.GetMaterial(materialId);
				if (existing != null)
				{
					return existing.FriendlyName;
				}

				return materialId;
			}
			return "Default_Id";
		}

		/// <summary>
		/// Reads the material nodes of a manifest file and ensures that every material has at least one nest
		/// </summary>
		public MaterialNestInfo Read(XmlNodeList materials, ProjectGlobalUserData globalUserData, Dictionary<string, Pattern> patternDictionary, MaterialGroup rootGroup,
			MaterialTemplateSelector materialTemplateSelector = null)
		{

			// ReadMaterials can return materials with no nests, because ReadNest drops tables
			// without copies or flaws; the branches below fill those gaps with an empty nest.
			List<PsxmlMaterialFormatList> result = ReadMaterials(materials, globalUserData, patternDictionary, rootGroup, materialTemplateSelector);

			// Ensures that manifest has a default nest if none is present
			if (!result.Any())
			{
				// With no material elements at all, the library default template is used with one
				// empty nest as long as the global material length.
				var materialTemplate = (RollTemplate)Library.GetDefaultMaterialTemplate();
				var defaultNest = new Nest(new RollInstance(materialTemplate, new PositiveDouble(globalUserData.MaterialLength), new FlawCollection()),
					new List<Copy>(), Properties.Resources.Default);
				result.Add(new PsxmlMaterialFormatList(materialTemplate, defaultNest));
			}
			else
			{
				foreach (PsxmlMaterialFormatList list in result)
				{
					if (!list.Any())
					{
						var defaultNest = new Nest(new RollInstance(list.MaterialTemplate, new PositiveDouble(globalUserData.MaterialLength), new FlawCollection()),
							new List<Copy>(), Properties.Resources.Default);
						list.Add(defaultNest);
					}
				}
			}

			return new MaterialNestInfo(result);
		}

		private List<PsxmlMaterialFormatList> ReadMaterials(XmlNodeList designInfos, ProjectGlobalUserData globalUserData, Dictionary<string, Pattern> patternDictionary, MaterialGroup rootGroup, MaterialTemplateSelector materialTemplateSelector = null)
		{
			// default material template
			var defaultTemplate = (RollTemplate)Library.GetDefaultMaterialTemplate();
			var materialFormatList = new List<PsxmlMaterialFormatList>();
			foreach (XmlElement eleDesignInfo in designInfos)
			{
				// Defaults match names by position: width 60, cut 35, plot 40, text 30; NaN marks
				// both spacings as absent so they can fall back below.
				double[] values = {60.0, 35.0, 40.0, 30.0, double.NaN, double.NaN};
				string[] names = {"width", "CutSpeed", "PlotSpeed", "TextSpeed", "CopySpacing", "EdgeSpacing"};
				_scalarReader.GetNamedOrDefaultChildren(eleDesignInfo, ref values, names);

				double materialWidth = values[0];
				double cutSpeedDefault = values[1];
				double plotSpeedDefault = values[2];
				double copySpacingDefault = values[4];
				// A missing CopySpacing takes the project's inter-copy spacing when set, otherwise
				// the default template's; with no tag and HasInterCopySpacing false the result is
				// defaultTemplate.CopySpacing.
				if (double.IsNaN(copySpacingDefault))
				{
					copySpacingDefault = globalUserData.HasInterCopySpacing ? globalUserData.InterCopySpacing : defaultTemplate.CopySpacing;
				}
				double edgeSpacingDefault = values[5];
				if (double.IsNaN(edgeSpacingDefault))
				{
					edgeSpacingDefault = globalUserData.HasEdgeSpacing ? globalUserData.EdgeSpacing : defaultTemplate.EdgeSpacing;
				}

				// Stored positions are relative to the far edge: copies with negative Y and all
				// flaws are shifted by the material width, so on 60-wide material a copy at (10,
				// -20) becomes (10, 40).
				var copyOffset = new Point2d(0, materialWidth);

				string name = "";
				// A name is resolved against the group only when the reader reports one; otherwise
				// it stays empty and its friendly name later becomes Default_Id.
				if (_strReader.GetNamedOrDefaultChild(eleDesignInfo, ref name, "name"))
				{
					name = GetMaterialId(rootGroup, name);
				}

				var values1 = HSLColor.White;
				_colorReader.GetFirstChild(eleDesignInfo, ref values1);

				MaterialPattern materialPattern = null;
				// A matpat with no type attribute, an unknown type, or too few values leaves
				// materialPattern null, and a solid pattern is used below.
				XmlElement eleMatPat = eleDesignInfo.SelectSingleNode("p:matpat", _namespaceManager) as XmlElement;
				XmlAttribute typeAttr = eleMatPat != null ? eleMatPat.Attributes["type"] : null;
				if (typeAttr != null)
				{
					switch (typeAttr.Value)
					{
						case "horz": // visually horizontal
							// Horizontal patterns are tried in order: five alternate_stripe_values
							// give an alternating stripe, otherwise two ps9values give a single
							// stripe, otherwise the matpat's own first two values go through
							// FromPsxmlValues.
							XmlElement eleAlternateStripeValues = eleMatPat.SelectSingleNode("p:alternate_stripe_values", _namespaceManager) as XmlElement;
							if (eleAlternateStripeValues != null)
							{
								var alternateStripeValues = new List<double>();
								_scalarReader.GetChildren(eleAlternateStripeValues, alternateStripeValues);

								if (alternateStripeValues.Count >= 5)
								{
									// Repeat count and offset preference arrive as doubles and are
									// truncated by the int casts, so 3.0 becomes 3 repeats.
									materialPattern = new AlternatingStripeMaterialPattern(materialWidth, alternateStripeValues[0], (int) alternateStripeValues[1],
										alternateStripeValues[2], alternateStripeValues[3],
										(StripeOffsetPreference) (int) alternateStripeValues[4]);
								}
							}

							if (materialPattern == null)
							{
								XmlElement elePS9 = eleMatPat.SelectSingleNode("p:ps9values", _namespaceManager) as XmlElement;
								if (elePS9 != null)
								{
									var ps9values = new List<double>();
									_scalarReader.GetChildren(elePS9, ps9values);
									if (ps9values.Count >= 2)
									{
										materialPattern = new SingleStripeMaterialPattern(materialWidth, ps9values[0], (int) ps9values[1]);
									}
								}
							}

							if (materialPattern != null)
							{
								break;
							}

							var matpattValues = new List<double>();
							_scalarReader.GetChildren(eleMatPat, matpattValues);
							if (matpattValues.Count >= 2)
							{
								materialPattern = SingleStripeMaterialPattern.FromPsxmlValues(materialWidth, matpattValues[0], matpattValues[1]);
							}
							break;
						case "vert": // visually vertical
							var vertValues = new List<double>();
							_scalarReader.GetChildren(eleMatPat, vertValues);
							if (vertValues.Count >= 2)
							{
								materialPattern = new VerticalStripeMaterialPattern(materialWidth, vertValues[0], vertValues[1]);
							}
							break;
						case "plaid": // visually stairstep
							var vectorValues = new List<Point2d>();
							_vectorReader.GetChildren(eleMatPat, vectorValues);
							if (vectorValues.Count >= 2)
							{
								// The first vector holds the two offsets and the second the two
								// repeat widths; both X components are passed before both Y
								// components.
								materialPattern = new PlaidMaterialPattern(materialWidth, vectorValues[0].X, vectorValues[1].X, vectorValues[0].Y, vectorValues[1].Y);
							}
							break;
					}
				}

				if (materialPattern == null)
				{
					materialPattern = new SolidMaterialPattern(materialWidth);
				}

				// Spacings are wrapped as nonnegative and speeds as positive values; the unit is
				// fixed to linear yards and power levels to the default settings.
				var materialTemplate = new RollTemplate(name, new NonnegativeDouble(copySpacingDefault, 1e-05), new NonnegativeDouble(edgeSpacingDefault, 1e-05),
					new PositiveDouble(cutSpeedDefault), new PositiveDouble(plotSpeedDefault), materialPattern, GetFriendlyName(rootGroup, name), values1, 0, 
					MaterialUnit.LinearYards, PowerLevelSettings.Default, false);
				// A remaining count of 1 is passed to the selector for each material.
				materialTemplate = GetMaterialTemplate(materialTemplate, 1, rootGroup, materialTemplateSelector);

				// The first material keeps its id; each later one is checked against ids already
				// in the list and renamed when GetUniqueId returns a different id.
				if (materialFormatList.Any())
				{
					string uniqueId = MaterialTemplate.GetUniqueId(materialFormatList, materialTemplate.MaterialId, x => x.MaterialTemplate.MaterialId);
					if (uniqueId != materialTemplate.MaterialId)
					{
						materialTemplate = (RollTemplate) materialTemplate.WithMaterialId(uniqueId);
					}
				}

				XmlNodeList tables = eleDesignInfo.SelectNodes("p:table", _namespaceManager);
				var nests = new List<Nest>();
				// there are no table nodes in a pkg file, so null is valid. an empty packing would have an empty list in the tpkg file
				// Read TABLE node
				if (tables != null)
				{
					foreach (XmlElement eleTable in tables)
					{
						// The global MaterialLength is handed in as the lower bound for each
						// nest's length; tables that come back null are skipped.
						Nest nest = ReadNest(eleTable, copyOffset, globalUserData.MaterialLength, materialTemplate, patternDictionary);
						if (nest != null)
						{
							nests.Add(nest);
						}
					}
				}

				var format = new PsxmlMaterialFormatList(materialTemplate, nests);
				materialFormatList.Add(format);
			}

			return materialFormatList;
		}

		/// <summary>
		/// Reports a material as empty when it has no table children or none of its tables has a
		/// copy or flaw, the same condition under which ReadNest returns null for every table.
		/// </summary>
		private bool IsEmpty(XmlElement material)
		{
			XmlNodeList tableNodes = material.SelectNodes("p:table", _namespaceManager);
			if (tableNodes == null || tableNodes.Count == 0)
			{
				return true;
			}

			foreach (XmlElement eleTable in tableNodes)
			{
				XmlNodeList copyNodes = eleTable.SelectNodes("p:copy", _namespaceManager);
				XmlNodeList flawNodes = eleTable.SelectNodes("p:flaw", _namespaceManager);

				if (copyNodes != null && copyNodes.Count > 0)
				{
					return false;
				}
				if (flawNodes != null && flawNodes.Count > 0)
				{
					return false;
				}
			}

			return true;
		}

		private Nest ReadNest(XmlElement tableNode, Point2d copyOffset, double plotterTableLength, MaterialTemplate materialTemplate, Dictionary<string, Pattern> patternDictionary)
		{
			string tableName = "";
			_strReader.GetNamedOrDefaultChild(tableNode, ref tableName, "name");
			// A missing length attribute parses as 0.0, and the invariant culture keeps the
			// decimal point independent of the machine locale.
			double tableLength = double.Parse(_domReader.GetAttribute(tableNode, "length", "0.0"), NumberStyles.Float, CultureInfo.InvariantCulture);

			// Copies
			XmlNodeList copyNodes = tableNode.SelectNodes("p:copy", _namespaceManager);
			var copies = new List<Copy>();
			if (copyNodes != null)
			{
				foreach (XmlElement eleCopy in copyNodes)
				{
					Copy copy = ReadCopy(eleCopy, copyOffset, patternDictionary);
					if (copy != (Copy) null)
					{
						copies.Add(copy);
					}
				}
			}

			// Flaws
			XmlNodeList flawNodes = tableNode.SelectNodes("p:flaw", _namespaceManager);
			var flaws = new List<Flaw>();
			if (flawNodes != null)
			{
				foreach (XmlElement eleFlaw in flawNodes)
				{
					Flaw flaw = ReadFlaw(eleFlaw, copyOffset);
					if (flaw != null)
					{
						flaws.Add(flaw);
					}
				}
			}

			// The materialLength takes precedence over the tableLength so that nest materialLength is always >= template_materialLength
			//
			// Using the .pkg tableLength as the materialLength makes scrap in the first position work properly

			if (!copies.Any() && !flaws.Any())
			{
				return null;
			}

			// The longer length wins: table length 120 with plotter length 100 gives 120, while a
			// missing table length of 0 gives 100.
			var materialLength = tableLength > plotterTableLength ? new PositiveDouble(tableLength) : new PositiveDouble(plotterTableLength);

			return new Nest(new RollInstance(materialTemplate, materialLength, flaws), copies, tableName);
		}

		private Flaw ReadFlaw(XmlElement eleFlaw, Point2d copyOffset)
		{
			// POINT (pos)
			var pos = Point2d.Zero;

			var size = new Point2d(1, 1);

			var vectorValues = new List<Point2d>();
			var vectorNames = new List<string>();
			_vectorReader.GetChildren(eleFlaw, vectorValues, vectorNames);
			// A vector named pos wins; otherwise the first vector is the position only when it is
			// unnamed. Likewise delta or an unnamed second vector gives the size, which defaults
			// to 1 by 1.
			var index = vectorNames.IndexOf("pos");
			if (index != -1)
			{
				pos = vectorValues[index];
			}
			else if (vectorValues.Count > 0 && string.IsNullOrEmpty(vectorNames[0]))
			{
				pos = vectorValues[0];
			}
			index = vectorNames.IndexOf("delta");
			if (index != -1)
			{
				size = vectorValues[index];
			}
			else if (vectorValues.Count > 1 && string.IsNullOrEmpty(vectorNames[1]))
			{
				size = vectorValues[1];
			}

			// ROTATION
			double rotation = 0;
			_scalarReader.GetNamedOrDefaultChild(eleFlaw, ref rotation, "rot");
			// The C# remainder keeps the sign of the angle, so 7 radians becomes about 0.717 and
			// -7 about -0.717.
			rotation %= 2 * Math.PI;


			// position copy pattern info
			pos += copyOffset;

			// Flaws are always shifted by the copy offset, whatever their Y; size.Y is passed
			// before size.X.
			return new RectangularFlaw(pos, new PositiveDouble(size.Y), new PositiveDouble(size.X), rotation);
		}

		private Copy ReadCopy(XmlElement eleCopy, Point2d copyOffset, Dictionary<string, Pattern> patternDictionary)
		{
			// The l attribute holds the pattern key; a missing or unknown key logs an error on the
			// element and returns null, which ReadNest skips.
			string patternLink = _domReader.GetAttribute(eleCopy, "l");
			if (string.IsNullOrWhiteSpace(patternLink))
			{
				_domReader.LogError(eleCopy, "<" + eleCopy.Name + "/>", "Missing link.");
				return null;
			}
			if (!patternDictionary.ContainsKey(patternLink))
			{
				_domReader.LogError(eleCopy, "<" + eleCopy.Name + "/>", "Pattern \"{0}\" not found.", patternLink);
				return null;
			}

			// Should never be null since the reference exists in the dictionary
			Pattern pattern = patternDictionary[patternLink];
			
			var pos = Point2d.Zero;
			_vectorReader.GetNamedOrDefaultChild(eleCopy, ref pos, "pos");

			double rotation = 0;
			_scalarReader.GetNamedOrDefaultChild(eleCopy, ref rotation, "rot");

			bool hFlip = _domReader.GetBoolAttribute(eleCopy, "HFlip", false);
			bool vFlip = _domReader.GetBoolAttribute(eleCopy, "VFlip", false);

			// VFlip maps to Axis.X and HFlip to Axis.Y, the same mapping WriteCopy uses in
			// reverse.
			Axis flip = 0;
			if (vFlip)
			{
				flip |= Axis.X;
			}
			if (hFlip)
			{
				flip |= Axis.Y;
			}

			// Only negative Y positions are taken as relative to the far edge and shifted; zero or
			// positive ones are kept as stored.
			if (pos.Y < 0)
			{
				pos += copyOffset;
			}

			// generate desing data
			return new Copy(pattern, pos, rotation, flip);
		}
		#endregion

		#region Member Data
		private readonly XmlNamespaceManager _namespaceManager;

		private readonly DomReader _domReader;
		private readonly PsxmlStringReader _strReader;
		private readonly PsxmlVectorReader _vectorReader;
		private readonly PsxmlColorReader _colorReader;
		private readonly PsxmlScalarReader _scalarReader;
		#endregion
	}
}

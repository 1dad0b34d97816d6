/*
 * Serializes a MaterialNestInfo back into psxml material elements, the form MaterialNestRead
 * parses. Write converts the info with ConvertToPsxmlFriendlyFormat and calls WriteMaterial for
 * each material. WriteMaterial writes the scalar settings, name, color and a matpat element for
 * stripe, vertical or plaid patterns, then one table per nest through WriteNest, WriteCopy and
 * WriteFlaw. Positions are written minus a copy offset of (0, width), the reverse of the shift the
 * reader applies. Default copy and edge spacing are taken from the library default template once,
 * at construction.
 */
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;
using Quaneren.Core.Nesting.Pattern;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Conversion.Psxml
{
	public class MaterialNestWrite
	{
		#region Construction
		public MaterialNestWrite(DomWriter domWriter, XmlNamespaceManager nameSpaceMgr)
		{
			_nameSpaceManager = nameSpaceMgr;
			_domWriter = domWriter;

			_strWriter = new PsxmlStringWriter(_domWriter);
			_vectorWriter = new PsxmlVectorWriter(_domWriter);
			_colorWriter = new PsxmlColorWriter(_domWriter);
			_scalarWriter = new PsxmlScalarWriter(_domWriter);

			var defaultMaterialTemplate = (RollTemplate)Library.GetDefaultMaterialTemplate();
			_defaultCopySpacing = defaultMaterialTemplate.CopySpacing;
			_defaultEdgeSpacing = defaultMaterialTemplate.EdgeSpacing;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each list from ConvertToPsxmlFriendlyFormat becomes one material element under parent,
		/// in the order returned.
		/// </summary>
		public void Write(XmlElement parent, MaterialNestInfo materialNestInfo, Dictionary<Pattern, string> patternDictionary)
		{
			foreach (PsxmlMaterialFormatList list in materialNestInfo.ConvertToPsxmlFriendlyFormat())
			{
				WriteMaterial(parent, list, patternDictionary);
			}
		}

		private void WriteMaterial(XmlElement parent, PsxmlMaterialFormatList mat, Dictionary<Pattern, string> patternDictionary)
		{
			XmlElement materialNode = _domWriter.AddPsxmlTag(parent, "material");

			var material = mat.MaterialTemplate;
			// Width is taken from the first nest, so each list needs at least one nest or the
			// indexer fails.
			double width = mat[0].Width;

			// The values, defaults and names arrays are matched by position; the fourth slot,
			// TextSpeed, is written from MaxPlotSpeed.
			double[] doubles = {
				width,
				material.MaxCutSpeed,
				material.MaxPlotSpeed,
				material.MaxPlotSpeed,
				material.CopySpacing,
				material.EdgeSpacing
			};
			double[] defaults = {
				60.0,	//MaterialProperty.Width
                35.0,	//MaterialProperty.CutSpeed
                40.0,	//MaterialProperty.PlotSpeed
                30.0,	//MaterialProperty.TextSpeed
                _defaultCopySpacing,	//MaterialProperty.CopySpacing
				_defaultEdgeSpacing		//MaterialProperty.EdgeSpacing
			};
			string[] names = { 
				"width", 
				"CutSpeed", 
				"PlotSpeed", 
				"TextSpeed", 
				"CopySpacing",
				"EdgeSpacing"
			};
			_scalarWriter.AddDataTags(materialNode, doubles, defaults, names);
			var copyOffset = new Point2d(0, width);

			string name = CleanString(material.MaterialId);
			_strWriter.AddDataTagWithDefault(materialNode, name, "", "name");

			var defaultColor = HSLColor.White;
			_colorWriter.AddDataTagWithDefault(materialNode, material.Color, defaultColor);

			// MaterialPatterns
			var arrayPattern = material.Pattern as SingleStripeMaterialPattern;
			// Pattern types are checked in this order; a pattern of none of the four types writes
			// no matpat, which the reader turns back into a solid pattern.
			if (arrayPattern != null)
			{
				XmlElement eleMatPat = _domWriter.AddPsxmlTag(materialNode, "matpat");
				_domWriter.AddAttribute(eleMatPat, "type", "horz");
				// PARAMETER
				// Offset must be positive
				_scalarWriter.AddArray(eleMatPat, new double[] { arrayPattern.Offset, arrayPattern.RepeatWidth });
				// The horz matpat carries offset and repeat width, and this ps9values child
				// carries the selvage and repeat count that the reader's single-stripe branch
				// looks for.
				XmlElement eleArrayValues = _domWriter.AddPsxmlTag(eleMatPat, "ps9values");
				_scalarWriter.AddArray(eleArrayValues, new[] { arrayPattern.Selvage, (double)arrayPattern.NumberOfRepeats });
			}
			else
			{
				var stripePattern = material.Pattern as AlternatingStripeMaterialPattern;
				if (stripePattern != null)
				{
					XmlElement eleMatPat = _domWriter.AddPsxmlTag(materialNode, "matpat");
					_domWriter.AddAttribute(eleMatPat, "type", "horz");
					_scalarWriter.AddArray(eleMatPat, new[] { stripePattern.Offset, stripePattern.RepeatWidth });

					XmlElement eleArrayValues = _domWriter.AddPsxmlTag(eleMatPat, "alternate_stripe_values");
					// Five values in the order the reader's alternating branch expects: selvage,
					// repeat count, lower and upper edge distances, and the offset preference as
					// an int.
					_scalarWriter.AddArray(eleArrayValues, new[]
						{
							stripePattern.Selvage,
							(double)stripePattern.NumberOfRepeats,
							stripePattern.LowerEdgeToRepeat,
							stripePattern.UpperEdgeToRepeat,
							(int)stripePattern.StripeOffsetPreference
						});
				}
				else
				{
					var plaidPattern = material.Pattern as PlaidMaterialPattern;
					if (plaidPattern != null)
					{
						XmlElement eleMatPat = _domWriter.AddPsxmlTag(materialNode, "matpat");
						_domWriter.AddAttribute(eleMatPat, "type", "plaid");
						// First vector holds both offsets, second both repeat widths, matching the
						// reader's plaid branch.
						_vectorWriter.AddArray(eleMatPat, new[] { 
							new Point2d(plaidPattern.HorizontalOffset, plaidPattern.VerticalOffset), 
							new Point2d(plaidPattern.HorizontalRepeatWidth, plaidPattern.VerticalRepeatWidth)
						});
					}
                    else
                    {
                        var vPattern = material.Pattern as VerticalStripeMaterialPattern;
                        if (vPattern != null)
                        {
                            XmlElement eleMatPat = _domWriter.AddPsxmlTag(materialNode, "matpat");
                            _domWriter.AddAttribute(eleMatPat, "type", "vert");
                            _scalarWriter.AddArray(eleMatPat, new[] { vPattern.HorizontalOffset, vPattern.HorizontalRepeatWidth });
                        }
                    }
                }
			}

			// TABLES
			foreach (Nest nest in mat)
			{
				WriteNest(materialNode, nest, copyOffset, patternDictionary);
			}
		}

		/// <summary>
		/// Keeps only letters, digits and separator characters, so an id "Cotton-Blue 2" is written
		/// as "CottonBlue 2".
		/// </summary>
		private static string CleanString(string text)
		{
			return string.Join("", text.Where(c => char.IsLetterOrDigit(c) || char.IsSeparator(c)));
		}

		private void WriteNest(XmlElement parent, Nest nest, Point2d copyOffset, Dictionary<Pattern, string> patternDictionary)
		{
			XmlElement eleTable = _domWriter.AddPsxmlTag(parent, "table");
			if (nest.Name != null)
			{
				_strWriter.AddDataTagWithDefault(eleTable, nest.Name, "", "name");
			}

			// The length attribute is what the reader compares with the plotter length when it
			// rebuilds the nest's material length.
			_domWriter.AddDoubleAttribute(eleTable, "efficiency", nest.GetEfficiency());
			_domWriter.AddDoubleAttribute(eleTable, "length", nest.GetNestedLength());

			foreach (Copy copy in nest.Copies)
			{
				WriteCopy(eleTable, copy, copyOffset, patternDictionary);
			}

			foreach (Flaw flaw in nest.Material.Flaws)
			{
				// Every flaw must be a RectangularFlaw; any other type makes the cast throw.
				WriteFlaw(eleTable, (RectangularFlaw)flaw, copyOffset);
			}
		}

		private void WriteFlaw(XmlElement parent, RectangularFlaw flaw, Point2d copyOffset)
		{
			XmlElement eleFlaw = _domWriter.AddPsxmlTag(parent, "flaw");

			// FLAW POSITION
			// FLAW SIZE
			var value = new[]
			{								
				new Point2d(flaw.Center - copyOffset), 
				new Point2d(flaw.Length, flaw.Width)
			};
			// The center is written minus the offset, which the reader adds back; size is written
			// as Length then Width.
			_vectorWriter.AddArray(eleFlaw, value);

			// FLAW ROTATION
			_scalarWriter.AddDataTag(eleFlaw, flaw.Rotation);

			_colorWriter.AddDataTag(eleFlaw, flaw.Color);
		}

		private void WriteCopy(XmlElement parent, Copy copy, Point2d copyOffset, Dictionary<Pattern, string> patternDictionary)
		{
			XmlElement eleCopy = _domWriter.AddPsxmlTag(parent, "copy");

			// The dictionary must hold every copied pattern, since the indexer throws
			// KeyNotFoundException for a missing one.
			string id = patternDictionary[copy.Source];
			_domWriter.AddAttribute(eleCopy, "l", id);

			// COPY POSITION
			Point2d pos = copy.Location - copyOffset;
			_vectorWriter.AddDataTag(eleCopy, pos, "pos");

			// COPY ROTATION
			_scalarWriter.AddDataTagWithDefault(eleCopy, copy.Rotation, 0.0, "rot");

			// COPY FLIP
			if ((copy.Flip & Axis.X) == Axis.X)
			{
				// Each flag is written only when set, and the reader treats a missing attribute as
				// false.
				_domWriter.AddBoolAttribute(eleCopy, "VFlip", true);
			}
			if ((copy.Flip & Axis.Y) == Axis.Y)
			{
				_domWriter.AddBoolAttribute(eleCopy, "HFlip", true);
			}
		}
		#endregion

		#region Member Data
		private XmlNamespaceManager _nameSpaceManager;
		private readonly DomWriter _domWriter;
		private readonly PsxmlStringWriter _strWriter;
		private readonly PsxmlVectorWriter _vectorWriter;
		private readonly PsxmlColorWriter _colorWriter;
		private readonly PsxmlScalarWriter _scalarWriter;
		private readonly double _defaultCopySpacing;
		private readonly double _defaultEdgeSpacing;
		#endregion
	}
}

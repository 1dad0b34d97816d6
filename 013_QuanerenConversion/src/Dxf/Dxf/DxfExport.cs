/*
 * Writes a set of patterns to a DXF file, with one block per pattern. WriteDxf gets each pattern's
 * perimeter entities and converts each one into DXF geometry inside a new block, using a
 * conversion table keyed by entity type. It then adds the block, plus an insert that places it at
 * the pattern's location and rotation. Block names are cleaned and made unique through a set
 * shared across the whole export, and the file is written after every pattern is in the model.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;

namespace Quaneren.Conversion.Dxf.Dxf
{
    public class DxfExport
    {
        /// <summary>
        /// Holds the type-to-conversion table; the constructor's lectraFormat flag is handed to it,
        /// so that choice is fixed for each exporter instance.
        /// </summary>
        private readonly EntityToDxfConversionFunctions _dxf;
        private readonly EntityConverter _splineConverter;

        public DxfExport(bool lectraFormat = false)
        {
            _dxf = new EntityToDxfConversionFunctions(lectraFormat);
            // Used here only for Bezier primitives of font entities, turning them into entities
            // the conversion table can handle.
            _splineConverter = new EntityToSplineConverter(0.011);
        }

        /// <summary>
        /// Maps each listed length unit to the matching drawing unit; any other value gives a
        /// unitless drawing rather than an error.
        /// </summary>
        private static DrawingUnits GetDrawingUnits(LengthUnits quanerenLengthUnits)
        {
            switch (quanerenLengthUnits)
            {
                case LengthUnits.Centimeters:
                    return DrawingUnits.Centimeters;
                case LengthUnits.Meters:
                    return DrawingUnits.Meters;
                case LengthUnits.Millimeters:
                    return DrawingUnits.Millimeters;
                case LengthUnits.Inches:
                    return DrawingUnits.Inches;
                case LengthUnits.Feet:
                    return DrawingUnits.Feet;
                case LengthUnits.Yards:
                    return DrawingUnits.Yards;
                default:
                    return DrawingUnits.Unitless;
            }
        }

        /// <summary>
        /// Replaces each listed character with an underscore and trims trailing whitespace, then
        /// searches for a name not yet in usedNames. Names are compared lowercased, so names that
        /// differ only in case clash. Each clash appends " (n)" with n counting up from 1: a second
        /// "Front" becomes "Front (1)" and a third becomes "Front (2)". The accepted name is added
        /// to usedNames.
        /// </summary>
        private static string GetValidPatternBlockName(string patternName, ICollection<string> usedNames)
        {
            // https://www.autodesk.com/techpubs/autocad/acad2011/fra/ACDXRef/index.html?url=files/GUID-0F99AD8D-F4CC-408A-8487-00590A792447.htm,topicNumber=d30e647065
            string patternNameIllegalChars = "`*=:;\"<,>/?|\\";
            foreach (char illegalChar in patternNameIllegalChars)
            {
                patternName = patternName.Replace(illegalChar, '_');
            }
            patternName = patternName.TrimEnd();

            // This loop makes sure we use a unique block name
            int suffixIndex = 1;
            string iteratedPatternName = patternName;
            string suffix = string.Empty;
            while (true)
            {
                string iteratedName = iteratedPatternName + suffix;
                bool usedName = usedNames.Contains(iteratedName.ToLower());
                // Names are capped at 255 characters; when a name is over, the base is cut to
                // leave room for the current suffix and the check is retried.
                bool isTooLong = iteratedName.Length > 255;
                if (!usedName && !isTooLong)
                {
                    usedNames.Add(iteratedName.ToLower());
                    return iteratedName;
                }
                if (usedName)
                {
                    suffix = $" ({suffixIndex})";
                    suffixIndex++;
                }
                if (isTooLong)
                {
                    // Cuts from the cleaned name, not from the previous cut, so each retry sizes
                    // the base against the current suffix; with " (1)" the base keeps at most 251
                    // characters.
                    iteratedPatternName = patternName.Substring(0, 255 - suffix.Length).TrimEnd();
                }
            }
        }

        public void WriteDxf(string filePath, ToolReferenceMap toolMap,
            IEnumerable<Pattern> patternsToExport, DxfExportOptions exportOptions)
        {
            var patterns = new List<Pattern>(patternsToExport);

            var dxfModel = new DxfModel(DxfVersion.Dxf27);
            dxfModel.Header.ExtendedNames = true;
            // Information on setting the $INSUNITS system variable
            // http://help.autodesk.com/view/ACD/2016/ENU/?guid=GUID-3FFB757C-F4C3-46C4-BB69-DE77DB92AD15
            dxfModel.Header.InsUnits = GetDrawingUnits(exportOptions.SettingsSource.LengthUnits);

            // Shared by every block-name call in this export, so names stay unique across all
            // patterns.
            var usedBlockNameHashSet = new HashSet<string>();
            foreach (Pattern pattern in patterns)
            {
                var tuple = pattern.GetPerimeterResult(new PerimeterPathOptions(exportOptions.CutNotchesInline, true));
                Quaneren.Core.Nesting.Pattern.PerimeterResult perimeterResult = tuple;

                // Falls back to the pattern Id when the name is null, empty or whitespace.
                string patternPlacementName = string.IsNullOrWhiteSpace(pattern.Name) ? pattern.Id.ToString() : pattern.Name;
                var patternBlock = new DxfBlock(GetValidPatternBlockName(patternPlacementName, usedBlockNameHashSet));
                foreach (Entity entity in perimeterResult.AllEntities)
                {
                    // Lookup is by exact runtime type, so a subtype without its own entry is not
                    // converted here; entities without an entry that are not font entities are
                    // skipped.
                    if (_dxf.ConversionDictionary.TryGetValue(entity.GetType(),
                        out Action<Entity, LengthUnits, DxfBlock, ToolReferenceMap, DxfExportOptions> conversion))
                    {
                        conversion(entity, exportOptions.SettingsSource.LengthUnits, patternBlock, toolMap, exportOptions);
                    }
                    // This is for spline text
                    else if (entity is FontEntity fontEntity)
                    {
                        // Bezier primitives go through the spline converter, and each resulting
                        // piece is dispatched through the same table; other primitives are
                        // dispatched directly, and types without an entry are dropped.
                        foreach (ContinuousEntity contEntity in fontEntity.AbsolutePrimitives)
                        {
                            if (contEntity is BezierGroupEntity || contEntity is BezierEntity)
                            {
                                foreach (Entity splineEntity in _splineConverter.Convert(contEntity))
                                {
                                    if (_dxf.ConversionDictionary.TryGetValue(splineEntity.GetType(),
                                        out Action<Entity, LengthUnits, DxfBlock, ToolReferenceMap, DxfExportOptions> conversion2))
                                    {
                                        conversion2(splineEntity, exportOptions.SettingsSource.LengthUnits, patternBlock, toolMap, exportOptions);
                                    }
                                }
                                // Skips the direct lookup below, so a Bezier primitive is not also
                                // converted unsplit.
                                continue;
                            }

                            if (_dxf.ConversionDictionary.TryGetValue(contEntity.GetType(),
                                out Action<Entity, LengthUnits, DxfBlock, ToolReferenceMap, DxfExportOptions> conversion3))
                            {
                                conversion3(contEntity, exportOptions.SettingsSource.LengthUnits, patternBlock, toolMap, exportOptions);
                            }
                        }
                    }
                }

                dxfModel.Blocks.Add(patternBlock);
                // Places the block at the pattern's location, converted with the same length units
                // given to the header.
                var insert = new DxfInsert(patternBlock,
                    Utilities.ToPoint3D(pattern.Location, exportOptions.SettingsSource.LengthUnits))
                { Rotation = pattern.Rotation };
                dxfModel.Entities.Add(insert);
            }

            DxfWriter.Write(filePath, dxfModel, false);
        }

        /// <summary>
        /// Builds the tool map from the project's tool references and delegates, so both overloads
        /// produce the same output.
        /// </summary>
        public void WriteDxf(string filePath, PresentationProject project,
            IEnumerable<Pattern> patternsToExport, DxfExportOptions exportOptions)
        {
            var toolMap = new ToolReferenceMap(project.ToolReferences);
            WriteDxf(filePath, toolMap, patternsToExport, exportOptions);
        }
    }
}

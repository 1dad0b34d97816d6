/*
 * Writes a text command file from the given patterns: a file prolog with a header and version
 * record, then each pattern's panel record and entity commands, then an end record. WriteCmd
 * resets the panel counter and builds the tool map that every later step reads, so it must run
 * before any pattern is converted. For each pattern, the internal entities and then the perimeter
 * entities are emitted, each pass walking the three process groups in order. Each entity is turned
 * into text by a converter looked up by its runtime type, and font entities are expanded into
 * their primitives first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Quaneren.Conversion.Dxf;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.Cmd
{
    public class CmdExport
    {
        /// <summary>
        /// Maps an entity's runtime type to the function that formats its command text.
        /// </summary>
        private readonly EntityToCmdConversionFunctions _converter;
        private readonly CmdExportOptions _cmdExportOptions;
        /// <summary>
        /// Sequence number for patterns whose names have no trailing digits; reset to 1 by each
        /// WriteCmd call.
        /// </summary>
        private int _panelNumber;
        private ToolReferenceMap _toolMap;
        /// <summary>
        /// Origin notches already emitted in the current pattern; cleared at the start of each
        /// pattern.
        /// </summary>
        private readonly HashSet<Notch> _notchesProcessed = new HashSet<Notch>();
        /// <summary>
        /// The list order is the output order: marking-type processes first, then cutting, then
        /// notches. This order is applied separately to each entity
        /// collection.
        /// </summary>
        private readonly List<HashSet<ProcessType>> _processGroups;

        public CmdExport(CmdExportOptions options)
        {
            _converter = new EntityToCmdConversionFunctions();
            _cmdExportOptions = options;
            var group1 = new HashSet<ProcessType> { ProcessType.Mark, ProcessType.Drill };
            var group2 = new HashSet<ProcessType> { ProcessType.Cut };
            var group3 = new HashSet<ProcessType>();
            if (options.CutNotchesInline)
                group3.Add(ProcessType.Notch);
            else
                group3.Add(ProcessType.Notch);
            // Group order sets output order: every mark and drill command of a collection comes
            // before its cuts, and its cuts come before its notches.
            _processGroups = new List<HashSet<ProcessType>> { group1, group2, group3 };
        }

        public void WriteCmd(string filePath, PresentationProject project, IEnumerable<Core.Pattern> patternsToExport)
        {
            _panelNumber = 1;
            // Entities are filtered and converted through this map by layer, so it must be built
            // before any pattern is processed.
            _toolMap = new ToolReferenceMap(project.ToolReferences);
            using (var writer = new StreamWriter(filePath))
            {
                writer.Write(FileProlog(filePath));
                foreach (var pattern in patternsToExport)
                {
                    writer.Write(CreatePatternCommands(pattern));
                }
                writer.Write(FileEpilog);
            }
        }

        string CreatePatternCommands(Core.Pattern pattern)
        {
            // Notch deduplication applies only within one pattern, so the same notch can still
            // appear again in a later pattern.
            _notchesProcessed.Clear();
            StringBuilder sb = new StringBuilder();
            sb.Append(PatternProlog(pattern.Name));
            // The CutNotchesInline option is passed on to the perimeter calculation, so it affects
            // the geometry produced as well as the notch handling below.
            Core.Nesting.Pattern.PerimeterResult perimeter = pattern.GetPerimeterResult(new PerimeterPathOptions(_cmdExportOptions.CutNotchesInline, true));
            // Internals are written before the perimeter, and each collection runs through all
            // three process groups on its own.
            sb.Append(CreateEntityCommands(perimeter.Internals, pattern.Location, pattern.Rotation));
            sb.Append(CreateEntityCommands(perimeter.Perimeter, pattern.Location, pattern.Rotation));
            return sb.ToString();
        }

        string CreateEntityCommands(IReadOnlyCollection<Entity> entities, Core.Geometry.Point2d patternLocation, double patternRotation)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var group in _processGroups)
            {
                sb.Append(CreateEntityCommandsForProcessTypes(entities, group, patternLocation, patternRotation));
            }
            return sb.ToString();
        }

        string CreateEntityCommandsForProcessTypes(IEnumerable<Entity> entities, ICollection<ProcessType> processTypes, Core.Geometry.Point2d patternLocation, double patternRotation)
        {
            StringBuilder sb = new StringBuilder();
            // Entities whose layer has no tool reference are skipped, as are entities whose tool's
            // process type is outside this group.
            foreach (var entity in entities.Where(e => _toolMap.ContainsKey(e.Layer) && processTypes.Contains(_toolMap[e.Layer].ProcessType)))
            {
                var notchPrimitive = entity as NotchPrimitive;
                // A notch primitive is written only for the first primitive of each origin notch,
                // unless notches are cut inline. HashSet.Add returns false for a notch already
                // seen, and it runs only when the entity is a notch and inline cutting is off.
                if (notchPrimitive == null || _cmdExportOptions.CutNotchesInline ||
                    _notchesProcessed.Add(notchPrimitive.OriginNotch))
                {
                    Func<Entity, Core.Geometry.Point2d, double, ToolReferenceMap, CmdExportOptions, string> function;
                    // The lookup uses the exact runtime type, so a subclass without its own entry
                    // produces no output unless it is a FontEntity.
                    if (_converter.ConversionDictionary.TryGetValue(entity.GetType(), out function))
                    {
                        var cmdPattern = function(entity, patternLocation, patternRotation, _toolMap, _cmdExportOptions);
                        sb.Append(cmdPattern);
                    }
                    else
                    {
                        // Font entities have no converter of their own and are emitted primitive
                        // by primitive. Any primitive type without a converter is silently
                        // dropped.
                        FontEntity fontEntity = entity as FontEntity;
                        if (fontEntity != null)
                        {
                            foreach (var line in fontEntity.AbsolutePrimitives)
                            {
                                Func<Entity, Core.Geometry.Point2d, double, ToolReferenceMap, CmdExportOptions, string> lineFunction;
                                if (_converter.ConversionDictionary.TryGetValue(line.GetType(), out lineFunction))
                                {
                                    var cmdLine = lineFunction(line, patternLocation, patternRotation, _toolMap, _cmdExportOptions);
                                    sb.Append(cmdLine);
                                }
                            }
                        }
                    }
                }
            }
            return sb.ToString();
        }

        // File prolog and epilog
        string FileProlog(string filePath)
        {
            var fileName = Path.GetFileNameWithoutExtension(filePath);
            StringBuilder sb = new StringBuilder("<HEAD>    " + fileName + "\r\n");
            // Version3 maps to 3, and every other version maps to 4.
            int val = (_cmdExportOptions.CmdVersion == CmdFileVersion.Version3) ? 3 : 4;
            // The format right-aligns the number to width 4, so 3 becomes "   3".
            sb.Append(String.Format("<VERS>{0,4:D}\r\n", val));
            sb.Append("<ZEPR>\r\n");
            sb.Append("<MOVE>         0.000     0.000\r\n");
            sb.Append("<ZEPR>\r\n");
            return sb.ToString();
        }

        static string FileEpilog => "<ENDS>\r\n";

        // Pattern prologue
        string PatternProlog(string patternName)
        {
            StringBuilder sb = new StringBuilder("<PANO>");
            // Periods are removed before the digit scan, so "P1.5" is treated as "P15" and gives
            // panel 15.
            patternName = new string(patternName.Where(c => c != '.').ToArray());

            // Look at the last (maximum of four) characters in the pattern name. If they are numbers, then they will be used as the pattern
            // number. Otherwise a sequential number will be used.
            int count = 0;
            int i = patternName.Length - 1;
            // Counts up to four trailing digits, leaving i just before them. For "Part12345",
            // count stops at 4 with i = 4, so the digits read are "2345".
            for (; count < 4 && i >= 0 && patternName[i] >= '0' && patternName[i] <= '9'; count++, i--);
            int val;
            if (count > 0)
            {
                // Parsing turns "0007" into 7. If parsing fails, the current sequence number is
                // used and is not advanced.
                if (!int.TryParse(patternName.Substring(i + 1), out val))
                    val = _panelNumber;     // Trying to parse the characters as an integer takes care of leading zeros
            }
            else
            {
                // Only names without trailing digits use up sequence numbers. After 9999 the
                // counter wraps back to 1, which keeps the number within four digits.
                val = _panelNumber++;
                if (_panelNumber > 9999)
                    _panelNumber = 1;
            }
            sb.Append(String.Format("{0,4:D}", val));
            sb.Append("\r\n");
            return sb.ToString();
        }
    }
}

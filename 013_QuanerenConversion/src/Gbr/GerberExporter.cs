using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion.Gbr
{
    /// <summary>
    /// Writes a nest as one Gerber cutting table: every copy becomes a numbered piece whose
    /// entities, notches included, are written in the order of the priority list. Only the tools
    /// the options include, and that the tool collection holds, are written.
    /// </summary>
    public class GerberExporter
    {
        private readonly GerberOptions _options;
        private readonly ToolCollection _toolCollection;
        private readonly PriorityListContainer _priorityList;
        private readonly EntityToGbrConversionFunctions _converter;

        public GerberExporter(GerberOptions options, ToolCollection toolCollection, PriorityListContainer priorityList)
        {
            _options = options;
            _toolCollection = toolCollection;
            _priorityList = priorityList;
            _converter = new EntityToGbrConversionFunctions();
        }

        public void WriteGbr(string filePath, PresentationProject project, Nest nest)
        {
            var toolMap = new ToolReferenceMap(project.ToolReferences);
            using (var writer = new StreamWriter(filePath))
            {
                writer.Write(_converter.StartTable(_options));
                var patternNumber = 1;
                foreach (var copy in nest.Copies)
                {
                    writer.Write(_converter.PatternProlog(patternNumber++));
                    // The copy's entities are already placed in the nest, so no further offset or
                    // rotation is applied.
                    var perimeter = copy.GetPerimeterResult(new PerimeterPathOptions(_options.CutNotchesInline, true));
                    foreach (var entity in OrderByPriority(perimeter.Internals.Concat(perimeter.Perimeter).Where(e => IsIncluded(e, toolMap)), toolMap))
                    {
                        if (_converter.ConversionDictionary.TryGetValue(entity.GetType(), out var convert))
                        {
                            writer.Write(convert(entity, Core.Geometry.Point2d.Zero, 0, toolMap, _options));
                        }
                    }
                }
                writer.Write(_converter.EndTable());
            }
        }

        /// <summary>
        /// A layer without a tool reference is cut, as the conversion functions treat it.
        /// </summary>
        private bool IsIncluded(Entity entity, ToolReferenceMap toolMap)
        {
            if (!toolMap.TryGetValue(entity.Layer, out var toolReference))
            {
                return _options.IncludeCutTool;
            }

            if (!_toolCollection.HasTool(toolReference))
            {
                return false;
            }

            switch (toolReference.ProcessType)
            {
                case ProcessType.Mark:
                case ProcessType.Inkjet:
                    return _options.IncludeMarkTool;
                case ProcessType.Cut:
                case ProcessType.Crease:
                case ProcessType.Notch:
                    return _options.IncludeCutTool;
                case ProcessType.Drill:
                    // The second drill tool is the auxiliary drill.
                    return toolReference.Index == 0 ? _options.IncludeDrillTool : _options.IncludeAuxiliaryDrillTool;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Stable order by the position of each entity's tool in the priority list; tools the list
        /// does not hold come last.
        /// </summary>
        private IEnumerable<Entity> OrderByPriority(IEnumerable<Entity> entities, ToolReferenceMap toolMap)
        {
            var priorities = _priorityList.Contents.OfType<ToolReference>().ToList();
            return entities.OrderBy(e =>
            {
                var index = toolMap.TryGetValue(e.Layer, out var toolReference) ? priorities.FindIndex(p => p.Equals(toolReference)) : -1;
                return index < 0 ? int.MaxValue : index;
            });
        }
    }
}

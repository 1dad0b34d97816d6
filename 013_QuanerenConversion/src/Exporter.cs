/*
 * Static entry points that each build a format-specific writer and pass it the output path and
 * project data, covering DXF, CMD, Gerber and PSXML. Each call creates a fresh writer, so nothing
 * is shared between exports. Only the PSXML export reports success, returning what its write step
 * gives back.
 */
using System.Collections.Generic;
using Quaneren.Conversion.Cmd;
using Quaneren.Conversion.Dxf.Dxf;
using Quaneren.Conversion.Gbr;
using Quaneren.Conversion.Psxml;
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Conversion;

public static class Exporter
{
    public static void WriteDxf(string filePath, PresentationProject project, IEnumerable<Pattern> patternsToExport, DxfExportOptions exportOptions)
    {
        // The writer is built from the LectraFormat flag alone; the full options still go to
        // WriteDxf.
        var export = new DxfExport(exportOptions.LectraFormat);
        export.WriteDxf(filePath, project, patternsToExport, exportOptions);
    }

    public static void WriteCmd(string filePath, PresentationProject project, IEnumerable<Pattern> patternsToExport, CmdExportOptions exportOptions)
    {
        var export = new CmdExport(exportOptions);
        export.WriteCmd(filePath, project, patternsToExport);
    }

    public static void WriteGerberFile(string filePath, PresentationProject project, Nest nest, GerberOptions exportOptions, ToolCollection toolCollection, PriorityListContainer priorityList)
    {
        // Gerber output comes from a nest rather than a pattern list; tools and priority list are
        // fixed at construction.
        var export = new GerberExporter(exportOptions, toolCollection, priorityList);
        export.WriteGbr(filePath, project, nest);
    }

    public static bool ExportPsxml(string filePath, PresentationProject project)
    {
        var export = new PsxmlDom();
        // The DOM is built from the project before WriteXml writes it out.
        export.BuildDom(project);
        return export.WriteXml(filePath);
    }
}

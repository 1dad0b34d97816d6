/*
 * Source of a label field's value: none, pattern fields, material name or id, four job custom data
 * slots, nest name or ply, date and time, or plotter name. The 17 members are numbered implicitly
 * from 0 to 16, so inserting a member shifts every later value; PlotterName, for example, is 16.
 * Each Description uses the LabelValueSource prefix but does not always repeat the member name.
 * For example, PatternBinId maps to LabelValueSourceBinId and JobCustomData1 maps to
 * LabelValueSourceCustomData1.
 */
using System.ComponentModel;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    public enum ValueSource
    {
        [Description("LabelValueSourceNone")]
        None,
        [Description("LabelValueSourceBinId")]
        PatternBinId,
        [Description("LabelValueSourceOrderId")]
        PatternOrderId,
        [Description("LabelValueSourceGroup")]
        PatternGroup,
        [Description("LabelValueSourceName")]
        PatternName,
        [Description("LabelValueSourceMaterialName")]
        MaterialName,
        [Description("LabelValueSourceMaterialId")]
        MaterialId,
        [Description("LabelValueSourceCustomData1")]
        JobCustomData1,
        [Description("LabelValueSourceCustomData2")]
        JobCustomData2,
        [Description("LabelValueSourceCustomData3")]
        JobCustomData3,
        [Description("LabelValueSourceCustomData4")]
        JobCustomData4,
        [Description("LabelValueSourceNestName")]
        NestName,
        [Description("LabelValueSourceNestPly")]
        NestPly,
        [Description("LabelValueSourceDate")]
        Date,
        [Description("LabelValueSourceTime")]
        Time,
        [Description("LabelValueSourceDateTime")]
        DateTime,
        [Description("LabelValueSourcePlotterName")]
        PlotterName
    }
}

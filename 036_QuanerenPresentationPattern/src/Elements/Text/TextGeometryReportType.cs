namespace Quaneren.Presentation.Pattern.Elements.Text
{
    /// <summary>
    /// Property names corresponding to different kinds of actions done to text geometry that need to be reported
    /// </summary>
    public enum TextGeometryReportType
    {
        /// <summary>
        /// Each name is reported after the matching text change, so renaming one changes what is
        /// reported.
        /// </summary>
        Text,
        Center,
        Rotation,
        
        Width,
        Height,
        MaintainAspectRatio,
        
        FontFamilyName,
        FontSize,
        FontBold,
        FontItalic,
        FontUnderline,
        FontStrikeout,

        ScaleFactorX,
        ScaleFactorY,
        ScaleFactor,
        
        /// <summary>
        /// The conversion entries report that the text was turned into another kind of element.
        /// </summary>
        ConvertToCharacters,
        ConvertToGeometricElements,
        ConvertToText,
        ConvertToFont,
        ConvertToBarcode,
        ConvertToPoint
    }
}

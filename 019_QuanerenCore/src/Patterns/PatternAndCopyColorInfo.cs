/*
 * Holds three fill settings for a pattern: quota, copy and pattern fill. Each has a colour, a
 * style and a striped flag. All properties are get-only, so the values are fixed by whichever
 * constructor built the instance.
 */
namespace Quaneren.Core.Patterns;

public class PatternAndCopyColorInfo
{
    /// <summary>
    /// Every default colour is a separate HSLColor built from HSLColor.DefaultColor. Quota fill
    /// starts with the Material style, while copy and pattern fill start as None. No fill is
    /// striped.
    /// </summary>
    public PatternAndCopyColorInfo()
    {
        QuotaFillColor = new HSLColor( HSLColor.DefaultColor );
        QuotaFillColorStyle = PatternFillColorStyle.Material;
        QuotaFillStriped = false;
        CopyFillColor = new HSLColor( HSLColor.DefaultColor );

        CopyFillColorStyle = CopyFillColorStyle.None;
        CopyFillStriped = false;
        PatternFillColor = new HSLColor( HSLColor.DefaultColor );

        PatternFillColorStyle = PatternFillColorStyle.None;
        PatternFillStriped = false;
    }

    /// <summary>
    /// Takes the nine values in quota, copy, pattern order and assigns each to its property
    /// unchanged, with no null or range checks. Callers must therefore pass them in that exact
    /// order.
    /// </summary>
    public PatternAndCopyColorInfo( HSLColor quotaFillColor,
                                    PatternFillColorStyle quotaFillColorStyle,
                                    bool quotaFillStriped,
                                    HSLColor copyFillColor,
                                    CopyFillColorStyle copyFillColorStyle,
                                    bool copyFillStriped,
                                    HSLColor patternFillColor,
                                    PatternFillColorStyle patternFillColorStyle,
                                    bool patternFillStriped )
    {
        QuotaFillColor = quotaFillColor;
        QuotaFillColorStyle = quotaFillColorStyle;
        QuotaFillStriped = quotaFillStriped;
        CopyFillColor = copyFillColor;
        CopyFillColorStyle = copyFillColorStyle;
        CopyFillStriped = copyFillStriped;
        PatternFillColor = patternFillColor;
        PatternFillColorStyle = patternFillColorStyle;
        PatternFillStriped = patternFillStriped;
    }

    public HSLColor QuotaFillColor { get; }

    public PatternFillColorStyle QuotaFillColorStyle { get; }

    public bool QuotaFillStriped { get; }

    public HSLColor CopyFillColor { get; }

    public CopyFillColorStyle CopyFillColorStyle { get; }

    public bool CopyFillStriped { get; }

    public HSLColor PatternFillColor { get; }

    public PatternFillColorStyle PatternFillColorStyle { get; }

    public bool PatternFillStriped { get; }
}

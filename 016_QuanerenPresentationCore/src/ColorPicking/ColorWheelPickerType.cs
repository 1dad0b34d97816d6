namespace Quaneren.Presentation.Core.ColorPicking
{
    /// <summary>
    /// Which colour channel a colour wheel picker reads and writes.
    /// </summary>
    public enum ColorWheelPickerType
    {
        /// <summary>
        /// Indicates to use the Hue channel for input / output
        /// </summary>
        Hue,

        /// <summary>
        /// Indicates to use the Saturation channel for input / output
        /// </summary>
        Saturation,

        /// <summary>
        /// Indicates to use the Lightness channel for input / output
        /// </summary>
        Lightness,

        /// <summary>
        /// Indicates to use the Alpha channel for input / output
        /// </summary>
        Alpha,
    }
}

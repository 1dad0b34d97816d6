namespace Quaneren.Core.Plotting
{
    /// <summary>
    /// Alpha values for the tool colours.
    /// </summary>
    public static class AlphaComponent
    {
        public const double Opaque = 1.0;
    }
}

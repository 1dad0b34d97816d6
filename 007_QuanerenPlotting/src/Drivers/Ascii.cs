namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// ASCII control codes the printer channel frames its messages with.
    /// </summary>
    public static class Ascii
    {
        public const int ETX = 3;
        public const int EOT = 4;
        public const int ACK = 6;
        public const int CR = 13;
        public const int NAK = 21;
    }
}

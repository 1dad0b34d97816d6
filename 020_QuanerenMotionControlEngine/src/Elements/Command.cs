/*
 * Command is a meta element that carries a tag and, optionally, a message and a destination
 * device. It never generates motion for any consumer type.
 */
namespace Quaneren.MotionControl.Engine.Elements
{
    /// <summary>
    /// A controller command, identified by its tag (see the command constants in
    /// <see cref="Constants"/>).
    /// </summary>
    public sealed class Command : MetaElement
    {
        /// <summary>
        /// Shorter names for the command tags held in Constants.
        /// </summary>
        public static class Commands
        {
            public const int Stop = Constants.EndJobCommand;
            public const int ToolUp = Constants.RaiseToolCommand;
            public const int ToolDown = Constants.LowerToolCommand;
            public const int ToolOn = Constants.TurnOnToolCommand;
            public const int ToolOff = Constants.TurnOffToolCommand;
            public const int Relay = Constants.RelayCommand;
        }

        private readonly ConsumerType[] _supportedTypes;

        /// <summary>
        /// Uses an empty message and device 0.
        /// </summary>
        public Command(int commandTag, int affectedToolIndex, params ConsumerType[] supportedTypes)
            : this(commandTag, string.Empty, 0, affectedToolIndex, supportedTypes)
        {
        }

        public Command(int commandTag, string message, int destinationDevice, int affectedToolIndex, params ConsumerType[] supportedTypes)
            : base(affectedToolIndex)
        {
            CommandTag = commandTag;
            Message = message;
            DestinationDevice = destinationDevice;
            // The params array is kept as passed, and SupportedTypes returns that same array.
            _supportedTypes = supportedTypes;
        }

        public int CommandTag { get; }
        public string Message { get; }
        public int DestinationDevice { get; }

        public override ConsumerType[] SupportedTypes => _supportedTypes;

        /// <summary>
        /// Always false, whatever SupportedTypes lists.
        /// </summary>
        public override bool GeneratesMotion(ConsumerType type) => false;
    }
}

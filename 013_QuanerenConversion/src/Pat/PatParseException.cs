
/*
 * An ImportException subtype that carries only a message.
 */
namespace Quaneren.Conversion.Pat {
    public class PatParseException : ImportException {
        public PatParseException(string message) : base(message) {}
    }
}

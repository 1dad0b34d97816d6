/*
 * Turns a motion element into a small display record. The record holds a three-letter tag, the
 * element's gantry length, its id and optional descriptive text. The Information property falls
 * back to the tag when no text was given.
 */
using Quaneren.MotionControl.Engine.Elements;
using System.Diagnostics;

namespace Quaneren.MotionControl.Engine
{
    public class ElementResult
    {
        private readonly string _information;

        public ElementResult(string tag, double length, string information, uint id)
        {
            Tag = tag;
            Length = length;
            _information = information;
            Id = id;
        }

        public uint Id { get; }

        public string Tag { get; }

        public double Length { get; }

        public string Information
        {
            get
            {
                // Null or empty text counts as missing, so a line element shows "lin".
                if (!string.IsNullOrEmpty(_information)) return _information;
                return Tag;
            }
        }

        public static ElementResult ToResult(Element element)
        {
            // Length is always measured for the gantry consumer, whatever kind of element it is.
            var length = element.GetLength(ConsumerType.Gantry);
            switch (element)
            {
                case Arc _:
                    return new ElementResult("arc", length, string.Empty, element.Id);
                case BezierSegment _:
                    return new ElementResult("bez", length, string.Empty, element.Id);
                case Command command:
                    // For tag 1 with message "up" this builds "raise tool : up"; with no message
                    // it gives "raise tool " with a trailing space.
                    return new ElementResult("cmd", length, GetCommandDescriptionFromTag(command.CommandTag) + " " + (string.IsNullOrEmpty(command.Message) ? "" : ": " + command.Message), element.Id);
                case Convey _:
                    return new ElementResult("cvy", length, string.Empty, element.Id);
                case Delay _:
                    return new ElementResult("dly", length, string.Empty, element.Id);
                case InterCopyPath _:
                    return new ElementResult("icp", length, string.Empty, element.Id);
                case Line _:
                    return new ElementResult("lin", length, string.Empty, element.Id);
                case StopAndTurn _:
                    return new ElementResult("stp", length, string.Empty, element.Id);
            }

            // Any element kind not matched above throws.
            throw new System.ArgumentOutOfRangeException();
        }

        private static string GetCommandDescriptionFromTag(int tag)
        {
            // Codes match the command constants 0 to 8. Any other tag calls Debugger.Break and
            // then yields "unknown".
            switch (tag)
            {
                case 0: return "end job";
                case 1: return "raise tool";
                case 2: return "lower tool";
                case 3: return "turn on tool";
                case 4: return "turn off tool";
                case 5: return "message";
                case 6: return "job control";
                case 7: return "tool change";
                case 8: return "select tool";
                default: Debugger.Break(); break;
            }
            return "unknown";
        }
    }
}

/*
 * Models one timestamped event in a plot's timeline and offers static queries over a list of such
 * events. Fault status comes from the IsFault extension, which counts controller errors,
 * exceptions and plotter faults. TimeLineContainsReportableFault also ignores controller errors
 * whose message contains a listed text. FirstFaultEvent and CombineFaultMessages use plain
 * IsFault, so they still include those errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Quaneren.Plotting.Info
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct PlotTimeLineEvent
    {
        public PlotTimelineEventType Type { get; }
        public TimeSpan Elapsed { get; }
        public string Message { get; }
        /// <summary>
        /// -1 means no fault number. The value only affects the text built by FaultIdMessage.
        /// </summary>
        private int FaultId { get; }

        public PlotTimeLineEvent(PlotTimelineEventType type, TimeSpan elapsed, int faultId = -1, string message = "")
        {
            Type = type;
            Elapsed = elapsed;
            Message = message;
            FaultId = faultId;
        }
        private string DiagnosticMessage => string.IsNullOrEmpty(Message) ? "<no message>" : Message;

        /// <summary>
        /// Matched as case-sensitive substrings, and only against ControllerError events.
        /// </summary>
        private static readonly string[] MessagesToIgnore =
        {
            "FSP Stack Error 47",
            "HASMOTION semaphore not acquired",
        };

        /// <summary>
        /// Every non-empty result ends in a space so that it can be placed directly before the
        /// message. Ids 3 to 6 get a label, and other ids show only the number.
        /// </summary>
        private string FaultIdMessage
        {
            get
            {
                switch (FaultId)
                {
                    case -1:
                        return string.Empty;
                    case 3:
                        return "Fault 3 (EStop Active) ";
                    case 4:
                        return "Fault 4 (Limit Active) ";
                    case 5:
                        return "Fault 5 (Drive Fault) ";
                    case 6:
                        return "Fault 6 (Power Failure) ";
                    default:
                        return $"Fault {FaultId} ";
                }
            }
        }

        private bool IsReportableFault()
        {
            string message = Message;
            if (Equals(PlotTimelineEventType.ControllerError, Type) && MessagesToIgnore.Any(message.Contains))
            {
                return false;
            }

            return Type.IsFault();
        }

        public static bool TimeLineContainsReportableFault(IReadOnlyList<PlotTimeLineEvent> timeLine)
        {
            return timeLine.Any(e => e.IsReportableFault());
        }

        /// <summary>
        /// Returns the default struct value when no event is a fault, so callers must check the
        /// returned Type rather than test for null.
        /// </summary>
        public static PlotTimeLineEvent FirstFaultEvent(IReadOnlyList<PlotTimeLineEvent> timeLine)
        {
            return timeLine.FirstOrDefault(e => e.Type.IsFault());
        }

        /// <summary>
        /// A PlotterFault with FaultId 4 and message "X" becomes "PlotterFault: Fault 4 (Limit
        /// Active) X", and an event without a message shows &lt;no message&gt;. An empty or
        /// fault-free timeline gives an empty string.
        /// </summary>
        public static string CombineFaultMessages(IReadOnlyList<PlotTimeLineEvent> timeLine)
        {
            var faultMessages = timeLine.Where(e => e.Type.IsFault())
                                        .Select(e => $"{e.Type}: {e.FaultIdMessage}{e.DiagnosticMessage}");

            // Combine the messages with a delimiter
            return string.Join("; ", faultMessages);
        }
    }

    public static class PlotTimelineEventExtensions
    {
        public static bool IsFault(this PlotTimelineEventType e)
        {
            switch(e)
            {
                case PlotTimelineEventType.ControllerError:
                case PlotTimelineEventType.Exception:
                case PlotTimelineEventType.PlotterFault:
                    return true;
                default:
                    return false;
            }
        }
    }
}

using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core.Geometry;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting
{
    /// <summary>
    /// Sends the supplied tool offsets to table controller
    /// </summary>
    public class SendToolOffsetsTask : QueryTask<NoResponseResult>
    {
        private readonly Point2d[] _toolOffsets;
        private readonly QueryControllerSettingsResult _controllerSettings;

        protected override string LogTag { get { return "[Send Tool Offsets] "; } }
        /// <summary>
        /// The empty query is replaced by the SendCommand override below, which sends the offsets
        /// instead.
        /// </summary>
        protected override string QueryCommand { get { return string.Empty; } }
        protected override string EndQueryCommand { get { return string.Empty; } }
        protected override string QueryNotSupportedResponse { get { return string.Empty; } }

        protected override bool ParseMultipleResults { get { return false; } }
        protected override bool ParseResponse { get { return false; } }

        public SendToolOffsetsTask(ChannelInfo info, Point2d[] toolOffsets, QueryControllerSettingsResult controllerSettings, CancellationTokenSource cts) : base(info)
        {
            _toolOffsets = toolOffsets;
            _controllerSettings = controllerSettings;

            // A shared source lets the caller cancel this task together with other work.
            if (cts != null)
                CancelToken = cts;
        }

        // Send each tool offset
        private bool SendKinematixToolOffset(NetworkStream stream, int toolIndex, Point2d offset)
        {
            // Don't bother if nothing to change
            if (offset.IsInvalid)
                return false;

            // Send the command to set the tool offsets
            var command = string.Format(CultureInfo.InvariantCulture, "set_tool_offsets {0} {1:F6} {2:F5}", toolIndex, offset.X, offset.Y);
            LogDebugMessage(LogTag + command);
            base.SendCommand(stream, command);

            return true;
        }

        // Determine which register to store tool offset (TOOLn) and send it
        private void SendExtraTechToolOffset(NetworkStream stream, int toolIndex, Point2d offset)
        {
            // Don't bother if nothing to change
            if (offset.IsInvalid)
                return;

            // Determine the register location to store the X location of an extra tech tool offset
            int regStart = toolIndex * 2 + 84;

            // Send tool X offset
            var command = string.Format(CultureInfo.InvariantCulture, "{0:F4} {1} set_float", offset.X, regStart);
            LogDebugMessage(LogTag + command);
            base.SendCommand(stream, command);

            // Send tool Y offset
            command = string.Format(CultureInfo.InvariantCulture, "{0:F4} {1} set_float", offset.Y, regStart + 1);
            LogDebugMessage(LogTag + command);
            base.SendCommand(stream, command);
        }

        protected override void SendCommand(NetworkStream stream, string command)
        {
            // This override receives every command SendQuery sends, including the query command;
            // with no offsets, nothing at all is sent.
            if (_toolOffsets == null || _toolOffsets.Length == 0) return;

            // Check that we're talking to a KinemaTIC and not an Extra Tech plotter by checking port number
            if ((ChannelInfo as TcpIPChannelInfo)?.Port == 9023)
            {
                // Send the supplied tool offsets, all at the same time then saving all
                bool anyToolOffsets = false;
                for (int toolIndex = 0; toolIndex < _toolOffsets.Length; toolIndex++)
                {
                    // The stored settings are updated before sending and even when sending fails,
                    // so a saved recipe still holds the offset.
                    _controllerSettings?.TrySetToolOffset(toolIndex, _toolOffsets[toolIndex]);    // even if the plotter not able to set the tool offsets, we need to update the controller settings dictionary so when we use the saved recipe, the plotter planner take the tool offset in consideration.  For example, we run the tool scan, however, we didn't see that the offset sent failed, then when we check the text file or from the UI, we don't see value in the offset and we don't know why we mark wrong.
                    // The send call comes first so that it runs for every tool, even after an
                    // earlier one was sent.
                    anyToolOffsets = SendKinematixToolOffset(stream, toolIndex, _toolOffsets[toolIndex]) || anyToolOffsets;
                }

                // The controller settings are saved only when at least one valid offset was sent.
                if (anyToolOffsets)
                {
                    // Save the tool offsets
                    string saveCmd = "save_controller_settings";
                    LogDebugMessage(LogTag + saveCmd);
                    base.SendCommand(stream, saveCmd);
                }
            }
            else
            {
                // Send the supplied tool offsets one at a time
                for (int toolIndex = 0; toolIndex < _toolOffsets.Length; toolIndex++)
                {
                    SendExtraTechToolOffset(stream, toolIndex, _toolOffsets[toolIndex]);
                }
            }
        }

        private static SendToolOffsetsTask SendCommandTask(object state)
        {
            var task = (SendToolOffsetsTask)state;
            task.SendQuery();
            return task;
        }

        //Creates and runs a SendToolOffsetsTask async
        //Callers need to check the OperationException object to determine result and QueryResult for query result
        public static Task<SendToolOffsetsTask> SendToolOffsets(ChannelInfo channelInfo, Point2d[] toolOffsets, QueryControllerSettingsResult controllerSettings, CancellationTokenSource cts = null)
        {
            var task = new SendToolOffsetsTask(channelInfo, toolOffsets, controllerSettings, cts);
            return Task.Factory.StartNew(SendCommandTask, task, task.CancelToken.Token);
        }

        public static Task<SendToolOffsetsTask> SendToolOffsets(Plotter plotter, CancellationTokenSource cts = null)
        {
            var toolOffsets = Plotter.MountPoints2ToolOffsets(plotter.MountPoints, plotter.MachineInfo);
            return SendToolOffsets(plotter.ConnectionInfo.ChannelInfo, toolOffsets, plotter.ControllerSettings, cts);
        }
    }
}

using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Properties;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace Quaneren.Core.IO
{
    /// <summary>
    /// Base for a pipe endpoint whose commands are the names of methods marked with
    /// NamedPipeApiMethodAttribute on a source object. Incoming data is looked up by method name,
    /// and outgoing commands are named after the calling method.
    /// </summary>
    public abstract class NamedPipeApiBase
    {
        public static readonly string EmptyData = "<Empty>";
        private const string UnableToReflectMethodNameMessage = "Unable to reflect on API method name.";
        private const string UnableToWriteMethodOnAnotherThread = "Writing an API method to the pipe must be done on the thread that's part of the dispatcher being used.";

        /// <summary>
        /// Subscribes to the pipe's DataReceived event, so this instance stays reachable from the
        /// pipe until Cleanup is called. A null log method falls back to the pipe's own
        /// ReportEvent.
        /// </summary>
        protected NamedPipeApiBase(Dispatcher dispatcher, object apiMethodSource, NamedPipeBase pipe, NamedPipeLogEventMethod logEventMethod)
        {
            Dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            ApiMethodSource = apiMethodSource ?? throw new ArgumentNullException(nameof(apiMethodSource));
            // The method table is built once here, so methods added to the source later are never
            // dispatched.
            ApiMethods = GetApiMethods(apiMethodSource);
            Pipe = pipe ?? throw new ArgumentNullException(nameof(pipe));
            Pipe.DataReceived += Pipe_DataReceived;

            LogEventMethod = logEventMethod ?? new NamedPipeLogEventMethod(Pipe.ReportEvent);
        }

        /// <summary>
        /// Call this function to cleanup the object instance.
        /// </summary>
        /// <remarks>
        /// Ensure that the calling code does not have a direct or indirect reference 
        /// to the object instance. Otherwise the object instance will not be garbage collected.
        /// </remarks>
        public void Cleanup()
        {
            // Without this, the pipe keeps the instance alive and keeps dispatching commands to
            // it.
            Pipe.DataReceived -= Pipe_DataReceived;
        }

        /// <summary>
        /// The Dispatcher associated with the main thread that received the incoming message.
        /// </summary>
        public Dispatcher Dispatcher { get; }

        /// <summary>
        /// The object instance that contains the methods with the NamedPipeApiMethodAttribute and is the source of the API methods.
        /// </summary>
        public object ApiMethodSource { get; }

        /// <summary>
        /// A dictionary containing the API method name as the key and the MethodInfo instance as the value.
        /// </summary>
        public ReadOnlyDictionary<string, MethodInfo> ApiMethods { get; }

        /// <summary>
        /// The named pipe object instance.
        /// </summary>
        public NamedPipeBase Pipe { get; }

        /// <summary>
        /// A callback function that is used to log API and non-API messages.
        /// </summary>
        public NamedPipeLogEventMethod LogEventMethod { get; }

        /// <summary>
        /// An optional list of intended API methods (NamedPipeApiAttribute Methods). This list is used to validate on Pipe Write 
        /// operations to ensure they only write intended methods. If null, validation is not performed. 
        /// </summary>
        public ReadOnlyCollection<string> SupportedApiMethods { get; set; }

        /// <summary>
        /// A method qualifies only with the attribute, exactly one NamedPipeBase parameter and a
        /// NamedPipeApiMethodResult return type. Any other signature is skipped without error, and
        /// its command then arrives as unknown.
        /// </summary>
        private static bool IsApiMethod(MethodInfo info)
        {
            if (info.GetCustomAttribute<NamedPipeApiMethodAttribute>() == null) { return false; }

            ParameterInfo[] parameters = info.GetParameters();
            if (parameters.Length != 1) { return false; }

            if (parameters[0].ParameterType != typeof(NamedPipeBase)) { return false; }

            if (info.ReturnType != typeof(NamedPipeApiMethodResult)) { return false; }

            return true;
        }

        /// <summary>
        /// Only non-public instance methods are scanned, so a public method with the attribute is
        /// never registered. ToDictionary throws on two qualifying overloads with the same name.
        /// </summary>
        private static ReadOnlyDictionary<string, MethodInfo> GetApiMethods(object apiMethodSource)
        {
            return new ReadOnlyDictionary<string, MethodInfo>(apiMethodSource.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(IsApiMethod)
                .ToDictionary(i => i.Name, i => i));
        }

        private void Pipe_DataReceived(object sender, NamedPipeDataEventArgs e)
        {
            // Another handler already consumed this message, so it is not dispatched twice.
            if (e.Handled) { return; }

            // Were we passed the name of an actual method??
            if (!ApiMethods.ContainsKey(e.Data))
            {
                // Unknown names stay unhandled so other subscribers can still claim the data.
                Pipe.ReportEvent(Resources.ReceivedUnknownCommand, e.Data, NamedPipeEventDirection.Receive, NamedPipeEventIcon.Warning);
                e.Handled = false;
                return;
            }

            // Invoke the method. Does it have optional data?
            if (ApiMethods[e.Data].Invoke(ApiMethodSource, new object[] { Pipe }) is NamedPipeApiMethodResult result)
            {
                // Get any associated data. This may be null
                object data = result.GetData();
                // If data is required but missing or whitespace, the method has already run. Its
                // processing step is skipped and the message is left unhandled.
                if (result.IsDataExpected)
                {
                    if (data == null || data is string && string.IsNullOrWhiteSpace(data as string))
                    {
                        Pipe.ReportEvent(Resources.ExpectedDataNotProvidedWithAPIMethod, null, NamedPipeEventDirection.None, NamedPipeEventIcon.Error);
                        return;
                    }
                }

                if (data != null) { Pipe.ReportEvent(e.Data, data.ToString(), NamedPipeEventDirection.Receive, NamedPipeEventIcon.Normal); }

                // Invoke the processing method if there is one.
                if (result.HasProcessingMethod)
                {
                    // The processing step is queued onto the dispatcher thread, so it runs after
                    // this handler returns and not on the pipe's receiving thread.
                    Dispatcher.BeginInvoke(new Action<NamedPipeBase>(result.InvokeProcessingMethod), Pipe);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Each skipped frame moves one level up the stack; the default of 1 takes the name of the
        /// method that called this one. Inlining or a different call depth changes which name is
        /// checked.
        /// </summary>
        protected bool ValidateApiMethod(int skipFrames = 1)
        {
            return ValidateApiMethod(new StackFrame(skipFrames).GetMethod().Name);
        }

        public bool ValidateApiMethod(string methodName)
        {
            // A null list means every method is allowed; otherwise the name must match exactly.
            return SupportedApiMethods == null || (SupportedApiMethods != null && SupportedApiMethods.Contains(methodName));
        }

        /// <summary>
        /// Writes the currently executing method as an API method.
        /// </summary>
        /// <returns>True if successful, False otherwise</returns>
        protected bool WriteApiMethod(bool skipValidation = false)
        {
            // A skip of 2 steps over ValidateApiMethod and this method, so the name checked is
            // that of the API method calling WriteApiMethod.
            if (!skipValidation && !ValidateApiMethod(2)) { return false; }

            // The command sent is the caller's own method name, so renaming that method changes
            // the wire protocol.
            string methodName = (new StackFrame(1).GetMethod().Name);

            // Unlike the overloads with data, this one does not check that it runs on the
            // dispatcher thread.
            if (Pipe.WriteAsync(methodName) == null)
            {
                LogEventMethod?.Invoke(methodName, null, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }
            else
            {
                LogEventMethod?.Invoke(methodName, null, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Normal);
                return true;
            }
        }

        /// <summary>
        /// Writes the currently executing method as an API method.
        /// </summary>
        /// <returns>True if successful, False otherwise</returns>
        protected bool WriteApiMethod(string data, bool skipValidation = false)
        {
            if (!skipValidation && !ValidateApiMethod(2)) { return false; }

            string methodName = (new StackFrame(1).GetMethod().Name);

            if (string.IsNullOrWhiteSpace(methodName))
            {
                LogEventMethod?.Invoke(methodName, UnableToReflectMethodNameMessage, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }

            // Writes must come from the dispatcher thread, otherwise the name and data writes from
            // different threads could interleave on the pipe.
            if (Thread.CurrentThread.ManagedThreadId != Dispatcher.Thread.ManagedThreadId)
            {
                LogEventMethod?.Invoke(methodName, UnableToWriteMethodOnAnotherThread, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }

            // The name is written first and the data follows, so the receiver reads them as a
            // pair. If the data write fails, the name has already been sent.
            if (Pipe.WriteAsync(methodName) == null)
            {
                LogEventMethod?.Invoke(methodName, null, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }

            if (Pipe.WriteAsync(data) == null)
            {
                LogEventMethod?.Invoke(methodName, data, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }
            else
            {
                LogEventMethod?.Invoke(methodName, data, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Normal);
                return true;
            }
        }

        /// <summary>
        /// Writes the currently executing method as an API method.
        /// </summary>
        /// <returns>True if successful, False otherwise</returns>
        protected bool WriteApiMethod(NamedPipeSerializableData data, bool skipValidation = false)
        {
            if (!skipValidation && !ValidateApiMethod(2)) { return false; }

            string methodName = (new StackFrame(1).GetMethod().Name);

            if (string.IsNullOrWhiteSpace(methodName))
            {
                LogEventMethod?.Invoke(methodName, UnableToReflectMethodNameMessage, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }

            if (Thread.CurrentThread.ManagedThreadId != Dispatcher.Thread.ManagedThreadId)
            {
                LogEventMethod?.Invoke(methodName, UnableToWriteMethodOnAnotherThread, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }

            if (Pipe.WriteAsync(methodName) == null)
            {
                LogEventMethod?.Invoke(methodName, null, NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }

            if (Pipe.WriteAsync(data) == null)
            {
                // data.ToString() is only reached after data was passed to WriteAsync, so a null
                // data here throws.
                LogEventMethod?.Invoke(methodName, data.ToString(), NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Error);
                return false;
            }
            else
            {
                LogEventMethod?.Invoke(methodName, data.ToString(), NamedPipeEventDirection.Transmit, NamedPipeEventIcon.Normal);
                return true;
            }
        }
    }
}

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

using Quaneren.Core;
using Quaneren.Core.Serialization;

using _ = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Core.Clipboard
{
    /// <summary>
    /// Exposes <see cref="System.Windows.Clipboard"/> methods that have built in retry policies to overcome
    /// the possibility that the clipboard is busy with another process.
    /// </summary>
    public static class ClipboardEx
    {
        #region Constants

        /// <summary>
        /// Three attempts with 333 ms pauses. A call that keeps failing sleeps twice, about 666 ms,
        /// before giving up, because no pause follows the last failure.
        /// </summary>
        private const int MaximumRetries = 3;
        private const int MillisecondsBetweenRetries = 333;

        #endregion Constants

        #region Private Methods

        /// <summary>
        /// Any exception counts as a busy clipboard. After the third failure the error box is shown
        /// once and defaultValue is returned, so callers cannot tell a failure from a genuine null
        /// or false result. The work runs on the calling thread, which WPF requires to be STA for
        /// clipboard access.
        /// </summary>
        private static T RetryAlgorithm<T>(Func<T> clipboardFunc, T defaultValue)
        {
            var retries = 0;
            while (retries < MaximumRetries)
            {
                try
                {
                    return clipboardFunc.Invoke();
                }
                catch (Exception)
                {
                    if (++retries >= MaximumRetries)
                    {
                        UniformMessageBox.ShowError(_.ClipboardAccessDenied);
                        break;
                    }
                }
                // Sometimes the clipboard is busy...
                Thread.Sleep(MillisecondsBetweenRetries);
            }
            return defaultValue;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Sets the text on the <see cref="System.Windows.Clipboard"/>.
        /// </summary>
        /// <param name="text">The text to set.</param>
        /// <param name="format">The text format.</param>
        public static void SetText(string text, TextDataFormat format = TextDataFormat.UnicodeText)
        {
            // The null result only satisfies the generic signature.
            RetryAlgorithm<object>(() =>
            {
                System.Windows.Clipboard.SetText(text, format);
                return null;
            }, null);
        }

        /// <summary>
        /// Sets the text on the <see cref="System.Windows.Clipboard"/> with no exceptions.
        /// </summary>
        /// <param name="text">The text to set.</param>
        /// <param name="format">The text format.</param>
        #region 13523 Exceptions in marker creation operation
        public static void SetTextQuiet(string text, TextDataFormat format = TextDataFormat.UnicodeText)
        {
            // Fire and forget: this returns before the text is set, shows no error box and drops
            // failures silently. The clipboard call is marshalled to the UI dispatcher, while the
            // pauses run on the worker thread so the UI is not blocked between attempts.
            Task.Factory.StartNew(() =>
            {
                var retries = 0;
                while (retries < MaximumRetries)
                {
                    if (retries > 0) Thread.Sleep(MillisecondsBetweenRetries);
                    Application.Current.Dispatcher?.Invoke(() =>
                    {
                        try
                        {
                            System.Windows.Clipboard.SetText(text, format);
                            // Raising the counter to the maximum ends the loop after a success.
                            retries = MaximumRetries;
                        }
                        catch (Exception)
                        {
                            // Dispatcher.Invoke is synchronous, so the loop check that follows
                            // sees this update.
                            ++retries;
                        }
                    });

                }
            });
        }
        #endregion 13523 Exceptions in marker creation operation

        /// <summary>
        /// Tries to get the text from the <see cref="System.Windows.Clipboard"/>.
        /// </summary>
        /// <param name="text">The text received from the clipboard.</param>
        /// <param name="format">The text format.</param>
        /// <returns>A value indicating whether text was received from the clipboard.</returns>
        public static bool TryGetText(out string text, TextDataFormat format = TextDataFormat.UnicodeText)
        {
            text = RetryAlgorithm(() => !System.Windows.Clipboard.ContainsText(format) ? null : System.Windows.Clipboard.GetText(format), null);
            // Whitespace-only text reports false, although it is still handed out through the out
            // parameter.
            return !string.IsNullOrWhiteSpace(text);
        }

        /// <summary>
        /// Checks whether the clipboard contains the specified format.
        /// </summary>
        /// <returns><see langword="true"/> if the clipboard contains the specified format; otherwise <see langword="false"/>.</returns>
        public static bool ContainsText(TextDataFormat format = TextDataFormat.UnicodeText)
        {
            return RetryAlgorithm(() => System.Windows.Clipboard.ContainsText(format), false);
        }

        /// <summary>
        /// Sets the data on the <see cref="System.Windows.Clipboard"/>.
        /// </summary>
        /// <param name="format">The clipboard format.</param>
        /// <param name="data">The data to set.</param>
        public static void SetData(string format, object data)
        {
            RetryAlgorithm<object>(() =>
            {
                System.Windows.Clipboard.SetData(format, data);
                return null;
            }, null);
        }

        /// <summary>
        /// Tries to get the data from the <see cref="System.Windows.Clipboard"/>.
        /// </summary>
        /// <param name="format">The clipboard data format.</param>
        /// <param name="data">The data received from the clipboard.</param>
        /// <returns>A value indicating whether data was received from the clipboard.</returns>
        public static bool TryGetData<T>(string format, out T data)
        {
            // Missing data and data of another type both report false, with data set to default.
            if (RetryAlgorithm<object>(() => !System.Windows.Clipboard.ContainsData(format) ? null : System.Windows.Clipboard.GetData(format), null) is T t1)
            {
                data = t1;
                return true;
            }
            else
            {
                data = default;
                return false;
            }
        }

        /// <summary>
        /// Checks whether the clipboard contains the specified format.
        /// </summary>
        /// <returns><see langword="true"/> if the clipboard contains the specified format; otherwise <see langword="false"/>.</returns>
        public static bool ContainsData(string format)
        {
            return RetryAlgorithm(() => System.Windows.Clipboard.ContainsData(format), false);
        }

        /// <summary>
        /// Clears the <see cref="System.Windows.Clipboard"/>.
        /// </summary>
        public static void Clear()
        {
            RetryAlgorithm<object>(() =>
            {
                System.Windows.Clipboard.Clear();
                return null;
            }, null);
        }

        /// <summary>
        /// Tries to receive an instance of <typeparamref name="T"/> from the clipboard.
        /// </summary>
        /// <returns>An instance of <typeparamref name="T"/> or <see langword="null"/> if none could be found.</returns>
        public static T GetContainerFromClipboard<T>(string clipboardFormat) where T : class
        {
            try
            {
                // The container is expected as an XML string stored under the given format.
                if (!TryGetData(clipboardFormat, out string cbdStr))
                {
                    return null;
                }
                using var stringReader = new StringReader(cbdStr);
                // DTDs are refused and no resolver is set, so clipboard XML cannot pull in
                // external entities or files.
                using var reader = new XmlTextReader(stringReader) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                return Operations.Read<T>(reader);
            }
            catch
            {
                // Malformed XML, or a container of another type, returns null just like an empty
                // clipboard.
                return null;
            }
        }

        #endregion Public Methods
    }
}

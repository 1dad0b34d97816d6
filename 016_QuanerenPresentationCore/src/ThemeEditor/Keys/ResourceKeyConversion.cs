/*
 * Converts C# text that declares string resource keys as "public static readonly string" fields
 * into properties backed by lazily created ComponentResourceKey instances. Text arrives in
 * InputText, either typed or read from a .cs or .txt file by Open. Convert rewrites it line by
 * line into ResultText, and CopyToClipboard puts ResultText on the clipboard as Unicode text. The
 * setters of InputText and ResultText refresh the can-execute state of Convert and Copy, so each
 * command is enabled only once its source text holds non-whitespace.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Presentation.Core.Clipboard;
using GalaSoft.MvvmLight.CommandWpf;
using Forms = System.Windows.Forms;

// ReSharper disable once CheckNamespace

namespace Quaneren.Presentation.Core.ThemeEditor.Keys
{
    [Obfuscation(Exclude = true)]
    public class ResourceKeyConversion
        : ObservableObject
    {
        private string _inputText;

        public string InputText
        {
            get { return _inputText; }
            set
            {
                Set(() => InputText, ref _inputText, value);
                // Re-evaluates CanConvert so the Convert command's enabled state follows the text
                // as it changes between empty, whitespace and real content.
                ConvertCommand.RaiseCanExecuteChanged();
            }
        }

        private string _resultText;

        public string ResultText
        {
            get { return _resultText; }
            set
            {
                Set(() => ResultText, ref _resultText, value);
                // Re-evaluates CanCopyToClipboard, so copying is enabled only after Convert has
                // produced non-whitespace output.
                CopyToClipboardCommand.RaiseCanExecuteChanged();
            }
        }

        #region Open Command

        private RelayCommand _openCommand;

        private void Open()
        {
            // Create dialog
            var dialog = new Forms.OpenFileDialog
            {
                Filter = "C# File (*.cs)|*.cs|" +
                         "Text Files (*.txt)|*.txt",
                FilterIndex = 1
            };

            // Check for OK
            if (dialog.ShowDialog() != Forms.DialogResult.OK)
                return;

            // The file is read as UTF-8 and assigned through the property rather than the field,
            // so Convert is re-evaluated. Cancelling the dialog returns early and leaves the
            // current text unchanged.
            using (var sr = new StreamReader(dialog.FileName, Encoding.UTF8))
                InputText = sr.ReadToEnd();
        }

        public RelayCommand OpenCommand
        {
            get
            {
                return _openCommand ?? (_openCommand = new RelayCommand(Open));
            }
        }

        #endregion

        #region Convert Command

        private RelayCommand _convertCommand;

        /// <summary>
        /// Emits a backing field and a ResourceKey property whose getter creates the key on first
        /// read. keyName must be at least one character long. For keyName "AccentKey" the field is
        /// "_accentKey", and the getter builds a ComponentResourceKey of AssetResourceKeys with the
        /// id "AccentKey".
        /// </summary>
        private static void GenerateResourceKey(StringBuilder builder, string keyName)
        {
            var variableName = "_" + keyName.Substring(0, 1).ToLower() + keyName.Substring(1, keyName.Length - 1);
            builder.AppendLine(string.Format("static ComponentResourceKey {0};", variableName));
            builder.AppendLine(string.Format("public static ResourceKey {0}", keyName));
            builder.AppendLine("{");
            builder.AppendLine(string.Format("\tget {{ return {0} ?? ({0} = new ComponentResourceKey(typeof(AssetResourceKeys), \"{1}\")); }}", variableName, keyName));
            builder.AppendLine("}");
            // A blank line separates consecutive generated members.
            builder.AppendLine("");
        }

        private void Convert()
        {
            // Create Sb
            var sb = new StringBuilder();

            // Iterate lines
            var lines = _inputText.Split('\n');
            // Only tab indentation is trimmed, so lines indented with spaces do not match the
            // declaration prefix below.
            var formattedLines = lines.Select(l => l.Trim('\t'));
            foreach (var line in formattedLines)
            {
                // Check for empty
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                // Check for resource key declaration
                const string originalResourceKeyAppend = "public static readonly string";
                if (!line.StartsWith(originalResourceKeyAppend))
                {
                    // Other lines are appended without a line break of their own. Because the
                    // input is split only on '\n', a trailing '\r' from CRLF input stays with each
                    // line.
                    sb.Append(line);
                    continue;
                }

                // Parse resource name
                var keyName = line.Substring(originalResourceKeyAppend.Length + 1);
                // Trace: "public static readonly string AccentKey = ..." becomes "AccentKey = ..."
                // after the prefix and its following space are skipped. '=' is then at index 10,
                // and taking 9 characters drops the space before it, leaving "AccentKey". The name
                // must be followed by exactly one space and then '='.
                var equalsIndex = keyName.IndexOf('=');
                keyName = keyName.Substring(0, equalsIndex - 1);

                // Add resource builder line
                GenerateResourceKey(sb, keyName);
            }

            // Set result text
            ResultText = sb.ToString();
        }

        private bool CanConvert()
        {
            // Whitespace-only input counts as empty. This also keeps Convert from running while
            // _inputText is still null.
            return !string.IsNullOrWhiteSpace(_inputText);
        }

        public RelayCommand ConvertCommand
        {
            get
            {
                // Cached on first use, so the instance bound in the view is the same one the
                // InputText setter notifies.
                return _convertCommand ?? (_convertCommand = new RelayCommand(Convert, CanConvert));
            }
        }
        #endregion

        #region CopyToClipboard Command
        private RelayCommand _copyToClipboardCommand;

        private void CopyToClipboard()
        {
            // Copy converted string into clipboard
            ClipboardEx.SetText(_resultText, TextDataFormat.UnicodeText);
        }

        private bool CanCopyToClipboard()
        {
            return !string.IsNullOrWhiteSpace(_resultText);
        }

        public RelayCommand CopyToClipboardCommand
        {
            get
            {
                return _copyToClipboardCommand ??
                       (_copyToClipboardCommand = new RelayCommand(CopyToClipboard, CanCopyToClipboard));
            }
        }

        #endregion
    }
}

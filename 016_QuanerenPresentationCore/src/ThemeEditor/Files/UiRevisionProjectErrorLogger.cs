/*
 * Collects error messages in the order they are logged. It exposes them both as the live list and
 * as one newline-joined string, and the XML reader logs into one shared instance while loading.
 */
using System.Collections.Generic;
using System.Text;

namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    public class UiRevisionProjectErrorLogger
    {
        public void Log(string errorMessage)
        {
            _errors.Add(errorMessage);
        }

        public List<string> Errors
        {
            get { return _errors; }
        }

        public string ErrorList
        {
            // The string is rebuilt on each get, and an empty log gives an empty string.
            get
            {
                var sb = new StringBuilder();
                foreach (var error in Errors)
                {
                    sb.AppendLine(error);
                }
                return sb.ToString();
            }
        }

        private readonly List<string> _errors = new List<string>();
    }
}

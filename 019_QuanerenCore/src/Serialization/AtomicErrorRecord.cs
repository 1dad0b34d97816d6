/*
 * Gathers formatted read-error messages and appends them to a log file under a framed header that
 * has a timestamp and a version string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Quaneren.Core.IO;

namespace Quaneren.Core.Serialization
{
    public class AtomicErrorRecord
    {
        readonly List<string> _errors = new List<string>();

        public List<string> Errors => _errors;

        public void Add(string format, params object[] args)
        {
            _errors.Add(string.Format(format, args));
        }

        public void WriteToFile(string fileName, string version)
        {
            // An empty record writes nothing, not even the header.
            if (Errors.Count == 0)
                return;

            using (FileUtilities.OpenStreamResult result = FileUtilities.CallabexOpenStream(fileName, FileMode.Append, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
            using (StreamWriter writer = new StreamWriter(result.Stream))
            {
                writer.WriteLine();
                writer.WriteLine();
                string border = new string('═', 80);
                string header = "Reading Errors - " + DateTime.Now.ToString(CultureInfo.InvariantCulture) + " - " + version;
                // The padding keeps the header line as wide as the 82-character frame: a
                // 50-character header gets 28 spaces, giving 2+50+28+2. Headers longer than 78
                // characters get no padding and overflow the frame.
                int cnt = Math.Max(0, 80 - header.Length - 2);
                string headerLine = "║ " + header + new string(' ', cnt) + " ║";
                writer.WriteLine("╔{0}╗", border);
                writer.WriteLine(headerLine);
                writer.WriteLine("╚{0}╝", border);

                foreach (string error in Errors)
                    writer.WriteLine(" - {0}", error);
            }
        }
    }
}

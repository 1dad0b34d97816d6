/*
 * Writes timestamped diagnostic text for the PostScript import into one of up to ten rotating log
 * files in the module data folder. LogPath picks the file to use. BeginDump and EndDump keep one
 * shared writer open while a reference count stays above zero; Write uses that writer when it
 * exists, otherwise it opens and closes the file on every call. The _continueLine flag carries
 * across calls, so only the first piece of each line gets a timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript
{
    public static class ImportLog
    {
        private static string _strLogPath;
        /// <summary>
        /// True when the last text written had no trailing line break, so the next write continues
        /// that line without a new timestamp.
        /// </summary>
        private static bool _continueLine;
        private static StreamWriter _streamWriterDump;
        /// <summary>
        /// Objects currently being dumped, keyed by the object itself, so a nested dump of the same
        /// object is refused.
        /// </summary>
        private static readonly SortedList SlDumpObjects;
        /// <summary>
        /// Number of BeginDump calls not yet matched by EndDump.
        /// </summary>
        private static int _dumpRef;

        public static string LogPath
        {
            get
            {
                // The cached path is reused only while the file still exists; if it is gone, the
                // search below runs again.
                if ((_strLogPath != null) && File.Exists(_strLogPath))
                    return _strLogPath;

                int i = 0;
                string dir = Core.Constants.QuanerenPatternSmithModuleDataPath("PostScript", "");
                string strLastPath = null;

                // Scans ImportLog00 to ImportLog09 for the first missing name. For example, if 00
                // and 01 exist and 02 does not, 01 is reused when it is under 100000 bytes;
                // otherwise 02 becomes a new file.
                for (; i < 10; i++)
                {
                    _strLogPath = Path.Combine(dir, string.Format(CultureInfo.InvariantCulture, "ImportLog{0:00}.txt", i));
                    if (!File.Exists(_strLogPath))
                    {
                        if (strLastPath != null)
                        {
                            FileInfo lastFileInfo = new FileInfo(strLastPath);

                            // Reuse the last file only if its size is less than 100k
                            if (lastFileInfo.Length < 100000)
                                _strLogPath = strLastPath;
                        }

                        break;
                    }
                    
                    strLastPath = _strLogPath;
                }

                // i reaches 10 only when all ten files exist.
                if (i == 10)
                {
                    // Too many to keep track of, just clear all and start over
                    i = 0;
                    for (; i < 10; i++)
                    {
                        _strLogPath = Path.Combine(dir, string.Format(CultureInfo.InvariantCulture, "ImportLog{0:00}.txt", i));
                        if (File.Exists(_strLogPath))
                        {
                            Core.IO.FileUtilities.DeleteFileAndWait(_strLogPath, false);
                        }
                    }
                    i = 0;
                    _strLogPath = Path.Combine(dir, string.Format(CultureInfo.InvariantCulture, "ImportLog{0:00}.txt", i));
                }
                return _strLogPath;
            }
            // Closes any open dump writer and opens an append writer on the new path without
            // changing the dump count.
            set
            {
                _strLogPath = value;
                if (_streamWriterDump != null)
                    _streamWriterDump.Close();

                _streamWriterDump = File.AppendText(_strLogPath);
            }
        }

        public static bool SystemOverride
        {
            get;
            set;
        }

        static ImportLog()
        {
            SlDumpObjects = new SortedList();
            SystemOverride = false;
        }

        private static void WriteToStream(StreamWriter sw, string str)
        {
            // A string ending in CR or LF completes the line, so the next call starts with a
            // timestamp.
            bool bContinueNextLine = str.EndsWith("\n") || str.EndsWith("\r");
            if (_continueLine)
            {
                sw.Write(str);
            }
            else
            {
                string str2 = $"{DateTime.Now:u}: {str}";
                sw.Write(str2);
            }

            _continueLine = !bContinueNextLine;
        }

        /// <summary>
        /// Returns false when obj is already registered. The caller should then skip the matching
        /// EndDump(obj), because that call decrements the count whether or not obj was registered.
        /// </summary>
        public static bool BeginDump(PostScriptObject obj)
        {
            if (SlDumpObjects.ContainsKey(obj))
                return false;

            SlDumpObjects.Add(obj, obj);
            BeginDump();
            return true;
        }

        public static void EndDump(PostScriptObject obj)
        {
            if (SlDumpObjects.ContainsKey(obj))
                SlDumpObjects.Remove(obj);

            EndDump();
        }

        public static void BeginDump()
        {
            if (_streamWriterDump == null)
                _streamWriterDump = File.AppendText(LogPath);
            _dumpRef++;
        }

        public static void EndDump()
        {
            // Unmatched calls can drive the count below zero; the <= 0 test still closes the
            // writer.
            _dumpRef--;
            if ((_streamWriterDump != null) && (_dumpRef <= 0))
            {
                _streamWriterDump.Close();
                _streamWriterDump = null;
            }
        }

        public static void Write(string str)
        {           
            if (_streamWriterDump != null)
            {
                try
                {
                    WriteToStream(_streamWriterDump, str);
                    _streamWriterDump.Flush();
                }
                catch(IOException)
                {
                    // Drops the shared writer so later writes fall back to opening the file per
                    // call, then rethrows.
                    _streamWriterDump.Close();
                    _streamWriterDump = null;
                    throw;
                }
            }
            else
            {
                // With no dump open, each call opens, appends to and closes the file.
                using(StreamWriter sw = File.AppendText(LogPath))
                {
                    WriteToStream(sw, str);
                }
            }
        }

        public static void Write(object obj)
        {
            Write(obj.ToString());
        }

        public static void Write(string str, params object[] args)
        {
            // Invariant culture keeps formatted numbers the same on every machine.
            Write(string.Format(CultureInfo.InvariantCulture, str, args));
        }

        public static void WriteLine(string str)
        {
            Write(str + "\r\n");
        }

        public static void WriteLine(string str, params object[] args)
        {
            Write(string.Format(CultureInfo.InvariantCulture, str, args) + "\r\n");
        }

    }
}

/*
 * Reads and writes INI data in two separate ways. Instance methods send each key and section to
 * the Windows profile functions, using one file path fixed at construction. The static ReadFile
 * and WriteFile instead parse or emit a whole file as a list of IniFileSection objects, opened
 * through FileUtilities.CallabexOpenStream. When no section is given, the instance methods use the
 * executing assembly's name as the section. When no path is given, the file is that name plus
 * ".ini", resolved against the current directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Quaneren.Core.IO
    {
    /// <summary>
    /// Reads and writes INI files, either through the Windows profile API
    /// or by parsing the whole file into sections.
    /// </summary>
    public class IniFile
        {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string Default, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Held as a full path, because the profile functions treat a bare file name as relative to
        /// the Windows directory.
        /// </summary>
        private readonly string _path;
        private readonly string _exe = Assembly.GetExecutingAssembly().GetName().Name;

        public IniFile(string iniPath = null)
            {
            _path = new FileInfo(iniPath ?? _exe + ".ini").FullName;
            }

        public string Read(string key, string section = null)
            {
            var retVal = new StringBuilder(255);
            // The buffer holds at most 254 characters plus the terminator, so longer values come
            // back cut short. A missing key returns the empty default.
            GetPrivateProfileString(section ?? _exe, key, "", retVal, 255, _path);
            return retVal.ToString();
            }

        public void Write(string key, string value, string section = null)
            {
            WritePrivateProfileString(section ?? _exe, key, value, _path);
            }

        public void DeleteKey(string key, string section = null)
            {
            // A null value makes the profile API remove the key.
            Write(key, null, section ?? _exe);
            }

        public void DeleteSection(string section = null)
            {
            // A null key makes the profile API remove the whole section.
            Write(null, null, section ?? _exe);
            }

        public bool KeyExists(string key, string section = null)
            {
            // A key that is present with an empty value also reports false, since Read returns ""
            // in both cases.
            return Read(key, section).Length > 0;
            }

        #region New backward-compatible function usage
        public static IReadOnlyList<IniFileSection> ReadFile(string fileName)
            {
            var iniContent = new List<IniFileSection>();
            using (var result = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true))
                using (var reader = new StreamReader(result.Stream))
                    {
                    // Keys that appear before the first header are collected under a section with
                    // an empty name.
                    var section = new IniFileSection(string.Empty);
                    while (!reader.EndOfStream)
                        {
                        var line = reader.ReadLine();
                        if (!string.IsNullOrWhiteSpace(line))
                            {
                            var trimmedLine = line.Trim();
                            // Lines whose first non-blank character is # or ; are whole-line
                            // comments and are skipped.
                            if (!trimmedLine[0].Equals('#') && !trimmedLine[0].Equals(';'))
                                {
                                // Strip off the comments
                                var commentOffset1 = trimmedLine.IndexOf(';', 1);
                                var commentOffset2 = trimmedLine.IndexOf('#', 1);
                                int commentOffset;
                                // When both markers occur, the earlier one wins. Otherwise Max
                                // picks the one that was found, since the other is -1. For
                                // example, "a=1 ;x #y" is cut at 4, giving "a=1".
                                if (commentOffset1 >= 0 && commentOffset2 >= 0)
                                    commentOffset = Math.Min(commentOffset1, commentOffset2);
                                else
                                    commentOffset = Math.Max(commentOffset1, commentOffset2);

                                if (commentOffset >= 0)
                                    trimmedLine = trimmedLine.Substring(0, commentOffset).Trim();

                                if (trimmedLine[0].Equals('['))
                                    {
                                    // Ignore sections without keys
                                    if (section.Values.Any())
                                        iniContent.Add(section);
                                    // The last character is dropped on the assumption that it is
                                    // ']', so "[Main]" becomes "Main". A section with no keys is
                                    // discarded here, and repeated names give separate entries.
                                    section = new IniFileSection(trimmedLine.Substring(1, trimmedLine.Length - 2).Trim());
                                    }
                                else
                                    {
                                    var curValue = trimmedLine.Split(new[] { '=' });
                                    // Lines with no '=' or with more than one are ignored. For
                                    // example, "url=a=b" splits into three parts and is skipped.
                                    if (curValue.Length == 2)
                                        {
                                        var curKey = curValue[0].Trim();
                                        var curVal = curValue[1].Trim();
                                        // Pairs with an empty key or an empty value are dropped.
                                        if (!string.IsNullOrEmpty(curKey) && !string.IsNullOrEmpty(curVal))
                                            section.AddValue(curKey, curVal);
                                        }
                                    }
                                }
                            }
                        }
                    // The final section is only added here, after the loop ends.
                    if (section.Values.Any())
                        iniContent.Add(section);
                    }
            return iniContent;
            }

        public static void WriteFile(string fileName, string commentHeader, IReadOnlyCollection<IniFileSection> sections)
            {
            // FileMode.Create truncates any existing file.
            using (var result = FileUtilities.CallabexOpenStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, 3, 100, true))
                using (var writer = new StreamWriter(result.Stream))
                    {
                    if (!string.IsNullOrEmpty(commentHeader))
                        {
                        writer.WriteLine(commentHeader);
                        writer.WriteLine();
                        }
                    foreach (var section in sections)
                        {
                        // A nameless section gets no header. Read back, its keys join whichever
                        // section precedes it, unless it is written first.
                        if (!string.IsNullOrEmpty(section.Name))
                            writer.WriteLine("[" + section.Name + "]");
                        foreach (var pair in section.Values)
                            writer.WriteLine(pair.Key + " = " + pair.Value);
                        writer.WriteLine();
                        }
                    }
            }
        #endregion
        }
    }

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Operators;
using Quaneren.Conversion.PostScript.Procedures;
using Quaneren.Core.Geometry;

//Reference: PostScript Language Reference Manual 3rd Edition, 3.2 Syntax

namespace Quaneren.Conversion.PostScript
{
    /// <summary>
    /// Reads PostScript source from a file object and turns it into objects: numbers, names,
    /// strings, procedures ({ } gives a procedure pushed when executed) and the array and
    /// dictionary brackets ([ and &lt;&lt; push a mark, ] and &gt;&gt; collect the objects above it).
    /// Load runs every object through the context as it is read, so operators reading the current
    /// file see the data that follows their own code.
    /// </summary>
    public class PostScriptScanner
    {
        private readonly PostScriptContext _postScriptContext;
        private bool _readBoundingBox;

        public PostScriptScanner(PostScriptContext postScriptContext)
        {
            _postScriptContext = postScriptContext;
        }

        public PostScriptScanner(PostScriptContext postScriptContext, TextReader reader)
        {
            _postScriptContext = postScriptContext;
            if (reader != null)
                CurrentFile = new PostScriptTextFile(reader);
        }

        /// <summary>
        /// The file being read.
        /// </summary>
        public PostScriptFile CurrentFile { get; private set; }

        #region Loading

        /// <summary>
        /// Reads and executes the whole source. An error is logged and reading goes on with the
        /// next object; quit ends the source. Returns false when any error occurred.
        /// </summary>
        public bool Load(TextReader reader)
        {
            return Run(new PostScriptTextFile(reader));
        }

        /// <summary>
        /// Loads a PostScript or EPS file: a DOS EPS binary header is skipped to its PostScript
        /// section, the %%BoundingBox comment sets the graphics' bounding points (everything is
        /// kept when there is none) and the import log of this load is written to dumpFileName.
        /// </summary>
        public bool LoadEps(StreamReader reader, string dumpFileName)
        {
            try
            {
                ImportLog.LogPath = dumpFileName;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                // The dump goes to the default import log when the file cannot be written.
            }

            ImportLog.BeginDump();
            try
            {
                if (_postScriptContext.CurrentGraphics != null)
                {
                    _postScriptContext.CurrentGraphics.BoundingPoints = new[]
                    {
                        new Point2d(-UnboundedExtent, -UnboundedExtent),
                        new Point2d(UnboundedExtent, UnboundedExtent)
                    };
                }

                _readBoundingBox = true;
                return Load(SkipDosEpsHeader(reader));
            }
            finally
            {
                _readBoundingBox = false;
                ImportLog.EndDump();
            }
        }

        /// <summary>
        /// Reads and executes the objects of file.
        /// </summary>
        internal bool Run(PostScriptFile file)
        {
            CurrentFile = file;
            _postScriptContext.PushScanner(this);
            bool success = true;
            try
            {
                while (true)
                {
                    try
                    {
                        PostScriptObject obj = GetNextObject();
                        if (obj == null)
                            break;
                        _postScriptContext.Execute(obj);
                    }
                    catch (PsxmlQuitException)
                    {
                        break;
                    }
                    catch (PostScriptParseException e)
                    {
                        ImportLog.WriteLine("Error: " + e.Message);
                        success = false;
                    }
                }
            }
            finally
            {
                _postScriptContext.PopScanner();
            }
            return success;
        }

        /// <summary>
        /// Half the side, in points, of the bounds used when a file names no bounding box.
        /// </summary>
        private const double UnboundedExtent = 1E7;

        /// <summary>
        /// A DOS EPS file starts with C5 D0 D3 C6 and the offset and length of its PostScript
        /// section; a reader of just that section is returned. Any other file is returned as it
        /// is.
        /// </summary>
        private static TextReader SkipDosEpsHeader(StreamReader reader)
        {
            Stream stream = reader.BaseStream;
            if (stream == null || !stream.CanSeek)
                return reader;

            long start = stream.Position;
            var header = new byte[12];
            int read = stream.Read(header, 0, header.Length);
            if (read == header.Length && header[0] == 0xC5 && header[1] == 0xD0 && header[2] == 0xD3 && header[3] == 0xC6)
            {
                int offset = BitConverter.ToInt32(header, 4);
                int length = BitConverter.ToInt32(header, 8);
                stream.Seek(start + offset, SeekOrigin.Begin);
                var section = new byte[length];
                int total = 0;
                int n;
                while (total < length && (n = stream.Read(section, total, length - total)) > 0)
                    total += n;
                return new StreamReader(new MemoryStream(section, 0, total), Encoding.Default);
            }

            stream.Seek(start, SeekOrigin.Begin);
            reader.DiscardBufferedData();
            return reader;
        }

        #endregion

        #region Scanning

        /// <summary>
        /// The next object of the current file, or null at its end.
        /// </summary>
        public PostScriptObject GetNextObject()
        {
            if (CurrentFile == null)
                return null;

            PostScriptObject obj = ReadObject(out bool closeBrace);
            if (closeBrace)
                throw new PostScriptParseException("syntaxerror: unmatched }", "syntaxerror");
            return obj;
        }

        private PostScriptObject ReadObject(out bool closeBrace)
        {
            closeBrace = false;
            while (true)
            {
                int c = Read();
                switch (c)
                {
                    case -1:
                        return null;
                    case ' ':
                    case '\t':
                    case '\r':
                    case '\n':
                    case '\f':
                    case 0:
                        continue;
                    case '%':
                        ReadComment();
                        continue;
                    case '(':
                        return new PostScriptString(ReadLiteralString());
                    case ')':
                        throw new PostScriptParseException("syntaxerror: unmatched )", "syntaxerror");
                    case '<':
                    {
                        int next = Read();
                        if (next == '<')
                            return new PostScriptMark();
                        if (next == '~')
                            return new PostScriptString(ReadAscii85String());
                        Unread(next);
                        return new PostScriptString(ReadHexString());
                    }
                    case '>':
                        if (Read() != '>')
                            throw new PostScriptParseException("syntaxerror: unexpected >", "syntaxerror");
                        return new DictionaryEnd();
                    case '[':
                        return new PostScriptMark();
                    case ']':
                        return new ArrayEnd();
                    case '{':
                        return ReadProcedure();
                    case '}':
                        closeBrace = true;
                        return null;
                    case '/':
                    {
                        int next = Read();
                        if (next == '/')
                            return LookupImmediateName(ReadRegularToken(Read()));
                        return new PostScriptName("/" + ReadRegularToken(next));
                    }
                    default:
                    {
                        string token = ReadRegularToken(c);
                        return (PostScriptObject)PostScriptNumber.Parse(token) ?? new PostScriptName(token);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the body of a procedure up to its closing brace.
        /// </summary>
        private PostScriptObject ReadProcedure()
        {
            var commands = new List<PostScriptObject>();
            while (true)
            {
                PostScriptObject obj = ReadObject(out bool closeBrace);
                if (closeBrace)
                    return new PostScriptPushProcedure(new PostScriptDefineProcedure(commands));
                if (obj == null)
                    throw new PostScriptParseException("EOF!");
                commands.Add(obj);
            }
        }

        private PostScriptObject LookupImmediateName(string name)
        {
            PostScriptObject value = _postScriptContext.Lookup(name);
            if (value == null)
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "undefined: //{0}", name), "undefined");
            return value;
        }

        /// <summary>
        /// Reads a name or number starting with first. A white-space character ending it is
        /// consumed (CR LF as one), a delimiter is left for the next token.
        /// </summary>
        private string ReadRegularToken(int first)
        {
            var token = new StringBuilder();
            int c = first;
            while (c >= 0)
            {
                if (IsWhiteSpace(c))
                {
                    if (c == '\r')
                    {
                        int next = Read();
                        if (next != '\n')
                            Unread(next);
                    }
                    break;
                }
                if (IsDelimiter(c))
                {
                    Unread(c);
                    break;
                }
                token.Append((char)c);
                c = Read();
            }
            return token.ToString();
        }

        /// <summary>
        /// Reads a comment to the end of its line; with LoadEps the first valid %%BoundingBox sets
        /// the bounding points.
        /// </summary>
        private void ReadComment()
        {
            var comment = new StringBuilder();
            int c;
            while ((c = Read()) >= 0 && c != '\r' && c != '\n')
                comment.Append((char)c);

            const string boundingBox = "%BoundingBox:";
            string text = comment.ToString();
            if (!_readBoundingBox || !text.StartsWith(boundingBox, StringComparison.Ordinal))
                return;

            string[] parts = text.Substring(boundingBox.Length).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var values = new double[4];
            if (parts.Length < 4)
                return;
            for (int i = 0; i < 4; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return;
            }

            if (_postScriptContext.CurrentGraphics != null)
                _postScriptContext.CurrentGraphics.BoundingPoints = new[] { new Point2d(values[0], values[1]), new Point2d(values[2], values[3]) };
            _readBoundingBox = false;
        }

        /// <summary>
        /// Reads a ( ) string after its opening parenthesis: balanced parentheses are kept, and
        /// backslash escapes (\n \r \t \b \f \\ \( \) \ddd, and a backslash before a line end,
        /// which is dropped) are decoded.
        /// </summary>
        private string ReadLiteralString()
        {
            var str = new StringBuilder();
            int depth = 0;
            while (true)
            {
                int c = Read();
                if (c < 0)
                    throw new PostScriptParseException("EOF!");
                if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    if (depth == 0)
                        return str.ToString();
                    depth--;
                }
                else if (c == '\\')
                {
                    c = Read();
                    switch (c)
                    {
                        case 'n': str.Append('\n'); continue;
                        case 'r': str.Append('\r'); continue;
                        case 't': str.Append('\t'); continue;
                        case 'b': str.Append('\b'); continue;
                        case 'f': str.Append('\f'); continue;
                        case '\r':
                        {
                            int next = Read();
                            if (next != '\n')
                                Unread(next);
                            continue;
                        }
                        case '\n':
                            continue;
                        case -1:
                            throw new PostScriptParseException("EOF!");
                    }
                    if (c >= '0' && c <= '7')
                    {
                        int value = c - '0';
                        for (int i = 0; i < 2; i++)
                        {
                            int next = Read();
                            if (next < '0' || next > '7')
                            {
                                Unread(next);
                                break;
                            }
                            value = value * 8 + next - '0';
                        }
                        str.Append((char)(value & 0xFF));
                        continue;
                    }
                }
                str.Append((char)c);
            }
        }

        /// <summary>
        /// Reads a &lt; &gt; string after its opening bracket: pairs of hexadecimal digits, white
        /// space skipped, a final lone digit taken as followed by 0.
        /// </summary>
        private string ReadHexString()
        {
            var text = new StringBuilder();
            int c;
            while ((c = Read()) != '>')
            {
                if (c < 0)
                    throw new PostScriptParseException("EOF!");
                text.Append((char)c);
            }

            var filter = new PostScriptASCIIHexFilter(new PostScriptFileFromString(new PostScriptString(text.ToString()), -1, new PostScriptString("")));
            return ReadAll(filter);
        }

        /// <summary>
        /// Reads a &lt;~ ~&gt; string after its opening bracket and decodes it.
        /// </summary>
        private string ReadAscii85String()
        {
            var text = new StringBuilder();
            while (true)
            {
                int c = Read();
                if (c < 0)
                    throw new PostScriptParseException("EOF!");
                if (c == '~')
                {
                    if (Read() != '>')
                        throw new PostScriptParseException("syntaxerror: ~ without > in ASCII85 string", "syntaxerror");
                    break;
                }
                text.Append((char)c);
            }

            var filter = new PostScriptASCII85Filter(new PostScriptFileFromString(new PostScriptString(text.ToString()), -1, new PostScriptString("")));
            return ReadAll(filter);
        }

        private static string ReadAll(PostScriptFile file)
        {
            var str = new StringBuilder();
            int c;
            while ((c = file.Read()) >= 0)
                str.Append((char)c);
            return str.ToString();
        }

        private int Read()
        {
            return CurrentFile.Read();
        }

        private void Unread(int c)
        {
            CurrentFile.Unread(c);
        }

        private static bool IsWhiteSpace(int c)
        {
            return c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f' || c == 0;
        }

        private static bool IsDelimiter(int c)
        {
            return c == '(' || c == ')' || c == '<' || c == '>' || c == '[' || c == ']' || c == '{' || c == '}' || c == '/' || c == '%';
        }

        #endregion

        #region Array and dictionary brackets

        /// <summary>
        /// ]: the objects above the topmost mark become an array, in the order they were pushed.
        /// </summary>
        private class ArrayEnd : Operator
        {
            public override void Execute(PostScriptContext postScriptContext)
            {
                List<PostScriptObject> objects = PopToMark(postScriptContext);
                postScriptContext.Push(new PostScriptObjectArray { Objects = objects });
            }

            public override void Dump()
            {
                ImportLog.Write("]");
            }
        }

        /// <summary>
        /// &gt;&gt;: the objects above the topmost mark, taken as key value pairs, become a
        /// dictionary.
        /// </summary>
        private class DictionaryEnd : Operator
        {
            public override void Execute(PostScriptContext postScriptContext)
            {
                List<PostScriptObject> objects = PopToMark(postScriptContext);
                if (objects.Count % 2 != 0)
                    throw new PostScriptParseException("rangecheck: odd number of objects in << >>", "rangecheck");

                var dict = new PostScriptDictionary(objects.Count / 2);
                for (int i = 0; i < objects.Count; i += 2)
                    dict.Push(objects[i + 1], objects[i]);
                postScriptContext.Push(dict);
            }

            public override void Dump()
            {
                ImportLog.Write(">>");
            }
        }

        private static List<PostScriptObject> PopToMark(PostScriptContext postScriptContext)
        {
            int count = postScriptContext.CountToMark();
            if (count >= postScriptContext.StackCount || !(postScriptContext.ObjectStack.ToArray()[count] is PostScriptMark))
                throw new PostScriptParseException("unmatchedmark", "unmatchedmark");

            List<PostScriptObject> objects = count > 0 ? postScriptContext.Pop(count) : new List<PostScriptObject>();
            postScriptContext.Pop();
            objects.Reverse();
            return objects;
        }

        #endregion
    }
}

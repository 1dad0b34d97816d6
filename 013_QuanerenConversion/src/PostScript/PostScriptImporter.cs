/*
 * Runs a PostScript or EPS stream through a scanner and context that draw into a graphics object,
 * then turns the collected entities into a centred Pattern. The scanner, context and graphics are
 * created lazily in a chain. Scanner needs PostScriptContext, which needs ContextGraphics and the
 * init script paths, which in turn needs Options. For this reason Options must be set before any
 * of them is first read. Each import drops all three so they are rebuilt, and callers may inject
 * their own through the public setters. A failed or empty parse raises PostScriptParseException. A
 * failed parse that still yields entities shows a warning and logs the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Conversion.PostScript.Graphics;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Conversion.Properties;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;

namespace Quaneren.Conversion.PostScript
{
    public class PostScriptImporter
    {
        /// <summary>
        /// Backing fields for the lazily created properties below; null means the object is created
        /// on the next read.
        /// </summary>
        private EntityCollection _entities;
        private Core4Graphics _graphics;
        private PostScriptContext _postScriptContext;
        private PostScriptScanner _scanner;

        /// <summary>
        /// Both init scripts are looked for in a PostScript subfolder next to the executing
        /// assembly; if that folder name is blank, ScriptPaths stays null and is still handed to
        /// the context.
        /// </summary>
        public PostScriptImporter()
        {
            string dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!string.IsNullOrWhiteSpace(dllPath))
            {
                ScriptPaths = new List<string>
                {
                    Path.Combine(dllPath, "PostScript\\AIinit.ps"),
                    Path.Combine(dllPath, "PostScript\\systeminit.ps")
                };
            }
        }

        /// <summary>
        /// File dialog filter: a label, a bar, then the patterns separated by semicolons.
        /// </summary>
        public static string Filter { get => "PostScript (*.eps, *.ps)|*.eps;*.ps"; }
        public static string Name { get => "PostScript"; }
        private List<string> ScriptPaths { get; }

        /// <summary>
        /// Parses the stream and chooses an outcome from whether parsing passed and whether any
        /// entity came out. It then rebuilds two-point poly entities as lines and returns the
        /// centred pattern. The file name is used only to place the dump file.
        /// </summary>
        public Pattern ImportPostScript(string fileName, Stream stream, PostScriptImportOptions options = null)
        {
            // Default the PostScript file options.
            if (options == null)
                options = new PostScriptImportOptions();

            // Everything from the first dot of the file name onward is replaced, so "a.b.eps" dumps
            // to "a.txt" in the same folder; a name with no dot just gets ".txt" appended.
            string dumpFileName = Path.Combine(Path.GetDirectoryName(fileName) ?? string.Empty, Path.GetFileName(fileName).Split('.')[0] + ".txt");
            // Set before anything reads ContextGraphics, because the graphics object takes the
            // options only when it is first created. The graphics, context and scanner of an
            // earlier import are dropped, so they are created again for this file and its options.
            Options = options;
            _graphics = null;
            _postScriptContext = null;
            _scanner = null;

            StreamReader templateReader = new StreamReader(stream);

            // Emptied before the scan so nothing from an earlier import remains; it is refilled
            // from the new graphics below.
            Entities.Clear();
            bool pass = Scanner.LoadEps(templateReader, dumpFileName);

            // Dump postscript state.
            PostScriptContext.DumpStack();

            // The setter copies the graphics' entities into the importer's own collection instead
            // of keeping the graphics' collection itself.
            Entities = ContextGraphics.Entities;
            bool atLeastOnePath = Entities.Count > 0;

            // Dump postscript state.
            PostScriptContext.DumpStack();

            // Outcomes: failed and empty throws; failed with entities warns, dumps the
            // dictionaries and carries on; passed and empty throws a different message; passed
            // with entities goes straight on.
            if (!pass && !atLeastOnePath)
            {
                PostScriptContext.DumpStack();
                throw new PostScriptParseException(Resources.PostScriptFileUnsuccessful);
            }

            if (!pass)
            {
                UniformMessageBox.ShowWarning(Resources.PostScriptFileUnsuccessfulSomeElements);
                DumpDictionaries();
            }

            if (pass && !atLeastOnePath)
                throw new PostScriptParseException(Resources.PostScriptFileSuccessfulNoPaths);

            // A poly entity with exactly two points is one segment, so it is rebuilt as a
            // LineEntity from its start and end, keeping layers, seam and dynamic entities;
            // replacing by index keeps the entity order.
            for (var i = 0; i < Entities.Count; i++)
            {
                if (Entities[i] is PolyEntity polyEntity && polyEntity.Points.Count() == 2)
                {
                    LineEntity line = new LineEntity(polyEntity.Layer, polyEntity.SecondaryLayers, polyEntity.Start, polyEntity.End,
                        polyEntity.Seam, polyEntity.DynamicEntities, null, -1);
                    Entities[i] = line;
                }
            }

            return new Pattern(Entities).CenterEntities().WithCounterClockwisePerimeter();
        }

        private PostScriptImportOptions Options { get; set; }

        /// <summary>
        /// Reading creates an empty collection on first use, and setting copies the items in. A
        /// null value leaves the collection empty.
        /// </summary>
        public EntityCollection Entities
        {
            get => _entities ?? (_entities = new EntityCollection());
            set
            {
                // Going through the getter guarantees _entities exists before AddRange below.
                Entities.Clear();
                if (value == null)
                    return;
                _entities.AddRange(value);
            }
        }
        public Core4Graphics ContextGraphics
        {
            // The graphics take Options when created, so reading this before ImportPostScript has
            // set Options passes null.
            get => _graphics ?? (_graphics = new Core4Graphics(Options));
            set => _graphics = value;
        }
        public PostScriptContext PostScriptContext
        {
            // Reading the context also creates the graphics if needed, so the context and
            // ContextGraphics share one instance.
            get => _postScriptContext ?? (_postScriptContext = new PostScriptContext(ContextGraphics, ScriptPaths));
            set => _postScriptContext = value;
        }
        public PostScriptScanner Scanner
        {
            get => _scanner ?? (_scanner = new PostScriptScanner(PostScriptContext));
            set => _scanner = value;
        }

        /// <summary>
        /// Writes each dictionary on the context's dictionary stack to the import log, from the
        /// highest index down to 0, between BeginDump and EndDump.
        /// </summary>
        private void DumpDictionaries()
        {
            ImportLog.BeginDump();
            ImportLog.WriteLine("\nDict Dump:");

            for (int i = PostScriptContext.Dictionaries.Count - 1; i >= 0; i--)
            {
                PostScriptDictionary dict = PostScriptContext.Dictionaries[i];
                ImportLog.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,3}: ", i));
                // Indices 0, 1 and 2 are labelled systemdict, globaldict and userdict; higher
                // indices get only their number.
                switch (i)
                {
                    case 0:
                        ImportLog.Write("systemdict ");
                        break;
                    case 1:
                        ImportLog.Write("globaldict ");
                        break;
                    case 2:
                        ImportLog.Write("userdict ");
                        break;
                }
                // A null slot still gets its index line but nothing after it.
                dict?.Dump();
            }
            ImportLog.EndDump();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using Quaneren.Conversion.Cmd;
using Quaneren.Conversion.Properties;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Conversion.Pan
{
    using Project = Quaneren.Core.Project;

    /// <summary>
    /// Imports a PAN file with the XML file chosen for it.
    /// <para>
    /// The PAN file is an Eastman command stream, in the CMD file's commands and columns with
    /// lengths in centimetres: MTRL starts a section, a material named by its columns 10 to 19;
    /// PANO starts a panel of that section named by the rest of its line; FACE 1 marks the panel
    /// face down, so it is read mirrored and mirrored back; WARP gives the panel's warp direction in
    /// its X and Y columns; ENDS ends the file. The other commands draw the panel as in a CMD file,
    /// and its lines on the cut tools are its named lines, which make its perimeter.
    /// </para>
    /// <para>
    /// The XML file goes through the PanFileXslt stylesheet (names in lower case, no namespaces,
    /// trimmed values) and is read as a root whose "name" is the document name, holding
    /// section elements (name, color "#RRGGBB") of panel elements (name, quota, multiplier, step
    /// and tilt of the rotation in degrees, fill and copy colours), each holding seam elements
    /// (width, one per perimeter line in order) and label elements (a, b, x, y, height); and align
    /// elements (to "warp" or "weft", angle in degrees, panels by name) that start the copies of
    /// their panels with the warp along the material's length or width, turned by the angle.
    /// Lengths are in centimetres as in the PAN file.
    /// </para>
    /// </summary>
    public class PanImporter
    {
        private readonly XmlDocument _xmlDocument;
        private readonly CmdImportOptions _cmdOptions = new CmdImportOptions();

        /// <summary>
        /// The commands for the CMD reader in file order, each with the panel it draws (none before
        /// the first panel).
        /// </summary>
        private readonly List<KeyValuePair<PanPattern, List<string>>> _panelCommands = new List<KeyValuePair<PanPattern, List<string>>>();

        private readonly List<PanAlignOption> _alignOptions = new List<PanAlignOption>();
        private MaterialContent _content;
        private string _section;
        private PanPattern _panel;
        private string _readError;

        public PanImporter(ImportLayers importLayers, XmlDocument xmlDocument)
        {
            _xmlDocument = xmlDocument;
            MaterialNames = new List<string>();
            MaterialColors = new Dictionary<string, HSLColor>();
        }

        public string DocumentName { get; private set; }

        /// <summary>
        /// The named sections of the PAN file in file order.
        /// </summary>
        public List<string> MaterialNames { get; }

        public Dictionary<string, HSLColor> MaterialColors { get; }

        /// <summary>
        /// What the import left out, for the user.
        /// </summary>
        public List<string> Warnings { get; } = new List<string>();

        /// <summary>
        /// One pattern for each panel that draws something, with its section as its material.
        /// </summary>
        public List<Pattern> BuildPatterns(Stream stream, string fileName, MaterialGroup rootGroup)
        {
            Read(stream, fileName);
            return _content.SectionPatterns
                .SelectMany(s => s.Value.Where(p => p._panEntities.Count + p._entityCollection.Count > 0).Select(p => BuildPattern(p, s.Key)))
                .ToList();
        }

        /// <summary>
        /// Reads the PAN file, its panels' entities and the XML file into the PAN model.
        /// </summary>
        internal void Read(Stream stream, string fileName)
        {
            _content = new MaterialContent { AllPatterns = new List<PanPattern>(), SectionPatterns = new Dictionary<string, List<PanPattern>>() };
            _section = string.Empty;
            ReadPan(stream);
            ReadEntities(fileName);
            ReadXml();
        }

        #region PAN file

        private void ReadPan(Stream stream)
        {
            var reader = new StreamReader(stream);
            var state = CmdState.EC_BASE;
            var command = new List<string>();
            EastmanError error;
            do
            {
                error = ReadLine(reader, out var line);
                if (error == EastmanError.ReadLine)
                    throw new ImportException(string.Format(Resources.PanFileReadError, Environment.NewLine, _readError));

                // A line opening a command, or the end of the file, ends the command before it; the
                // lines after a command are its arguments.
                bool opensCommand = error == EastmanError.NoError && GetCommand(line) != CmdCommands.NO_CMD;
                if (state == CmdState.EC_INARGS && (opensCommand || error == EastmanError.Eof))
                    state = ExecuteCommand(command);

                if (opensCommand && state != CmdState.EC_ATEND)
                {
                    command = new List<string> { line };
                    state = CmdState.EC_INARGS;
                }
                else if (error == EastmanError.NoError && state == CmdState.EC_INARGS)
                {
                    command.Add(line);
                }
            }
            while (error == EastmanError.NoError && state != CmdState.EC_ATEND);
        }

        private EastmanError ReadLine(TextReader reader, out string line)
        {
            try
            {
                line = reader.ReadLine();
                return line == null ? EastmanError.Eof : EastmanError.NoError;
            }
            catch (Exception e) when (e is IOException || e is System.Text.DecoderFallbackException)
            {
                _readError = e.Message;
                line = null;
                return EastmanError.ReadLine;
            }
        }

        /// <summary>
        /// The command a line opens: its name follows the leading '&lt;' in four columns, as in a
        /// CMD file. A line that opens none is NO_CMD.
        /// </summary>
        private static CmdCommands GetCommand(string line)
        {
            if (string.IsNullOrWhiteSpace(line) || line[0] != '<')
                return CmdCommands.NO_CMD;

            return line.Length >= 5 && Enum.TryParse("EC_" + line.Substring(1, 4), false, out CmdCommands command) && command != CmdCommands.NO_CMD
                ? command
                : CmdCommands.EC_UNKCMD;
        }

        /// <summary>
        /// Returns EC_ATEND after ENDS, else EC_BASE.
        /// </summary>
        private CmdState ExecuteCommand(List<string> command)
        {
            var line = command[0];
            switch (GetCommand(line))
            {
                case CmdCommands.EC_ENDS:
                    return CmdState.EC_ATEND;
                case CmdCommands.EC_MTRL:
                    StartSection(line.Length > 10 ? line.Substring(10, Math.Min(10, line.Length - 10)).Trim() : string.Empty);
                    break;
                case CmdCommands.EC_PANO:
                    StartPanel(line.Length > 6 ? line.Substring(6).Trim() : string.Empty);
                    // The CMD reader starts its panel too (face up again).
                    _panelCommands.Add(new KeyValuePair<PanPattern, List<string>>(_panel, command));
                    break;
                case CmdCommands.EC_WARP:
                    SetWarp(new Point2d(CmdEndPoint.ReadCmdValue(line, 10), CmdEndPoint.ReadCmdValue(line, 20)));
                    break;
                case CmdCommands.EC_FACE:
                    SetFlipped(line.Length > 6 && int.TryParse(line.Substring(6).Trim(), out var face) && face == 1);
                    // The CMD reader puts offset points on the mirrored side.
                    _panelCommands.Add(new KeyValuePair<PanPattern, List<string>>(_panel, command));
                    break;
                case CmdCommands.EC_UNKCMD:
                    Warnings.Add(string.Format(Resources.UnknownCommandInPanFile, line.Substring(1, Math.Min(4, line.Length - 1)).Trim(), line.Length > 6 ? line.Substring(6).Trim() : string.Empty));
                    break;
                default:
                    _panelCommands.Add(new KeyValuePair<PanPattern, List<string>>(_panel, command));
                    break;
            }
            return CmdState.EC_BASE;
        }

        private void StartSection(string name)
        {
            _section = name;
            if (_content.SectionPatterns.ContainsKey(name))
                return;

            _content.SectionPatterns[name] = new List<PanPattern>();
            if (name.Length > 0)
                MaterialNames.Add(name);
        }

        /// <summary>
        /// A panel before any MTRL is in the unnamed section; one without a name is numbered.
        /// </summary>
        private void StartPanel(string name)
        {
            StartSection(_section);
            _panel = new PanPattern(name.Length > 0 ? name : (_content.AllPatterns.Count + 1).ToString(CultureInfo.InvariantCulture));
            _content.AllPatterns.Add(_panel);
            _content.SectionPatterns[_section].Add(_panel);
        }

        private void SetWarp(Point2d warp)
        {
            if (_panel != null && !double.IsNaN(warp.X) && !double.IsNaN(warp.Y))
                _panel._warpVector = warp;
        }

        private void SetFlipped(bool flipped)
        {
            if (_panel != null)
                _panel._flipped = flipped;
        }

        /// <summary>
        /// Runs the drawing commands through the CMD reader, handing each panel its entities.
        /// What is drawn before the first panel belongs to none.
        /// </summary>
        private void ReadEntities(string fileName)
        {
            if (_content.AllPatterns.Count == 0)
                return;

            var reader = new CmdImporter(fileName, _cmdOptions);
            PanPattern panel = null;
            foreach (var command in _panelCommands)
            {
                if (command.Key != panel)
                {
                    var entities = reader.TakeEntities(_cmdOptions);
                    if (panel != null)
                        SetEntities(panel, entities);
                    panel = command.Key;
                }
                reader.Execute(command.Value, _cmdOptions);
            }
            if (panel != null)
                SetEntities(panel, reader.TakeEntities(_cmdOptions));
        }

        /// <summary>
        /// A face-down panel lies mirrored in the file and is mirrored back, warp included. Its
        /// lines are PAN entities, numbered when they are on a cut tool; the rest (points, texts)
        /// stay in its entity collection.
        /// </summary>
        private static void SetEntities(PanPattern pan, EntityCollection entities)
        {
            var transform = new Transform2d();
            if (pan._flipped)
            {
                transform.Scale(-1, 1);
                pan._warpVector = new Point2d(-pan._warpVector.X, pan._warpVector.Y);
            }

            foreach (var entity in entities.Select(e => e.Clone()))
            {
                entity.Transform(transform);
                if (entity is ContinuousEntity line)
                {
                    var isCut = line.Layer == Project.DefaultCutLayer || line.Layer == Project.DefaultCut2Layer;
                    pan._panEntities.Add(new PanEntity(line) { _name = isCut ? (pan._panEntities.Count + 1).ToString(CultureInfo.InvariantCulture) : string.Empty });
                }
                else
                {
                    pan._entityCollection.Add(entity);
                }
            }

            if (pan._panEntities.Any(p => p._name.Length > 0))
            {
                pan._perimeterType = PerimeterType.Derived;
                pan.MakePerimeterCounterClockwise();
            }
        }

        #endregion

        #region XML file

        /// <summary>
        /// The XML file brought to the form read here by the PanFileXslt stylesheet.
        /// </summary>
        private static XmlDocument Transform(XmlDocument document)
        {
            var transform = new XslCompiledTransform();
            using (var reader = XmlReader.Create(new StringReader(Resources.PanFileXslt)))
                transform.Load(reader);

            var result = new XmlDocument();
            using (var stream = new MemoryStream())
            {
                transform.Transform(document, null, stream);
                stream.Position = 0;
                result.Load(stream);
            }
            return result;
        }

        private void ReadXml()
        {
            var root = Transform(_xmlDocument).DocumentElement;
            DocumentName = root?.GetAttribute("name") ?? string.Empty;
            if (root == null)
                return;

            foreach (var element in root.ChildNodes.OfType<XmlElement>())
            {
                switch (element.Name)
                {
                    case "section":
                        ReadSection(element);
                        break;
                    case "align":
                        _alignOptions.Add(new PanAlignOption(element.GetAttribute("to"), ReadDouble(element, "angle", 0).ToRadians(),
                            element.GetAttribute("panels").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList()));
                        break;
                    default:
                        Warnings.Add(string.Format(Resources.PanUnknownElementType, element.Name));
                        break;
                }
            }
        }

        private void ReadSection(XmlElement section)
        {
            var name = section.GetAttribute("name");
            if (!_content.SectionPatterns.TryGetValue(name, out var panels))
            {
                Warnings.Add(string.Format(Resources.PanSectionNameNotFound, name));
                return;
            }

            if (section.HasAttribute("color"))
                MaterialColors[name] = HSLColor.FromWebColor(section.GetAttribute("color"));

            foreach (var element in section.ChildNodes.OfType<XmlElement>())
            {
                if (element.Name != "panel")
                {
                    Warnings.Add(string.Format(Resources.PanUnknownElementType, element.Name));
                    continue;
                }

                var panel = panels.FirstOrDefault(p => p._name == element.GetAttribute("name"));
                if (panel != null)
                    ReadPanel(panel, element);
            }
        }

        private void ReadPanel(PanPattern pan, XmlElement element)
        {
            var properties = new PanPatternProperties(pan._properties);
            properties.Quota = (int)ReadDouble(element, "quota", properties.Quota);
            properties.QuotaMultiplier = (int)ReadDouble(element, "multiplier", properties.QuotaMultiplier);
            if (element.HasAttribute("step"))
                properties.RotationConstraintStep = new NonnegativeDouble(ReadDouble(element, "step", 0).ToRadians());
            if (element.HasAttribute("tilt"))
                properties.RotationConstraintTilt = ReadDouble(element, "tilt", 0).ToRadians();
            pan._properties = properties;

            if (element.HasAttribute("fill"))
                pan._fillColor = HSLColor.FromWebColor(element.GetAttribute("fill"));
            if (element.HasAttribute("copy"))
                pan._copyColor = HSLColor.FromWebColor(element.GetAttribute("copy"));

            var seams = new List<Seam>();
            foreach (var child in element.ChildNodes.OfType<XmlElement>())
            {
                switch (child.Name)
                {
                    case "seam":
                        seams.Add(new Seam(Project.DefaultPlotLayer, ReadDouble(child, "width", 0) / 2.54));
                        break;
                    case "label":
                        AddLabel(pan, new PanLabel(child.GetAttribute("a"), child.GetAttribute("b"),
                            new Point2d(ReadDouble(child, "x", 0) / 2.54, ReadDouble(child, "y", 0) / 2.54), ReadDouble(child, "height", 1) / 2.54));
                        break;
                    default:
                        Warnings.Add(string.Format(Resources.PanUnknownElementType, child.Name));
                        break;
                }
            }
            ApplySeams(pan, seams);
        }

        /// <summary>
        /// The seams go on the perimeter lines in perimeter order; seams beyond the last line are
        /// left out.
        /// </summary>
        private void ApplySeams(PanPattern pan, List<Seam> seams)
        {
            if (seams.Count == 0)
                return;

            var perimeter = pan.GetPerimeterPanEntities();
            for (var i = 0; i < seams.Count; i++)
            {
                if (i == perimeter.Count)
                {
                    Warnings.Add(string.Format(Resources.PanApplyRestOfSeamsWarning, pan._name));
                    return;
                }
                perimeter[i]._plotSeams = new List<Seam> { seams[i] };
            }
        }

        /// <summary>
        /// The label's two texts on one line, centred on its point.
        /// </summary>
        private static void AddLabel(PanPattern pan, PanLabel label)
        {
            var text = string.IsNullOrEmpty(label._strB) ? label._strA : label._strA + " " + label._strB;
            pan._entityCollection.Add(new TextEntity(Project.DefaultPlotLayer, Project.DefaultSecondaryLayers, label._point, 0, text, label._height));
        }

        private static double ReadDouble(XmlElement element, string name, double defaultValue)
        {
            return double.TryParse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        #endregion

        #region Patterns

        /// <summary>
        /// The panel as a pattern centred on its entities' bounds, its seams on its perimeter lines,
        /// with its quota, rotation, section, alignment and colours.
        /// </summary>
        private Pattern BuildPattern(PanPattern pan, string section)
        {
            var entities = pan._panEntities
                .Select(p => p._plotSeams == null ? p._entity : ((ContinuousEntity)p._entity).With(seam: p._plotSeams[0]))
                .Concat(pan._entityCollection)
                .Select(e => e.Clone())
                .ToList();

            var bounds = new EntityCollection(entities).GetBounds();
            pan._location = bounds.Center;
            var transform = new Transform2d();
            transform.Translate(-bounds.Center);
            entities.ForEach(e => e.Transform(transform));

            var constraints = new PatternConstraintContainer(
                new QuotaConstraint(pan._properties.Quota, pan._properties.QuotaMultiplier, false),
                new RotationConstraint(pan._properties.RotationConstraintStep, pan._properties.RotationConstraintTilt),
                section.Length > 0 ? new MaterialIdConstraint(section, MaterialConstraintType.Strict) : new MaterialIdConstraint(),
                GetInitialCopyRotation(pan));

            return new Pattern(entities).With(
                persistedId: Guid.NewGuid(),
                name: pan._name,
                location: pan._location,
                perimeterType: pan._perimeterType,
                constraints: constraints,
                patternFillColorStyle: pan._fillColor == null ? null : PatternFillColorStyle.Custom,
                patternFillColor: pan._fillColor,
                copyFillColorStyle: pan._copyColor == null ? null : CopyFillColorStyle.Custom,
                copyFillColor: pan._copyColor).WithCounterClockwisePerimeter();
        }

        /// <summary>
        /// The first alignment naming the panel starts its copies with the warp along the
        /// material's length ("warp") or width ("weft"), turned by the alignment's angle; without
        /// one they start unturned.
        /// </summary>
        private InitialCopyRotation GetInitialCopyRotation(PanPattern pan)
        {
            foreach (var option in _alignOptions.Where(o => o._panels.Contains(pan._name)))
            {
                var target = string.Equals(option._alignTo, "weft", StringComparison.OrdinalIgnoreCase) ? Math.PI / 2 : 0;
                var warp = pan._warpVector == Point2d.Zero ? 0 : Math.Atan2(pan._warpVector.Y, pan._warpVector.X);
                return new InitialCopyRotation(RotationType.Custom, target + option._angle - warp);
            }
            return InitialCopyRotation.DefaultCopyRotation;
        }

        #endregion
    }
}

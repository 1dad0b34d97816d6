/*
 * Reads a binary PAT archive into in-memory patterns, roll material templates and instances,
 * nests, and per-material speed tables. ProcessPatFile drives the read in stream order: the format
 * version and the patterns come first, then each material with its tables of placed copies, then a
 * trailing dynamic-entity list and notch defaults, and finally a check that nothing is left
 * unread. Patterns are built through LoadEntity, which dispatches on an object-type string to one
 * loader per shape and attaches the notches and anchors that LoadDynamicEntities reads. Reading
 * fills the Version property and the shared set of percentage notches, and both steer later reads,
 * so every read must happen in file order or the rest of the stream is misaligned.
 */
namespace Quaneren.Conversion.Pat
{
    using Project = Quaneren.Core.Project;
    using Position = Quaneren.Core.Entities.Notches.Position;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Anchors;
    using Quaneren.Core.Entities.Notches;
    using Quaneren.Core.ExtendedProperties;
    using Quaneren.Core.Geometry;
    using Quaneren.Core.Imaging;
    using Quaneren.Core.Mathematics;
    using Quaneren.Core.Nesting;
    using Quaneren.Core.Nesting.Grades;
    using Quaneren.Core.Nesting.Materials;
    using Quaneren.Core.Nesting.Materials.Patterns;
    using Quaneren.Core.Nesting.Pattern;
    using Quaneren.Core.Plotting;
    using Quaneren.Core.Slicer;

    /// <summary>
    /// Holds the results of an import in its public collections. Create it with the anchor layer
    /// source, call ProcessPatFile, then read the properties, and dispose it to release the
    /// archive.
    /// </summary>
    internal class PATImporter : IDisposable
    {
        /// <summary>
        /// Tolerance below which both components of a direction vector count as zero in
        /// VectorToAngle.
        /// </summary>
        private const double Epsilon = 1E-07;
        /// <summary>
        /// Material type numbers read near the end of each material record. The switch in
        /// LoadMaterial uses the values 1, 2 and 3 as literals, and any other value keeps the solid
        /// pattern.
        /// </summary>
        private const int SolidPattern = 0;
        private const int VerticalStripePattern = 1;
        private const int HorizontalStripePattern = 2;
        private const int PlaidPattern = 3;
        /// <summary>
        /// Same value as the marker that LoadRevisionInfo compares against before it reads an
        /// eight-byte date.
        /// </summary>
        private const int Time64Mark = -2147483638;
        private const uint FromEndMask = 1u;
        /// <summary>
        /// Bit of the notch option word that marks a notch whose distance is later turned into a
        /// percentage of the entity length.
        /// </summary>
        private const uint PercentMask = 16u;
        /// <summary>
        /// Keeps the low four bits. It is applied to the notch colour word and to the grade option
        /// word before they are mapped to a layer or a notch style.
        /// </summary>
        private const uint NotchStyleMask = 15u;
        private const uint NotchGradeMask = 240u;
        /// <summary>
        /// Bits 4 and 5 of the grade option word. If either is set, an extra grade width double
        /// follows in the notch record.
        /// </summary>
        private const uint GradeNotchByInc = 48u;

        /// <summary>
        /// Source of the layer for each imported anchor, chosen by the anchor colour and type.
        /// </summary>
        private readonly ImportLayers _importLayers;
        /// <summary>
        /// Notches whose records carried the percent bit. Notches are added here as dynamic
        /// entities are read, and ProcessEntities checks this set, so a notch must be enumerated
        /// before its owning entity is processed.
        /// </summary>
        private HashSet<Notch> _percentageNotches;

        /// <summary>
        /// Starts every output collection empty. The archive is only created when ProcessPatFile
        /// runs.
        /// </summary>
        public PATImporter(ImportLayers importLayers)
        {
            _importLayers = importLayers;
            _percentageNotches = new HashSet<Notch>();
            Patterns = new List<Pattern>();
            MaterialTemplates = new List<MaterialTemplate>();
            MaterialInstances = new List<MaterialInstance>();
            Nests = new ObservableCollection<Nest>();
            MaxPlotSpeeds = new MaxSpeedDictionary();
            MaxCut1Speeds = new MaxSpeedDictionary();
            MaxCut2Speeds = new MaxSpeedDictionary();
        }

        /// <summary>
        /// Bit flags of the seam word read in LoadEntity. Only SeamCut2 is tested, to choose
        /// between the two cut layers.
        /// </summary>
        [Flags]
        public enum SeamFlags : int
        {
            None = 0,
            SeamInvalid = 0x00000001,
            SeamClose = 0x00000002,
            SeamConnects = 0x00000004,
            SeamMet = 0x00000008,
            SeamCurve = 0x00000010,
            SeamCut2 = 0x00000020
        }

        /// <summary>
        /// Reader over the current stream. All loaders share it and advance it, so each loader must
        /// consume exactly the bytes of its record.
        /// </summary>
        private CArchive Archive
        {
            get;
            set;
        }

        /// <summary>
        /// Patterns in file order. LoadCopy resolves a copy's stored pattern number as a position
        /// in this list, so the list must be complete before any material is read.
        /// </summary>
        public List<Pattern> Patterns
        {
            get;
            set;
        }

        public List<MaterialTemplate> MaterialTemplates
        {
            get;
            set;
        }

        /// <summary>
        /// Roll instances, one per material table. UpdateToNewMaterialTemplate replaces entries
        /// when a template gains a stripe or plaid pattern.
        /// </summary>
        public List<MaterialInstance> MaterialInstances
        {
            get;
            set;
        }

        /// <summary>
        /// Holds every nest built from every material table, not just the one to open.
        /// </summary>
        public ObservableCollection<Nest> Nests
        {
            get;
            set;
        }

        /// <summary>
        /// Speeds keyed by template. LoadMaterial fills them only after the final template for that
        /// material is known.
        /// </summary>
        public MaxSpeedDictionary MaxPlotSpeeds
        {
            get;
            set;
        }

        public MaxSpeedDictionary MaxCut1Speeds
        {
            get;
            set;
        }

        public MaxSpeedDictionary MaxCut2Speeds
        {
            get;
            set;
        }

        /// <summary>
        /// Format version, read first from the stream. Many loaders branch on it to choose field
        /// layouts, such as 32-bit polygons below version 2 and 64-bit polygons from version 2.
        /// </summary>
        private int Version
        {
            get;
            set;
        }

        /// <summary>
        /// Used for notches whose stored depth is zero or less. ProcessPatFile reads it near the
        /// end of the file and raises values below 0.01 to 0.1.
        /// </summary>
        private double DefaultNotchDepth
        {
            get;
            set;
        }

        // 'Nest Import
        public Nest CurrentNest
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the whole stream in order: header, patterns, materials, the trailing
        /// dynamic-entity list and the notch defaults. The name callback receives each loaded
        /// pattern and its zero-based index, and its result replaces the pattern name.
        /// materialLength is the minimum roll length handed to every material. Throws
        /// PatParseException on malformed or leftover data.
        /// </summary>
        public void ProcessPatFile(Stream stream, Func<Pattern, int, string> nameFunction, double materialLength)
        {
            Archive = new CArchive(stream);
            // The version must be stored before any pattern is loaded, because the entity and copy
            // loaders branch on it.
            Version = Archive.ReadUInt16();
            int patternCount = Archive.ReadUInt16();
            for (int patternIndex = 0; patternIndex < patternCount; patternIndex++)
            {
                Pattern pattern = LoadPattern();
                // The renamed pattern returned by With is what gets stored, so later index lookups
                // in LoadCopy see the final names.
                Patterns.Add(pattern.With(name: nameFunction(pattern, patternIndex)));
            }

            // 'materials read from bottom to top and nests are also read from bottom to top
            int currentMaterialIndex = Archive.ReadInt32();
            // locate material we should open (it's in a table)
            // current material may be bottom =0

            // May be 0 size
            int materialCount = Archive.ReadUInt16();
            for (int materialIndex = 0; materialIndex < materialCount; materialIndex++)
            {
                // Reads in materials and its tables
                Nest nest = LoadMaterial(materialLength);
                // currentMaterialIndex is compared with the zero-based loop index. A material that
                // yields no nest never becomes current, and if no index matches, CurrentNest keeps
                // its earlier value.
                if (nest != null && materialIndex == currentMaterialIndex)
                {
                    CurrentNest = nest;
                }
            }

            // 'dynamic entities are for the project only (helps with validating percent notches)
            // 'Do not appear to be used in entity markup, Actual percentange notch is in dynamic entity
            // 'available for both cad and project
            IEnumerable<DynamicEntity> unusedDynamicEntities = LoadDynamicEntities().ToList();

            // Notch defaults exist only from version 5 on. The style integer is read to advance
            // the stream and is not kept.
            if (Version > 4)
            {
                DefaultNotchDepth = Archive.ReadPSXMLDouble();
                Archive.ReadInt32(); // theNotchStyle
            }

            // Example: a stored depth of 0.005 ends up as 0.1. So does a file older than version
            // 5, where nothing is read and the value stays 0.
            if (DefaultNotchDepth < 0.01)
            {
                DefaultNotchDepth = 0.1;
            }

            // Every byte must be consumed. Comparing Position with Length needs a stream that
            // reports its length, and a mismatch means some layout was misread.
            if (Archive.BaseStream.Position != Archive.BaseStream.Length)
            {
                throw new PatParseException("Extraneous data remaining in PAT file.");
            }
        }

        /// <summary>
        /// Reads one EPattern record: header fields, optional version-8 extras, the entity list, a
        /// polygon and the revision records. It then builds a pattern with a counterclockwise
        /// perimeter, and throws if the record does not start with the EPattern tag.
        /// </summary>
        private Pattern LoadPattern()
        {
            if (Archive.ReadObjectType() != "EPattern")
            {
                throw new PatParseException("Expects deserialized object to be a Pattern");
            }

            // 'version byte
            // 'looks like there is an extra byte for the name at the begging in the ascii version
            byte versionNumber = Archive.ReadByte();
            if (versionNumber < 8)
            {
                Archive.AddCacheEntry("Placeholder");
            }

            string name = Archive.ReadCString(); // 'hold 'name
            // A nonzero byte sets the no-toolmarks option passed to the pattern.
            bool notoolmarks = Archive.ReadByte() != 0;
            Archive.ReadByte(); // 'mirrored
            double unknown1 = Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            // Of the three doubles after the mirrored byte, only the first is used, as the pattern
            // rotation.
            double rotation = unknown1;
            double originX = Archive.ReadPSXMLDouble();
            double originY = Archive.ReadPSXMLDouble();
            Archive.ReadUInt16(); // 'origin type
            // Cut line (non-zero) and contour cut both give a perimeter derived from the entities.
            PerimeterType perimeterType = Archive.ReadUInt16() != 0
                ? PerimeterType.Derived
                : PerimeterType.Derived;
            Archive.ReadUInt16();
            // insidePerimeter and isReference extend the perimeter options built below.
            bool insidePerimeter = Archive.ReadUInt16() != 0;
            bool isReference = Archive.ReadUInt16() != 0;
            Archive.ReadUInt16();
            Archive.ReadUInt16();
            Archive.ReadUInt16();
            Archive.ReadInt32();
            Archive.ReadSingle();
            Archive.ReadInt32();
            // minimum, maximum and the primary flag become the pattern's quota constraint below.
            int minimum = Archive.ReadInt32();
            int maximum = Archive.ReadInt32();
            bool isPrimary = Archive.ReadUInt16() != 0;
            // When the pattern is built, these four fields map as follows: codeColor picks the
            // quota fill style, fillColor the quota colour, hatchColor the copy fill style and
            // plotColor the copy colour.
            int codeColor = Archive.ReadInt32();
            int hatchColor = Archive.ReadInt32();
            uint fillColor = Archive.ReadUInt32();
            uint plotColor = Archive.ReadUInt32();
            Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            int id1 = Archive.ReadInt32();
            var bytes = new byte[16];
            BitConverter.GetBytes(id1).CopyTo(bytes, 0);
            new Guid(bytes);

            var patternConstraints = new PatternConstraintContainer().With(quota: new QuotaConstraint(minimum, maximum, isPrimary));
            var includedProcessLayers = new List<Layer>();
            var includedProcessTypes = new List<ProcessType>();
            // A reference pattern adds the reference layer and process type to the perimeter
            // options. An inside-perimeter pattern adds the plot layer with mark and drill. Both
            // flags may be set, which gives two layers and three process types.
            if (isReference)
            {
                includedProcessLayers.Add(Project.DefaultReferenceLayer);
                includedProcessTypes.Add(ProcessType.Reference);
            }

            if (insidePerimeter)
            {
                includedProcessLayers.Add(Project.DefaultPlotLayer);
                includedProcessTypes.Add(ProcessType.Mark);
                includedProcessTypes.Add(ProcessType.Drill);
            }

            var perimeterOptions = new PerimeterOptions(continuousEntityCheck: true, includedProcessLayers, includedProcessTypes);

            // Only record version 8 carries this extra string, string array and integer. Other
            // versions go straight to the entities.
            if (versionNumber == 8)
            {
                Archive.ReadCString();
                Archive.ReadCStringArray();
                Archive.ReadInt32();
            }

            // Plot Layer
            // 'Entities
            // 'This is an unused item.  These entities have 0000 as their dynamic entities
            IEnumerable<Entity> entities = LoadEntities();

            // The outline polygon is read only to advance past it, and its width depends on the
            // file version.
            if (Version < 2)
            {
                // '32bit poly - not sure what this is?
                Archive.ReadPoly32();
            }
            else
            {
                Archive.ReadPoly64();
            }

            // Revision records follow the polygon and must be consumed before the next pattern
            // tag.
            LoadRevisionInfo();

            // Read any revision etc
            var pat = new Pattern(entities: new EntityCollection(entities.Where(x => x is not null)), Guid.Empty, perimeterType: perimeterType, perimeterOptions: perimeterOptions, constraints: patternConstraints, extendedPatternProperties: Pattern.DefaultExtendedPatternProperties, location: new Point2d(originX, originY), rotation: rotation, name: name, notoolmarks, patternFillColorStyle: PatternFillColorStyle.None, patternFillColor: HSLColor.White, quotaFillColorStyle: GetPatterFillColorStyle(codeColor), quotaFillColor: GetHSLColor(fillColor), copyFillColorStyle: GetCopyFillColorStyle(hatchColor), copyFillColor: GetHSLColor(plotColor));

            // Entities that loaded as null, such as groups, inserts, darts and short polygons, are
            // filtered out above. The perimeter is then put in counterclockwise order.
            return pat.WithCounterClockwisePerimeter();
        }

        /// <summary>
        /// Reads one material record and returns the nest to open for it. It returns null when the
        /// record has no tables or when the stored index matches none. Every table becomes a roll
        /// instance and a nest, appended to MaterialInstances and Nests. The template is first
        /// built with a solid pattern and may be replaced by a stripe or plaid version once the
        /// trailing pattern fields are read.
        /// </summary>
        private Nest LoadMaterial(double materialLength)
        {
            string materialType = Archive.ReadCString();
            double maxSpeed1 = Archive.ReadPSXMLDouble();
            // Speeds of zero or less fall back to 1, so the speed values kept for the template are
            // always positive.
            if (maxSpeed1 <= 0.0)
            {
                maxSpeed1 = 1d;
            }

            double maxSpeed2 = Archive.ReadPSXMLDouble();
            if (maxSpeed2 <= 0.0)
            {
                maxSpeed2 = 1.0;
            }

            // width is the roll width. It is used for the solid pattern, added to each copy's Y
            // offset in LoadCopy, and divided by the stripe spacing below.
            double width = Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            uint colorValue = Archive.ReadUInt32();
            // Order of constructor arguments matters: maxSpeed2 is passed as the cut speed, and the
            // width read from the file goes to the solid pattern.
            var material = new RollTemplate(
                materialType + "Id",
                new NonnegativeDouble(0.125d),
                edgeSpacing: new NonnegativeDouble(0),
                maxCutSpeed: new PositiveDouble(maxSpeed2),
                maxPlotSpeed: new PositiveDouble(maxSpeed1),
                pattern: new SolidMaterialPattern(width),
                friendlyName: materialType,
                color: GetHSLColor(colorValue),
                cost: 0,
                unit: MaterialUnit.LinearYards,
                powerLevelSettings: PowerLevelSettings.Default,
                isHideMaterial: false);
            // The file stores a one-based index: 1 selects table 0, and 0 gives -1, which matches
            // no table.
            int nestedIndex = Archive.ReadInt32() - 1; // 'Get the index of the nest to open
            Nest? returnedNest = null;
            // A zero flag means the tables follow. Any other value skips straight to the pattern
            // fields, leaving this material without instances or nests.
            if (Archive.ReadInt32() == 0)
            {
                // Not reusable
                int materialsCount = Archive.ReadInt32(); // 'Number of materials in table
                for (int materialIndex = 0; materialIndex < materialsCount; materialIndex++)
                {
                    var copyCollection = new CopyCollection(); // 'Copies on this page
                    var flaws = new FlawCollection(); // 'Flaws on this page
                    string materialName = Archive.ReadCString();
                    // Unnamed tables are numbered from 1; for example, the third table with an
                    // empty name becomes "Table 3".
                    if (materialName.Length == 0)
                    {
                        materialName = FormattableString.Invariant($"Table {materialIndex + 1}");
                    }

                    // 'get and display patterns
                    int patternInstanceCount = Archive.ReadUInt16();
                    for (int instanceIndex = 0; instanceIndex < patternInstanceCount; instanceIndex++)
                    {
                        var copy2 = LoadCopy(width);
                        if (copy2 != null)
                        {
                            copyCollection.Add(copy2);
                        }
                    }

                    // Read flaw layer
                    if (Version > 5)
                    {
                        int flawInstanceCount = Archive.ReadUInt16();
                        flawInstanceCount = flawInstanceCount < 0 ? 0 : flawInstanceCount;
                        for (int flawIndex = 0; flawIndex < flawInstanceCount; flawIndex++)
                        {
                            var flaw = LoadFlaw();
                            if (flaw is not null)
                            {
                                flaws.Add(flaw);
                            }
                        }
                    }

                    if (Version > 6)
                    {
                        // 'Just read these, Rating icons have already been created at this point in time.
                        // 'all they do is show where a defect with a particular color occured
                        int ratingCount = Archive.ReadUInt16();
                        ratingCount = ratingCount < 0 ? 0 : ratingCount;
                        for (int ratingIndex = 0; ratingIndex < ratingCount; ratingIndex++)
                        {
                            // Rating records share the copy layout. They are read through LoadCopy
                            // only to advance the stream, and the results are dropped.
                            LoadCopy(width);
                        }
                    }

                    // The fallback is written back to the parameter, so it also holds for the
                    // later tables of this material.
                    if (materialLength <= 0.0)
                    {
                        materialLength = 1.0;
                    }

                    double maxXPattLoc = copyCollection.GetBounds().Max.X;
                    // The roll is at least the requested length and reaches the right edge of its
                    // copies, rounded up. For example, materialLength 10.2 and a copy edge at 12.4
                    // give 13.
                    var newMaterialLength = new PositiveDouble(Math.Ceiling(Math.Max(materialLength, maxXPattLoc)));
                    var newMaterial = new RollInstance(material, newMaterialLength, flaws);
                    MaterialInstances.Add(newMaterial);
                    var nest = new Nest(newMaterial, copyCollection, materialName);
                    Nests.Add(nest);
                    if (materialIndex == nestedIndex)
                    {
                        returnedNest = nest;
                    }
                }
            }

            // These fields follow the tables in every material record, including records with no
            // tables, so they are always read.
            uint typeFlags = Archive.ReadUInt32();
            Archive.ReadUInt32();
            double patternOffsetX = Archive.ReadPSXMLDouble();
            double patternDeltaX = Archive.ReadPSXMLDouble();
            double patternOffsetY = Archive.ReadPSXMLDouble();
            double patternDeltaY = Archive.ReadPSXMLDouble();
            double unknownARGB = Archive.ReadPSXMLDouble();
            // Default spacing for horizontal stripes. It is replaced by the difference of the
            // deltas when the X delta is larger.
            double offsetThreshold = 0.375d;
            RollTemplate oldRoll = material;
            // typeFlags picks the material pattern. Values other than 1, 2 and 3 keep the solid
            // pattern and need no template update.
            switch (typeFlags)
            {
                case 1:
                    {
                        material = (RollTemplate)material
                            .WithPattern(new VerticalStripeMaterialPattern(width, patternOffsetX, patternOffsetY));
                        UpdateToNewMaterialTemplate(oldRoll, material);
                        break;
                    }

                case 2:
                    {
                        // Horizontal Stripe Material
                        if (patternDeltaX > patternDeltaY)
                            offsetThreshold = patternDeltaX - patternDeltaY;

                        // Checked before the division below, so a zero or negative spacing never
                        // reaches the row count.
                        if (patternDeltaY <= 0.0)
                            throw new System.IO.FileFormatException("DeltaY cannot be less than or equal to 0.");

                        // The row count is the width divided by the vertical spacing, truncated:
                        // width 60 and deltaY 7 give 8 rows.
                        var rows = (int)(width / patternDeltaY);
                        material = (RollTemplate)material.WithPattern(new SingleStripeMaterialPattern(width, offsetThreshold, rows));
                        UpdateToNewMaterialTemplate(oldRoll, material);
                        break;
                    }

                case 3:
                    {
                        // Plaid
                        if (patternDeltaY <= 0.0)
                            throw new System.IO.FileFormatException("DeltaY cannot be less than or equal to 0.");

                        material = (RollTemplate)material
                            .WithPattern(new PlaidMaterialPattern(width, horizontalOffset: patternOffsetX, horizontalRepeatWidth: patternDeltaX, verticalOffset: patternOffsetY, verticalRepeatWidth: patternDeltaY));
                        UpdateToNewMaterialTemplate(oldRoll, material);
                        break;
                    }
            }

            // A template update rebuilds this material's nests under the same PersistentId, so the
            // nest to open is looked up again in Nests.
            if (returnedNest != null)
                returnedNest = Nests.First(n => n.PersistentId == returnedNest.PersistentId);

            // The final template is recorded only after any pattern change, so the template list
            // and the speed tables refer to the template the instances use.
            MaterialTemplates.Add(material);
            // Plot speed comes from the first stored speed; both cut speeds come from the second.
            MaxPlotSpeeds.Add(material, new PositiveDouble(maxSpeed1));
            MaxCut1Speeds.Add(material, new PositiveDouble(maxSpeed2));
            MaxCut2Speeds.Add(material, new PositiveDouble(maxSpeed2));
            return returnedNest;
        }

        /// <summary>
        /// Replaces every instance of the old template with one on the new template, and rebuilds
        /// the nest that held it. Instances of other templates stay in MaterialInstances.
        /// </summary>
        private void UpdateToNewMaterialTemplate(MaterialTemplate? oldMaterialTemplate, MaterialTemplate? newMaterialTemplate)
        {
            // Iterates over a snapshot because MaterialInstances is modified inside the loop. The
            // template test uses the == operator against the old template.
            List<MaterialInstance> oldInstances = MaterialInstances.ToList();
            foreach (var oldMaterialInstance in oldInstances.Where(instance => instance.Template == oldMaterialTemplate))
            {
                var newMaterialInstance = (RollInstance)oldMaterialInstance.WithTemplate(newMaterialTemplate);
                MaterialInstances.Add(newMaterialInstance);
                MaterialInstances.Remove(oldMaterialInstance);

                // First throws if no nest holds the old instance. Each instance added in
                // LoadMaterial is paired with a nest.
                Nest oldNest = Nests.First(n => n.Material == oldMaterialInstance);
                Nest newNest = oldNest.With(materialInstance: newMaterialInstance);
                Nests.Remove(oldNest);
                Nests.Add(newNest);
                // Keeps CurrentNest pointing at the live nest when the nest it held is replaced.
                if (oldNest == CurrentNest)
                {
                    CurrentNest = newNest;
                }
            }
        }

        /// <summary>
        /// Checks the CMatFlaw tag and advances past the flaw's seven doubles and its colour word.
        /// </summary>
        private Flaw LoadFlaw()
        {
            if (Archive.ReadObjectType() != "CMatFlaw")
            {
                throw new PatParseException("Flaw type expected.");
            }

            Archive.ReadPSXMLDouble(); // 'xPos
            Archive.ReadPSXMLDouble(); // 'yPos
            Archive.ReadPSXMLDouble(); // 'rot
            Archive.ReadPSXMLDouble(); // 'width
            Archive.ReadPSXMLDouble(); // 'unknown
            double distanceFromLeftEdge = Archive.ReadPSXMLDouble(); // 'fToFront - Width?
            double distanceFromCenter = Archive.ReadPSXMLDouble(); // 'fToCenter - Length?

            // Colors are associated with defects
            Archive.ReadUInt32(); // 'nARGB
            return null;
        }

        /// <summary>
        /// Reads one placed-copy record and returns a copy of the referenced pattern. It returns
        /// null when the pattern number is outside Patterns, but the full record is read either way
        /// so the stream stays aligned.
        /// </summary>
        private Copy LoadCopy(double width)
        {
            int index = Archive.ReadInt32(); // 'pattern number ("index" to "array of patterns")
            Pattern? pattern = null;
            if (index >= 0 && index < Patterns.Count)
            {
                pattern = Patterns[index];
            }

            // 'Pattern result as an array of points in file.. Don't read into memory, use bytes to find size, but don't use it
            if (Version < 2)
            {
                Archive.ReadPoly32();
            }
            else
            {
                Archive.ReadPoly64();
            }

            Archive.ReadInt32(); // 'Active, also ignored currently
            bool flippedX = Archive.ReadInt32() != 0;
            bool flippedY = Archive.ReadInt32() != 0;
            double offsetX = Archive.ReadPSXMLDouble();
            // Stored Y offsets are shifted by the roll width passed in; for example, a stored 2.0
            // on a roll 60 wide gives 62.0.
            double offsetY = Archive.ReadPSXMLDouble() + width;
            double rotation = Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble(); // 'rtLength
            Archive.ReadPSXMLDouble(); // 'rtWidth
            // When both flags are set, they combine to X | Y.
            Axis flipOrientations = Axis.None;
            if (flippedX)
            {
                flipOrientations |= Axis.X;
            }

            if (flippedY)
            {
                flipOrientations |= Axis.Y;
            }

            if (pattern is null)
            {
                return null;
            }

            return new Copy(pattern, new Point2d(offsetX, offsetY), rotation, flipOrientations, System.Guid.Empty);
        }

        /// <summary>
        /// Reads an entity list: a skipped header word, a count, then that many entities.
        /// Continuous entities shorter than 0.011 in arc length are dropped. Null results and
        /// non-continuous entities are kept here.
        /// </summary>
        private IEnumerable<Entity> LoadEntities()
        {
            Archive.ReadUInt16(); // 'number of entity lists...cadMagic number
            int count = Archive.ReadUInt16();
            List<Entity> entities = new List<Entity>(count);
            for (int index = 0; index < count; index++)
            {
                Entity entity = LoadEntity();
                if (!(entity is ContinuousEntity continuousEntity) || !(continuousEntity.GetArcLength() < 0.011))
                {
                    entities.Add(entity);
                }
            }

            return entities;
        }

        /// <summary>
        /// Reads the common entity header, the seam and the dynamic entities, then dispatches on
        /// the type tag to a shape loader. Percentage notches, and notches on clockwise or rotated
        /// circles, are adjusted afterwards in ProcessEntities. Returns null for groups, inserts,
        /// darts and polygons with fewer than two points.
        /// </summary>
        private Entity LoadEntity()
        {
            string objectType = Archive.ReadObjectType(); // 'get type string
            Entity newEntity = null;
            double startAngle = 0.0;
            // This byte is also passed on as a layout version to the poly and font loaders, which
            // read extra fields depending on its value.
            int unknownByte1 = Archive.ReadByte(); // 'Unknown, always 32, Width (float) starting at this offset = previous dynamic entity usually

            // '@ (unknownByte + 1) = 0 or 1:  unknown
            // '@ (unknownByte + 3) = 1:  notch has been found to be a duplicate notch.
            Archive.ReadUInt32(); // 'no usage
            bool markingPolyClosed = Archive.ReadInt32() != 0;
            bool markingPolyIsCurved = Archive.ReadInt32() != 0;
            Archive.ReadInt32(); // 'line style
            Archive.ReadInt32(); // 'time to plot (time in seconds.. or memory pointer)
            // seamByte1 and seamByte2 give the seam end styles, and seamByte3 goes to the dart
            // loader.
            int seamByte1 = Archive.ReadByte();
            int seamByte2 = Archive.ReadByte();
            int seamByte3 = Archive.ReadByte();
            Archive.ReadByte(); // 'seamByte4 alignment placeholder
            uint plotType = Archive.ReadUInt32();
            Archive.ReadInt32(); // 'time to plot (time in seconds.. or memory pointer)
            bool seamFlag = Archive.ReadInt32() != 0; // 'seam count
            Archive.ReadUInt16(); // 'dynamic entity count
            // ToList forces the lazy reader to consume the dynamic entities now, before the seam
            // width that follows them. It also fills the percentage notch set before
            // ProcessEntities checks it.
            ReadOnlyCollection<DynamicEntity> dynamicEntities = new ReadOnlyCollection<DynamicEntity>(LoadDynamicEntities().ToList()); // 'points to seam width
            // The seam width is present only when the seam flag is set.
            double seamWidth = seamFlag ? Archive.ReadPSXMLDouble() : 0.0; // 'Seam Width
            Seam seam = new Seam(Project.DefaultReferenceLayer, 0.0d, SeamStyle.Extend, SeamStyle.Extend);
            if (seamFlag)
            {
                SeamFlags seamFlags = (SeamFlags)Archive.ReadUInt16();
                // Without the SeamCut2 bit, the seam goes on the first cut layer. When there is no
                // seam at all, the default seam above is kept, with width 0 on the reference
                // layer.
                Layer seamLayer = (seamFlags & SeamFlags.SeamCut2) == SeamFlags.SeamCut2 ? Project.DefaultCut2Layer : Project.DefaultCutLayer;
                // Note the order: seamByte2 gives the first style argument and seamByte1 the
                // second.
                seam = new Seam(seamLayer, seamWidth, GetSeamStyle(seamByte2), GetSeamStyle(seamByte1));
            }

            // The layer is resolved before the switch, so a plot type above 3 aborts even entity
            // types that do not use the layer.
            Layer layer = GetPlotType(plotType);
            switch (objectType)
            {
                case "ELine":
                    {
                        newEntity = LoadLineEntity(layer, seam);
                        break;
                    }

                case "EPoly":
                    {
                        // The closed and curved flags from the header decide between spline and
                        // polygon in LoadPolyEntity.
                        newEntity = LoadPolyEntity(layer, seam, isClosed: markingPolyClosed, isCurved: markingPolyIsCurved, entityVersion: unknownByte1);
                        break;
                    }

                case "ERect":
                    {
                        newEntity = LoadRectangleEntity(layer, seam);
                        break;
                    }

                case "EEllipse":
                    {
                        newEntity = LoadEllipseEntity(layer, seam);
                        break;
                    }

                case "EArc":
                    {
                        // Only the arc loader sets startAngle, and it can be nonzero only for full
                        // circles. ProcessEntities rotates notches when it is nonzero.
                        newEntity = LoadArcEntity(layer, seam, out startAngle);
                        break;
                    }

                case "EBezier":
                    {
                        newEntity = LoadBezierEntity(layer, seam);
                        break;
                    }

                case "EFont":
                    {
                        newEntity = LoadFontEntity(layer, unknownByte1);
                        break;
                    }

                case "EText":
                    {
                        newEntity = LoadTextEntity(layer);
                        break;
                    }

                // Groups and inserts consume only the common header and produce no entity.
                case "EPlotGroup":
                    {
                        break;
                    }

                case "EPoint":
                    {
                        newEntity = LoadPointEntity(plotType);
                        break;
                    }

                case "EInsert":
                    {
                        break;
                    }

                case "EDart":
                    {
                        newEntity = LoadDartEntity(seamByte3);
                        break;
                    }

                case null:
                    {
                        throw new PatParseException("Entity cannot be null");
                    }

                default:
                    {
                        throw new PatParseException("Unknown entity type: '" + objectType + "'.");
                    }
            }

            // 'Handle percentage notches
            if (dynamicEntities.Any() == true)
            {
                // Dynamic entities on non-continuous shapes are read but not attached.
                if (newEntity is ContinuousEntity continuousEntity)
                {
                    // Only clockwise circles get their notch sides mirrored.
                    var entitiesAreOnRotatedCircle = newEntity is CircleEntity { Direction: CircularDirection.Clockwise };
                    newEntity = continuousEntity.With(dynamicEntities: ProcessEntities(dynamicEntities, _percentageNotches, continuousEntity.GetArcLength(), startAngle, entitiesAreOnRotatedCircle).AsReadOnly());
                }
            }

            return newEntity;
        }

        /// <summary>
        /// Builds the dynamic entities for one continuous entity. Percentage notches get their
        /// native distance turned into a percentage of entityLength, and notches on clockwise
        /// circles move to the other side. When startAngle is nonzero, every notch is then rotated
        /// around the circle. Non-notch entities such as anchors are copied unchanged.
        /// </summary>
        private static DynamicEntityCollection ProcessEntities(IEnumerable<DynamicEntity> oldDynamicEntities, ICollection<Notch> percentageNotches, double entityLength, double startAngle, bool clockwiseCircle)
        {
            var newDynamicEntities = new DynamicEntityCollection();

            // This reads newDynamicEntities when it is called, so it must run after the loop below
            // has filled that collection.
            DynamicEntityCollection MoveRotatedCircleNotches()
            {
                var newEntities = new DynamicEntityCollection();
                foreach (var de in newDynamicEntities)
                {
                    if (de is Notch notch)
                    {
                        newEntities.Add(notch.RotateNotchOnCircle(startAngle, entityLength, clockwiseCircle));
                    }
                    else
                    {
                        newEntities.Add(de);
                    }
                }

                return newEntities;
            }

            foreach (var de in oldDynamicEntities)
            {
                if (de is Notch notch)
                {
                    if (percentageNotches.Contains(notch))
                    {
                        // Example: a distance of 2.5 on an entity 10 long becomes 25 percent. The
                        // side is also mirrored here for clockwise circles, so the next branch
                        // does not handle percentage notches again.
                        var position = new Position(
                            notch.Position.Distance / entityLength * 100,
                            notch.Position.Placement,
                            DistanceUnits.Percentage,
                            clockwiseCircle ? Position.OtherSide(notch.Position.Side) : notch.Position.Side);
                        newDynamicEntities.Add(notch.WithPosition(position));
                    }
                    else if (clockwiseCircle) // Move notches over for clockwise circles only
                    {
                        var position = notch.Position.WithSide(notch.Position.OtherSide());
                        newDynamicEntities.Add(notch.WithPosition(position));
                    }
                    else
                    {
                        newDynamicEntities.Add(de);
                    }
                }
                else
                {
                    newDynamicEntities.Add(de);
                }
            }

            // startAngle is zero for anything but circles, so only circles that start away from
            // angle zero are rotated.
            if (startAngle != 0.0)
            {
                newDynamicEntities = MoveRotatedCircleNotches();
            }

            return newDynamicEntities;
        }

        /// <summary>
        /// Reads a centre, a radius, a start direction vector and a signed sweep. A sweep within
        /// 0.0001 of a full turn, in either sign, makes a circle, where a negative sweep means
        /// clockwise. Otherwise it makes an arc that starts at the direction vector's angle.
        /// startAngle is returned for circles and is 0 for arcs.
        /// </summary>
        private Entity LoadArcEntity(Layer entityLayer, Seam seam, out double startAngle)
        {
            double startx = Archive.ReadPSXMLDouble();
            double starty = Archive.ReadPSXMLDouble();
            double radius = Archive.ReadPSXMLDouble();
            double deltax = Archive.ReadPSXMLDouble();
            double deltay = Archive.ReadPSXMLDouble();
            double arcAngle = Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            if (Math.Abs(Math.Abs(arcAngle) - (2 * Math.PI)) < 0.0001)
            {
                startAngle = VectorToAngle(deltax, deltay, arcAngle < 0.0);
                var circle = new Circle2d(new Point2d(startx, starty), radius, arcAngle < 0.0 ? CircularDirection.Clockwise : CircularDirection.Counterclockwise);
                return new CircleEntity(entityLayer, Project.DefaultSecondaryLayers, circle, seam);
            }
            else
            {
                startAngle = 0.0;
                // For clockwise arcs, VectorToAngle makes the start angle zero or negative, which
                // matches the negative sweep.
                var arc = new Arc2d(new Point2d(startx, starty), radius, VectorToAngle(deltax, deltay, arcAngle < 0.0), arcAngle);
                return new ArcEntity(entityLayer, Project.DefaultSecondaryLayers, arc, seam);
            }
        }

        /// <summary>
        /// Reads a Bezier record in which each node stores its point, a word and handle offsets.
        /// With exactly two nodes it builds one cubic from start, first handle, second handle and
        /// end. Otherwise it flattens every node into the point list of a Bezier group.
        /// </summary>
        private Entity LoadBezierEntity(Layer entityLayer, Seam seam)
        {
            int count = Archive.ReadUInt16();
            var points = new List<Point2d>();
            if (count == 2)
            {
                double startx = Archive.ReadPSXMLDouble();
                double starty = Archive.ReadPSXMLDouble();
                Archive.ReadUInt16();
                Archive.ReadPSXMLDouble();
                Archive.ReadPSXMLDouble();
                // Handles are stored as offsets from their node: a start of (1,1) with offset
                // (0.5,0) gives the control point (1.5,1).
                double a2x = startx + Archive.ReadPSXMLDouble();
                double a2y = starty + Archive.ReadPSXMLDouble();
                // The second node's position is absolute, and its handle below is relative to it.
                double b1x = Archive.ReadPSXMLDouble();
                double b1y = Archive.ReadPSXMLDouble();
                Archive.ReadUInt16();
                double b2x = b1x + Archive.ReadPSXMLDouble();
                double b2y = b1y + Archive.ReadPSXMLDouble();
                Archive.ReadPSXMLDouble();
                Archive.ReadPSXMLDouble();
                // The order start, start handle, end handle, end is the cubic control-point order.
                points.Add(new Point2d(startx, starty));
                points.Add(new Point2d(a2x, a2y));
                points.Add(new Point2d(b2x, b2y));
                points.Add(new Point2d(b1x, b1y));
            }
            else
            {
                // Interior nodes add their incoming handle, point and outgoing handle. The first
                // node adds only its point and outgoing handle, and the last only its incoming
                // handle and point. Three nodes give 2 + 3 + 2 = 7 points, which are two cubic
                // segments sharing the middle point.
                for (int index = 0; index < count; index++)
                {
                    double x = Archive.ReadPSXMLDouble();
                    double y = Archive.ReadPSXMLDouble();
                    Archive.ReadUInt16();
                    double a2x = x + Archive.ReadPSXMLDouble();
                    double a2y = y + Archive.ReadPSXMLDouble();
                    double b1x = x + Archive.ReadPSXMLDouble();
                    double b1y = y + Archive.ReadPSXMLDouble();
                    if (index == 0)
                    {
                        points.Add(new Point2d(x, y));
                        points.Add(new Point2d(b1x, b1y));
                    }
                    else if (index < count - 1)
                    {
                        points.Add(new Point2d(a2x, a2y));
                        points.Add(new Point2d(x, y));
                        points.Add(new Point2d(b1x, b1y));
                    }
                    else
                    {
                        points.Add(new Point2d(a2x, a2y));
                        points.Add(new Point2d(x, y));
                    }
                }
            }

            // A trailing word ends the record in both layouts.
            Archive.ReadUInt16();
            if (count == 2)
            {
                var bezier = new Bezier2d(points.ToArray());
                return new BezierEntity(entityLayer, Project.DefaultSecondaryLayers, bezier, seam);
            }
            else
            {
                var group = new BezierGroup2d(points);
                return new BezierGroupEntity(entityLayer, Project.DefaultSecondaryLayers, group, seam);
            }
        }

        private Entity LoadEllipseEntity(Layer entityLayer, Seam seam)
        {
            double startx = Archive.ReadPSXMLDouble();
            double starty = Archive.ReadPSXMLDouble();
            // Radii may be stored with a sign, so their absolute values are used. A nonzero
            // direction integer below means clockwise.
            double radius1 = Math.Abs(Archive.ReadPSXMLDouble());
            double radius2 = Math.Abs(Archive.ReadPSXMLDouble());
            double tilt = Archive.ReadPSXMLDouble();
            int isClockwise = Archive.ReadInt32();
            var ellipse = new Ellipse2d(new Point2d(startx, starty), radius1, radius2, tilt, isClockwise != 0 ? CircularDirection.Clockwise : CircularDirection.Counterclockwise);
            return new EllipseEntity(entityLayer, Project.DefaultSecondaryLayers, ellipse, seam);
        }

        /// <summary>
        /// Advances past a dart record. Its polygon width depends on the file version, and from
        /// version 2 it has an extra byte and radius.
        /// </summary>
        private Entity LoadDartEntity(int entityData)
        {
            if (Version >= 2)
            {
                Archive.ReadPoly64();
            }
            else
            {
                Archive.ReadPoly32();
            }

            Archive.ReadByte();
            Archive.ReadPSXMLDouble(); // 'cross
            Archive.ReadPSXMLDouble(); // 'boltRadius
            Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble(); // 'maxOpeningSpanning
            if (Version > 1)
            {
                Archive.ReadByte();
                Archive.ReadPSXMLDouble(); // 'spikeRadius
            }

            return null;
        }

        /// <summary>
        /// Reads a font record: the glyph outlines as an entity list, font attributes whose layout
        /// depends on the file version, the text, and placement values. The font size comes from
        /// the height of the outlines after they are turned back to zero rotation around their
        /// centre.
        /// </summary>
        private Entity LoadFontEntity(Layer entityLayer, int entityVersion)
        {
            EntityCollection entityCollection = new EntityCollection(LoadEntities());
            // From file version 6, a record whose layout byte is above 4 holds a second entity
            // list, which is read and discarded.
            if (Version > 5 && entityVersion > 4)
            {
// 'Reads Nested data from 5.1b file
                LoadEntities();
            }

            long weight = 0L;
            bool italics = false;
            bool underline = false;
            bool strikeout = false;
            // Files before version 3 store the weight and style flags here. From version 6, weight
            // and italics are read again after the face name and replace these values.
            if (Version < 3)
            {
                Archive.ReadInt64(); // 'xOffset
                Archive.ReadInt64(); // 'yOffset
                Archive.ReadInt64(); // '?
                Archive.ReadInt64(); // 'xOffset
                weight = Archive.ReadInt64();
                italics = Archive.ReadByte() != 0;
                underline = Archive.ReadByte() != 0;
                strikeout = Archive.ReadByte() != 0;
                Archive.ReadByte(); // 'alignment Placeholder
                Archive.ReadByte(); // 'alignment Placeholder
                Archive.ReadByte(); // 'alignment Placeholder
                Archive.ReadByte(); // 'alignment Placeholder;
                Archive.ReadByte(); // 'alignment Placeholder;
            }

            string fontface = Archive.ReadCString();
            if (Version > 5)
            {
// 'Reads from 5.1b file
                weight = Archive.ReadUInt32();
                italics = Archive.ReadByte() != 0;
            }

            uint strLength = Archive.ReadUInt32();
            string tempStr = Archive.ReadCString();
            Archive.ReadUInt32();
            double rotation = Archive.ReadPSXMLDouble();
            double scaleFactor = Archive.ReadPSXMLDouble();
            double originalHeight = Archive.ReadPSXMLDouble();
            // bound is measured before the transform, and its centre becomes the entity position.
            var bound = new RectangularBounds(entityCollection);
            var transform = new Transform2d();
            // Moving the centre to the origin and undoing the rotation makes the later bounds
            // measure the text's own height.
            transform.Translate(-bound.Center);
            transform.Rotate(-rotation);
            entityCollection.Transform(transform);
            var rotatedBounds = new RectangularBounds(entityCollection);
            double baseLineX = Archive.ReadPSXMLDouble(); // 'Baseline starting point before Translation or Rotation
            Archive.ReadPSXMLDouble();
            // A weight of 700 or more selects bold; a weight of 400 stays regular.
            FontStyle fontstyle = weight < 700 ? FontStyle.Regular : FontStyle.Bold;
            if (italics)
            {
                fontstyle |= FontStyle.Italic;
            }

            if (underline)
            {
                fontstyle |= FontStyle.Underline;
            }

            if (strikeout)
            {
                fontstyle |= FontStyle.Strikeout;
            }

            // The point size is the unrotated outline height times 72; for example, a height of
            // 0.5 gives 36.
            var font = new Font(fontface, (float)(rotatedBounds.Height * 72d), fontstyle);
            // The scale factor applies along X only, and the Y scale is fixed at 1.
            return new FontEntity(entityLayer, Project.DefaultSecondaryLayers, bound.Center, rotation, tempStr, font, new Point2d(scaleFactor, 1.0d), true);
        }

        private Entity LoadLineEntity(Layer entityLayer, Seam seam)
        {
            double startx = Archive.ReadPSXMLDouble();
            double starty = Archive.ReadPSXMLDouble();
            double endx = Archive.ReadPSXMLDouble();
            double endy = Archive.ReadPSXMLDouble();
            var line = new Line2d(new Point2d(startx, starty), new Point2d(endx, endy));
            return new LineEntity(entityLayer, Project.DefaultSecondaryLayers, line, seam);
        }

        /// <summary>
        /// Reads a point marker. Its layer comes from the point-specific mapping of the plot type,
        /// where 1 and 3 both mean drill.
        /// </summary>
        private Entity LoadPointEntity(uint plotType)
        {
            double x = Archive.ReadPSXMLDouble();
            double y = Archive.ReadPSXMLDouble();
            // Half the stored value is used as the radius, so a stored 0.5 gives 0.25. Zero or
            // negative results also become 0.25.
            double diameter = Archive.ReadPSXMLDouble() / 2.0;
            if (diameter <= 0.0)
            {
                diameter = 0.25;
            }

            double rotation = Archive.ReadPSXMLDouble();
            // The two characters form the marker label, and GetPointEntityString removes
            // characters that do not qualify.
            char c1 = Archive.ReadChar(); // 'default value? 255
            char c2 = Archive.ReadChar(); // 'default value? 255
            return new PointEntity(GetPointPlotType(plotType), Project.DefaultSecondaryLayers, new Point2d(x, y), rotation, radius: new NonnegativeDouble(diameter), GetPointEntityString(c1, c2));
        }

        /// <summary>
        /// Keeps, in order, each character that is a letter, digit or punctuation. For example, 'A'
        /// and a space give "A", and two rejected characters give an empty label.
        /// </summary>
        private static string GetPointEntityString(char c1, char c2)
        {
            bool IsValid(char c)
            {
                return char.IsLetterOrDigit(c) || char.IsPunctuation(c);
            }

            string result = "";
            if (IsValid(c1))
            {
                result += c1.ToString();
            }

            if (IsValid(c2))
            {
                result += c2.ToString();
            }

            return result;
        }

        /// <summary>
        /// Chooses the entity from the polygon's point count. A curved polygon of at least four
        /// points becomes a spline, more than two points a polygon, exactly two a line, and fewer
        /// points give null.
        /// </summary>
        private Entity LoadPolyEntity(Layer entityLayer, Seam seam, bool isClosed, bool isCurved, int entityVersion)
        {
            Entity newEntity = null;
            Poly2d poly = Version < 2 ? Archive.ReadPoly32() : Archive.ReadPoly64();
            if (poly is not null)
            {
                // A curved polygon with three points fails this test and becomes a plain polygon.
                if (isCurved && poly.Count >= 4)
                {
                    newEntity = new SplineEntity(entityLayer, Project.DefaultSecondaryLayers, poly, isClosed, seam);
                }
                else if (poly.Count > 2)
                {
                    newEntity = new PolyEntity(entityLayer, Project.DefaultSecondaryLayers, poly, seam);
                }
                else if (poly.Count > 1)
                {
                    newEntity = new LineEntity(entityLayer, Project.DefaultSecondaryLayers, poly[0], poly[1], seam);
                }
            }

            // Records whose layout byte is not 1 end with two more words.
            if (entityVersion != 1)
            {
                Archive.ReadUInt16(); // 'Curved Status
                Archive.ReadUInt16(); // 'Closed Status
            }

            return newEntity;
        }

        /// <summary>
        /// Reads text with its baseline anchor. Heights below 0.05 fall back to 0.5, and
        /// TextEntity.TranslateCenterPointFromBaselinePoint converts the baseline position to a
        /// centre.
        /// </summary>
        private Entity LoadTextEntity(Layer entityLayer)
        {
            string value = Archive.ReadCString();
            double x = Archive.ReadPSXMLDouble();
            double y = Archive.ReadPSXMLDouble();
            double height = Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            double rotation = Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            double spacing = Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            Archive.ReadPSXMLDouble();
            if (height < 0.05)
            {
                height = 0.5;
            }

            return TextEntity.TranslateCenterPointFromBaselinePoint(new TextEntity(entityLayer, Project.DefaultSecondaryLayers, new Point2d(x, y), rotation, value, height, spacing));
        }

        /// <summary>
        /// Builds a closed five-point polygon from two opposite corners and a rotation. The second
        /// corner is the projection of the diagonal onto the rotation direction, and the fourth
        /// corner completes the parallelogram.
        /// </summary>
        private Entity LoadRectangleEntity(Layer entityLayer, Seam seam)
        {
            // Wraps an angle into the range 0 to 2π, with 2π itself kept; for example, -π/2
            // becomes 3π/2.
            static double ZeroTo2Pi(double rads)
            {
                while (rads > 2 * Math.PI)
                {
                    rads -= 2 * Math.PI;
                }

                while (rads < 0)
                {
                    rads += 2 * Math.PI;
                }

                return rads;
            }

            double x1 = Archive.ReadPSXMLDouble();
            double y1 = Archive.ReadPSXMLDouble();
            double x2 = Archive.ReadPSXMLDouble();
            double y2 = Archive.ReadPSXMLDouble();
            double rotation = Archive.ReadPSXMLDouble();
            Archive.ReadInt32(); // 'Rounded corner radius (Always 0 in Terminal)
            var point1 = new Point2d(x1, y1);
            var point3 = new Point2d(x2, y2);
            rotation = ZeroTo2Pi(rotation);
            Point2d offsetRect = point3 - point1;
            // Example with rotation 0 and corners (0,0) and (4,3): the diagonal is 5 long at angle
            // atan(3/4), and its projection is 4. So point2 is (4,0) and point4 is (0,3).
            double angleToRotated = offsetRect.Angle - rotation;
            double lengthToRotated = offsetRect.Abs() * Math.Cos(angleToRotated);
            var rotatedOffset = new Point2d(
                Math.Cos(rotation) * lengthToRotated,
                Math.Sin(rotation) * lengthToRotated);
            Point2d point2 = point1 + rotatedOffset;
            Point2d offsetToPoint3 = point3 - point2;
            Point2d point4 = point1 + offsetToPoint3;
            // The first corner is repeated to close the outline.
            Point2d[] points = new Point2d[5] { point1, point2, point3, point4, point1 };
            var poly = new Poly2d();
            poly.Append(points);
            return new PolyEntity(entityLayer, Project.DefaultSecondaryLayers, poly, seam);
        }

        /// <summary>
        /// Lazily yields the notches and anchors of one dynamic-entity list. Callers must enumerate
        /// it fully and at once, because the archive reads happen only during enumeration. Grade
        /// info records are consumed without yielding anything, and an unknown record name throws.
        /// </summary>
        private IEnumerable<DynamicEntity> LoadDynamicEntities()
        {
            // Because this method is an iterator, the cache entry is added when enumeration
            // starts, not when the method is called.
            Archive.AddCacheEntry("CDynamicEntityList"); // 'populate cache
            int tmpCount = Archive.ReadUInt16();
            for (int index = 0; index < tmpCount; index++)
            {
                // 'type
                Archive.ReadInt32(); // 'type (always set to EDynamicEntity[2])
                string name = Archive.ReadCString();
                string[] segments = name.Split(' ');
                string largestSeg = segments[0];
                // The first word of the record name selects the layout. dir is 0 for a one-word
                // name; otherwise it is the code of the name's last character, which selects the
                // long notch layout.
                int dir = segments.Length > 1 ? name[name.Length - 1] : 0;
                switch (largestSeg)
                {
                    // Layout: a point count and the points, a quality string, a count of doubles
                    // and the doubles, then an issue string.
                    case "GRInfo":
                        {
                            int countPoints = Archive.ReadUInt16();
                            var positions = new Point2d[countPoints];
                            for (int i = 0; i < countPoints; i++)
                            {
                                double xPart = Archive.ReadPSXMLDouble();
                                double yPart = Archive.ReadPSXMLDouble();
                                positions[i] = new Point2d(xPart, yPart);
                            }

                            Archive.ReadCString(); // 'Quality
                            int numBytes = Archive.ReadUInt16();
                            var gradeDistances = new double[numBytes];
                            for (int j = 0; j < numBytes; j++)
                            {
                                gradeDistances[j] = Archive.ReadPSXMLDouble();
                            }

                            Archive.ReadCString(); // 'Issue
                            break;
                        }

                    // Same as GRInfo up to the points, then one closing string.
                    case "GRInfoEnd":
                        {
                            int countPoints = Archive.ReadUInt16();
                            var positions = new Point2d[countPoints];
                            for (int i = 0; i < countPoints; i++)
                            {
                                double xPart = Archive.ReadPSXMLDouble();
                                double yPart = Archive.ReadPSXMLDouble();
                                positions[i] = new Point2d(xPart, yPart);
                            }

                            Archive.ReadCString(); // '????
                            break;
                        }

                    case "ENotch":
                        {
                            double location = Archive.ReadPSXMLDouble(); // 'Distance
                            int attachment = 0; // 'Placement
                            bool sideLeftRight = true;
                            bool isPercent = false;
                            double depth = 0.25;
                            double gap = 0.25;
                            uint color;
                            // The short layout skips four position doubles and keeps the defaults:
                            // start placement, outside side, depth and gap of 0.25, and colour 0,
                            // which maps to the plot layer.
                            if (dir == 0)
                            {
                                Archive.ReadPSXMLDouble(); // 'Position
                                Archive.ReadPSXMLDouble(); // 'Position
                                Archive.ReadPSXMLDouble(); // 'Position
                                Archive.ReadPSXMLDouble(); // 'Position
                                color = 0;
                            }
                            else
                            {
                                attachment = Archive.ReadInt32(); // "Return Ref"
                                uint noteOptions = Archive.ReadUInt32();
                                // Bit 0 of the option word selects the outside side, and bit 4
                                // marks a percentage notch; the value 17 sets both.
                                sideLeftRight = (noteOptions & 0x1) != 0x0;
                                isPercent = (noteOptions & PercentMask) != 0x0;
                                depth = Archive.ReadPSXMLDouble();

                                // Don't use SKG depths
                                if (depth <= 0.0)
                                {
                                    depth = DefaultNotchDepth;
                                }

                                // Negative gaps are clamped to 0. The colour keeps only its low
                                // four bits, and values from 4 up make GetNotchPlotType throw.
                                gap = Math.Max(Archive.ReadPSXMLDouble(), 0.0);
                                color = Archive.ReadUInt32() & NotchStyleMask;

                                // Retain Option 16 from SKG
                                // theGradeOptions: CType(48) = Use .004 Inches, Use Increment
                                // theGradeOptions: CType(64) = Active
                            }

                            // 'Grade Options
                            uint gradeOptions = Archive.ReadUInt32();
                            // Example: options 50 include bit 5 (50 & 48 = 32), so a grade width
                            // follows. Then 50 & 15 = 2 selects a slit, which forces the gap to 0.
                            if ((gradeOptions & GradeNotchByInc) != 0u)
                            {
                                Archive.ReadPSXMLDouble(); // 'Grade Width
                            }

                            gradeOptions &= NotchStyleMask;
                            Style notchStyle = GetNotchType(gradeOptions);
                            if (notchStyle == Style.Slit)
                            {
                                gap = 0.0;
                            }

                            Layer notchLayer = GetNotchPlotType(color);
                            // Distances are in native units at this point; ProcessEntities
                            // converts the percentage ones.
                            var notchPosition = new Position(location, GetNotchPlacementType(attachment), DistanceUnits.Native, sideLeftRight ? Side.External : Side.Internal);
                            var theNotch = new Notch(notchLayer, notchStyle, new PositiveDouble(depth), new NonnegativeDouble(gap), notchPosition);
                            // The same notch object is stored here and yielded, so ProcessEntities
                            // can find it with a set lookup.
                            if (isPercent)
                            {
                                _percentageNotches.Add(theNotch);
                            }

                            // Yielding here pauses the reading until the caller asks for the next
                            // item.
                            yield return theNotch;

                            break;
                        }

                    case "EButtons":
                        {
                            // All fields are read before the count is checked, so a record with
                            // zero anchors is consumed and yields nothing.
                            int anchorCount = Archive.ReadInt32();
                            uint anchorColor = Archive.ReadUInt32();
                            uint anchorStyle = Archive.ReadUInt32();
                            // Negative start and end offsets are clamped to 0.
                            NonnegativeDouble anchorOffsetLeft = new NonnegativeDouble(Math.Max(0.0, Archive.ReadPSXMLDouble()));
                            NonnegativeDouble anchorOffsetRight = new NonnegativeDouble(Math.Max(0.0, Archive.ReadPSXMLDouble()));
                            double anchorWidth = Archive.ReadPSXMLDouble();
                            double anchorHeight = Archive.ReadPSXMLDouble();
                            Archive.ReadInt32(); // 'style or color?
                            Archive.ReadInt32(); // 'style or color?
                            if (anchorCount > 0)
                            {
                                if (anchorWidth <= 0.0)
                                {
                                    anchorWidth = 0.25;
                                }

                                if (anchorHeight <= 0.0)
                                {
                                    anchorHeight = 0.25;
                                }

                                AnchorEntityType anchorType;
                                // Style 0 gives a line anchor whose length is forced to 0.25, and
                                // style 2 gives a circle with the stored sizes. Style 1 moves on
                                // to the next record, and other values throw.
                                switch (anchorStyle)
                                {
                                    case 0U:
                                        anchorType = AnchorEntityType.Line;
                                        anchorHeight = 0.25;
                                        break;
                                    // Rectangle anchors have no anchor type in Core; the
                                        // record is consumed and no anchor is produced.
                                    case 1U:
                                        continue;
                                    case 2U:
                                        anchorType = AnchorEntityType.Circle;
                                        break;
                                    default:
                                        throw new PatParseException("Unknown anchor style found in file.");
                                }

                                // anchorWidth becomes the radius and anchorHeight the length.
                                var theAnchor = new Anchor(
                                    layer: _importLayers.GetAnchorLayer((int)anchorColor, anchorType),
                                    entityType: anchorType,
                                    anchorCount: anchorCount,
                                    radius: new PositiveDouble(anchorWidth),
                                    length: new PositiveDouble(anchorHeight),
                                    distanceFromStart: anchorOffsetLeft,
                                    distanceFromEnd: anchorOffsetRight);
                                yield return theAnchor;
                            }

                            break;
                        }

                    // Any other first word throws, because the record's length is not known here.
                    default:
                        {
                            throw new PatParseException("Unknown dynamic entity type: '" + largestSeg + "'.");
                        }
                }
            }
        }

        /// <summary>
        /// Style code 2 gives a slit; 1 and every other value give a V notch.
        /// </summary>
        private Style GetNotchType(uint notchType)
        {
            switch (notchType)
            {
                case 1U:
                    return Style.V;
                case 2U:
                    return Style.Slit;
                default:
                    return Style.V;
            }
        }

        /// <summary>
        /// Code 2 places the notch at the end; 1 and all other codes place it at the start.
        /// </summary>
        private Placement GetNotchPlacementType(int notchPlaceType)
        {
            switch (notchPlaceType)
            {
                case 1:
                    {
                        // Den               (img1)
                        //     3              C                                B
                        //   _ _ _            __ __            __                __
                        //   |         2            0        2  |               |
                        //   |         |            |        |  |               |
                        //1  |         ¯  D           A       C  ¯           D  ¯
                        //   |
                        //   ¯ _ _ _    |
                        //        4     ¯            ¯        ¯
                        return Placement.Start;
                    }

                case 2:
                    {
                        // Den              (img2)
                        //     3                               3
                        //   ________   _   ________    _   ________
                        //   |      |2     |      |     2      |     |
                        //   |      |      |      |            |     |
                        //1  |      ¯   ¯  |      |     1      ■     ¯
                        //   |      B      |      |
                        //   ¯____________ ¯ _______ _ _      _     |
                        //        4                                  4
                        return Placement.End;
                    }

                default:
                    {
                        // Den               (img3)
                        //     3                           3
                        //    2_____________        ________2_
                        //   |              |      |         |
                        //   |              |      |         |
                        //1  # Mat Inside    *      # 1 below *   Mat Inside
                        //   |              |      |         |
                        //   ¯¯ ¯¯¯¯ ¯ ¯¯¯¯¯¯  ¯      ¯ ¯ ¯¯¯¯¯¯ ¯¯
                        //        4                         4
                        return Placement.Start;
                    }
            }
        }

        /// <summary>
        /// Consumes a counted list of revision records and checks each for its CRevisionInfo tag;
        /// nothing is kept.
        /// </summary>
        private void LoadRevisionInfo()
        {
            int revisionCount = Archive.ReadUInt16();
            for (int index = 0; index < revisionCount; index++)
            {
                if (Archive.ReadObjectType() != "CRevisionInfo")
                {
                    throw new PatParseException("Revision Info expected.");
                }

                Archive.AddCacheEntry("SomeClass");
                Archive.ReadUInt32(); // 'Version #
                // The eight-byte date is present only when this integer equals the marker value.
                // Otherwise the name follows directly.
                if (Archive.ReadInt32() == -2147483638L)
                {
                    Archive.ReadInt64(); // 'Date (Time64_t)
                }

                Archive.ReadCString(); // 'Name
                Archive.ReadCString(); // 'Notes
            }
        }

        /// <summary>
        /// Returns the angle of a direction vector in radians. The result lies in [0, 2π) for
        /// counterclockwise use and in (-2π, 0] for clockwise use. For example, (0,-1) gives 3π/2
        /// counterclockwise, and (0,1) gives -3π/2 clockwise.
        /// </summary>
        private static double VectorToAngle(double deltaX, double deltaY, bool clockwise = false)
        {
            // A zero-length vector returns deltaX, which is within Epsilon of 0.
            if (Math.Abs(deltaX - 0.0) < Epsilon && Math.Abs(deltaY - 0.0) < Epsilon)
            {
                return deltaX;
            }

            // Get the angle from start to end...
            double angle = Math.Atan2(deltaY, deltaX);
            while (angle < 0.0 && clockwise is false) // If we calculate a negative angle for a counterClockWise radius, increment by 2Pi
            {
                angle += (2 * Math.PI);
            }

            while (angle > 0.0 & clockwise) // If we calculate a positive angle for a clockWise radius, decrement by 2Pi
            {
                angle -= (2 * Math.PI);
            }

            return angle;
        }

        // 'In terminal what is number 4?
        // 'SRT is seam 1				SEM is seam 2	'Strapping(STRAP Mark) - not sure why we need this info in cad either?
        // 'SRT is seam 1 								'Second in cad
        private static SeamStyle GetSeamStyle(int value)
        {
            // Values outside 0 to 4, such as 5, throw.
            if (value == 0)
            {
                return SeamStyle.Extend;
            }
            // Connects, closure, met and strapping have no corner style in Core; those seams keep
            // the plain extend style.
            else if (value >= 1 && value <= 4)
            {
                return SeamStyle.Extend;
            }

            throw new PatParseException("Invalid seam value.");
        }

        /// <summary>
        /// Maps the entity plot type to a layer: 0 is plot, 1 the first cut, 2 reference and 3 the
        /// second cut. Any other value throws and aborts the import.
        /// </summary>
        private Layer GetPlotType(uint value)
        {
            switch (value)
            {
                // 'Most significant 32 bits store ARGB color value of plot line rather than plot layer type now.
                // 'This starts happening in v1.0 of terminal software.  Since we don't use these colors except for
                // 'setting the plot layer type, we can simply get the value of the 4 least significant bytes.
                case 0U:
                    {
                        return Project.DefaultPlotLayer;
                    }

                case 1U:
                    {
                        return Project.DefaultCutLayer;
                    }

                case 2U:
                    {
                        return Project.DefaultReferenceLayer;
                    }

                case 3U:
                    {
                        return Project.DefaultCut2Layer;
                    }

                default:
                    {
                        throw new PatParseException("Invalid plot type.");
                    }
            }
        }

        /// <summary>
        /// Differs from GetPlotType only for 1 and 3, which both give the drill layer.
        /// </summary>
        private Layer GetPointPlotType(uint value)
        {
            switch (value)
            {
                // 'Most significant 32 bits store ARGB color value of plot line rather than plot layer type now.
                // 'This starts happening in v1.0 of terminal software.  Since we don't use these colors except for
                // 'setting the plot layer type, we can simply get the value of the 4 least significant bytes.
                case 0U:
                    {
                        return Project.DefaultPlotLayer;
                    }

                case 1U:
                    {
                        return Project.DefaultDrillLayer;
                    }

                case 2U:
                    {
                        return Project.DefaultReferenceLayer;
                    }

                case 3U:
                    {
                        return Project.DefaultDrillLayer;
                    }

                default:
                    {
                        throw new PatParseException("Invalid plot type.");
                    }
            }
        }

        /// <summary>
        /// Maps the masked notch colour: codes 0 and 2 give the plot layer, and codes 1 and 3 give
        /// the notch layer.
        /// </summary>
        private Layer GetNotchPlotType(uint value)
        {
            switch (value)
            {
                case 0:
                    {
                        return Project.DefaultPlotLayer;
                    }

                case 1:
                    {
                        return Project.DefaultNotchLayer;
                    }

                case 2:
                    {
                        return Project.DefaultPlotLayer;
                    }

                case 3:
                    {
                        return Project.DefaultNotchLayer;
                    }

                default:
                    {
                        throw new PatParseException("Invalid plot type.");
                    }
            }
        }

        /// <summary>
        /// Codes 0 and 1 give no fill and codes 2 and 3 a custom fill; anything else throws.
        /// </summary>
        private static PatternFillColorStyle GetPatterFillColorStyle(int fillType)
        {
            switch (fillType)
            {
                case 0:
                    {
                        return PatternFillColorStyle.None;
                    }

                case 1:
                    {
                        return PatternFillColorStyle.None;
                    }

                case 2:
                case 3:
                    {
                        return PatternFillColorStyle.Custom;
                    }

                default:
                    {
                        throw new PatParseException("Invalid color fill type.");
                    }
            }
        }

        /// <summary>
        /// Only code 0 gives no fill; codes 1 to 3 give a custom fill, and anything else throws.
        /// </summary>
        private static CopyFillColorStyle GetCopyFillColorStyle(int fillType)
        {
            switch (fillType)
            {
                case 0:
                    {
                        return CopyFillColorStyle.None;
                    }

                case 1:
                    {
                        return CopyFillColorStyle.Custom;
                    }

                case 2:
                case 3:
                    {
                        return CopyFillColorStyle.Custom;
                    }

                default:
                    {
                        throw new PatParseException("Invalid color fill type.");
                    }
            }
        }

        /// <summary>
        /// Takes the low three bytes, in order, as the colour channels after an opaque alpha, and
        /// ignores the top byte. For example, 0x00332211 gives the channel values 0x11, 0x22 and
        /// 0x33.
        /// </summary>
        private static HSLColor GetHSLColor(uint colorValue)
        {
            byte b1 = (byte)(colorValue & 0xFFu);
            byte b2 = (byte)((colorValue >> 8) & 0xFFu);
            byte b3 = (byte)((colorValue >> 16) & 0xFFu);
            return HSLColor.FromArgb(255, b1, b2, b3);
        }

        /// <summary>
        /// Releases the archive if ProcessPatFile created one.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup runs only when called from Dispose, and the null check covers an importer that
        /// never read a file.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Archive?.Dispose();
            }
        }
    }
}

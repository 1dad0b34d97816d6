/*
 * Reads and writes the motion engine's line-based text formats: input files of settings and
 * copies, output files of element results and pulse collections, flat pulse dumps, and C source
 * arrays of pulses for firmware tests. The input and output formats put one value per line, wrap
 * records in start/end tags, and wrap lists in "startarray"/"endarray" lines. WriteArray writes
 * those lists and the two ReadArray overloads read them, handing each item's already-read first
 * line to the item reader. Static fields carry state between the helpers: _tabs sets C
 * indentation, the two complex-pulse flags pick the per-pulse layout, and _instances plus the
 * running totals are filled by ReadOutputFile and used by ReadPathPulse. Each public method
 * catches every exception and reports failure by returning false or an empty array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.MotionControl.Engine.ElementGeneration;
using Quaneren.MotionControl.Engine.Elements;
using Quaneren.MotionControl.Engine.MotionGeneration;
using Quaneren.MotionControl.Engine.PulseGeneration;
using Quaneren.MotionControl.Engine.Utilities;
using Point = Quaneren.MotionControl.Engine.Elements.Point;

namespace Quaneren.MotionControl.Engine
{
    /// <summary>
    /// Stateless from the caller's view but backed by mutable static fields, so each public call
    /// assumes no other call is using the same fields at the same time.
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// First line of every input file written by WriteToFile; ReadInputFile rejects any other
        /// value.
        /// </summary>
        private const int InputVersion = 8;
        /// <summary>
        /// Second line of output files, after the "p" tag; ReadOutputFile compares it to this
        /// value.
        /// </summary>
        private const int OutputVersion = 4;
        /// <summary>
        /// Second line of the flat heartbeat pulse dump, after the "r" tag.
        /// </summary>
        private const int RealPulseOutputVersion = 1;
        /// <summary>
        /// Output files and flat path pulse dumps both start with "p", so this value (2, against
        /// OutputVersion 4) is the only thing that tells the two apart: each reader rejects the
        /// other's file at the version line.
        /// </summary>
        private const int PathPulseOutputVersion = 2;
        /// <summary>
        /// Indentation depth used by WriteTabbedLine; the code writers raise it inside the array
        /// braces and lower it after.
        /// </summary>
        private static int _tabs;
        /// <summary>
        /// Chooses between the 13-line and 4-line pulse layouts while reading; ReadOutputFile sets
        /// it from the file's flag line before any pulse is read.
        /// </summary>
        private static bool _readComplexPulses = true;
        /// <summary>
        /// Tool instances read from an output file's tools section. ReadOutputFile clears it, and
        /// ReadPathPulse looks tools up in it by type name.
        /// </summary>
        private static readonly List<ToolInstance> _instances = new List<ToolInstance>();
        /// <summary>
        /// Fallback tool for simple pulses when the file has no tools section, so every pulse read
        /// in that layout still gets a non-null Tool.
        /// </summary>
        private static readonly ToolInstance _dummyInstance = new ToolInstance("Free", new ToolProfile(true, true, 250, 250, 66, 40, 40, 4, 0, new double[0], new double[0]), Point.Zero, 0.0, 0.0, 0.0);
        /// <summary>
        /// Chooses the pulse layout while writing; WriteOutputFile sets it before any pulse goes
        /// through WritePathPulse, which reads it.
        /// </summary>
        private static bool _writeComplexPulses;

        /// <summary>
        /// Writes a C source file with a count variable and an initializer array holding one row of
        /// X, Y and theta pulse counts per pulse. FileMode.Create replaces any existing file.
        /// Returns false if anything throws, and the file may then be left partly written.
        /// </summary>
        public static bool WriteHeartbeatCodeFile(string fileName, IReadOnlyList<HeartbeatPulse> pulses)
        {
            try
            {
                // Reset because an exception after the increment below skips the matching
                // decrement, which would otherwise indent the next generated file.
                _tabs = 0;
                using (var fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.WriteTabbedLine("// This is an auto-generated debug file for testing path pulses.");
                        writer.WriteTabbedLine("// DO NOT MODIFY without changing the generation method.");
                        writer.WriteTabbedLine("// The generation method is located in Quaneren.MotionControl.Engine.FileUtility.WriteHeartbeatCodeFile().");
                        writer.WriteTabbedLine("// To generate pulses for different geometry, use Motion Control Tester.");
                        writer.WriteTabbedLine("");

                        writer.WriteTabbedLine("#include \"stddef.h\"");
                        writer.WriteTabbedLine("#include \"HeartbeatPulse.h\"");
                        writer.WriteTabbedLine("");

                        // Preprocessor lines go through plain WriteLine so they are never
                        // indented, whatever _tabs holds.
                        writer.WriteLine("#ifndef PATHPULSE_TESTING");
                        // With two pulses (1,2,0) and (3,-1,1), this line reads "size_t
                        // HeartbeatPulseTestSampleCount = 2;", the next declares an array of 2,
                        // and the loop writes "{ 1, 2, 0 }," and "{ 3, -1, 1 }," one tab in.
                        writer.WriteTabbedLine($"size_t HeartbeatPulseTestSampleCount = {pulses.Count};");
                        writer.WriteTabbedLine($"HeartbeatPulse HeartbeatPulseTestSample[{pulses.Count}] = ");
                        writer.WriteTabbedLine("{");
                        ++_tabs;

                        // The doubled braces in the interpolated string give literal braces. The
                        // last row also ends in a comma, which C accepts in an initializer list.
                        foreach (var pulse in pulses)
                            writer.WriteTabbedLine($"{{ {pulse.XPulses}, {pulse.YPulses}, {pulse.ThetaPulses} }},");

                        --_tabs;
                        writer.WriteTabbedLine("};");
                        writer.WriteLine("#endif");
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Works like WriteHeartbeatCodeFile, but for path pulses. It first flattens every
        /// collection into one array so the C side sees a single sequence.
        /// </summary>
        public static bool WriteCodeFile(string fileName, IReadOnlyList<PathPulseCollection> pulses)
        {
            try
            {
                _tabs = 0;
                using (var fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        // Flattening keeps collection order and then pulse order. Collections
                        // holding 3 and 2 pulses give a count of 5, with the first collection's
                        // pulses first.
                        var allPulses = pulses.SelectMany(p => p.Pulses).ToList();

                        writer.WriteTabbedLine("// This is an auto-generated debug file for testing path pulses.");
                        writer.WriteTabbedLine("// DO NOT MODIFY without changing the generation method.");
                        writer.WriteTabbedLine("// The generation method is located in Quaneren.MotionControl.Engine.FileUtility.WriteCodeFile().");
                        writer.WriteTabbedLine("// To generate pulses for different geometry, use Motion Control Tester.");
                        writer.WriteTabbedLine("");

                        writer.WriteTabbedLine("#include \"stddef.h\"");
                        writer.WriteTabbedLine("#include \"PathPulse.h\"");
                        writer.WriteTabbedLine("");

                        writer.WriteLine("#ifndef PATHPULSE_TESTING");
                        writer.WriteTabbedLine($"size_t PathPulseTestSampleCount = {allPulses.Count};");
                        writer.WriteTabbedLine($"PathPulse PathPulseTestSample[{allPulses.Count}] = ");
                        writer.WriteTabbedLine("{");
                        ++_tabs;

                        foreach (var pulse in allPulses)
                            writer.WriteTabbedLine($"{{ {pulse.TimeFromLastPulse}, {pulse.PulseXFraction}, {pulse.PulseYFraction}, {pulse.ThetaPulses} }},");

                        --_tabs;
                        writer.WriteTabbedLine("};");
                        writer.WriteLine("#endif");
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Private extension so the code writers can call writer.WriteTabbedLine. Each line is
        /// prefixed with as many tab characters as _tabs holds at the moment of the call.
        /// </summary>
        private static void WriteTabbedLine(this TextWriter writer, string line)
        {
            writer.WriteLine(GetTabString() + line);
        }

        private static string GetTabString()
        {
            return new string('\t', _tabs);
        }

        /// <summary>
        /// Flat heartbeat dump: the tag "r", the version, then one line per pulse with three
        /// space-separated integers. ReadRealPulseOutputFile reads this layout.
        /// </summary>
        public static bool WriteRealPulseOutputFile(string fileName, IReadOnlyList<HeartbeatPulse> pulses)
        {
            try
            {
                using (var fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.WriteLine("r");
                        writer.WriteLine(RealPulseOutputVersion);

                        foreach (var pulse in pulses)
                            writer.WriteLine($"{pulse.XPulses} {pulse.YPulses} {pulse.ThetaPulses}");
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the layout of WriteRealPulseOutputFile. Any problem (missing file, wrong tag or
        /// version, a line without exactly three fields, a non-integer field) returns an empty
        /// array and drops the pulses already parsed, so callers cannot tell a failed read from an
        /// empty file.
        /// </summary>
        public static IReadOnlyList<HeartbeatPulse> ReadRealPulseOutputFile(string fileName)
        {
            try
            {
                var pulses = new List<HeartbeatPulse>();
                using (var fileStream = new FileStream(fileName, FileMode.Open))
                {
                    using (var reader = new StreamReader(fileStream))
                    {
                        var line = reader.ReadLine();

                        if (line != "r")
                            return new HeartbeatPulse[0];

                        line = reader.ReadLine();

                        // A missing version line gives int.Parse a null and throws, and the catch
                        // below turns that into an empty result.
                        if (int.Parse(line) != RealPulseOutputVersion)
                            return new HeartbeatPulse[0];

                        while (!reader.EndOfStream)
                        {
                            line = reader.ReadLine();
                            // Blank lines are skipped rather than treated as bad rows, so a
                            // trailing newline at the end of the file is harmless.
                            if (string.IsNullOrEmpty(line))
                                continue;

                            var strs = line.Split(' ');

                            if (strs.Length != 3)
                                return new HeartbeatPulse[0];

                            // The line "5 -2 0" becomes HeartbeatPulse(5, -2, 0).
                            pulses.Add(new HeartbeatPulse(int.Parse(strs[0]), int.Parse(strs[1]), int.Parse(strs[2])));
                        }
                    }
                }
                return pulses;
            }
            catch
            {
                return new HeartbeatPulse[0];
            }
        }

        /// <summary>
        /// Flat path pulse dump: "p", version 2, then one line per pulse with six space-separated
        /// values, all collections run together in order. Only this subset of each pulse's fields
        /// is kept.
        /// </summary>
        public static bool WritePathPulses(string fileName, IReadOnlyList<PathPulseCollection> pulses)
        {
            try
            {
                using (var fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.WriteLine("p");
                        writer.WriteLine(PathPulseOutputVersion);

                        foreach (var collection in pulses)
                        {
                            foreach (var pulse in collection.Pulses)
                            {
                                // F6 rounds each value to six decimals, so 0.1234567 is stored as
                                // "0.123457". Field order is time, X fraction, Y fraction, theta
                                // pulses, velocity, acceleration.
                                writer.WriteLine($"{pulse.TimeFromLastPulse:F6} {pulse.PulseXFraction:F6} {pulse.PulseYFraction:F6} {pulse.ThetaPulses:F6} {pulse.CurrentVelocity:F6} {pulse.CurrentAcceleration:F6}");
                            }
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the WritePathPulses layout into pulses with no tool, pulse number 1, and zeros for
        /// every field the dump does not hold. Wrong tag or version, a line with fewer than six
        /// fields (index out of range) or bad numbers all give an empty array.
        /// </summary>
        public static IReadOnlyList<PathPulse> ReadPathPulseOutputFile(string fileName)
        {
            try
            {
                var pulses = new List<PathPulse>();
                using (var fileStream = new FileStream(fileName, FileMode.Open))
                {
                    using (var reader = new StreamReader(fileStream))
                    {
                        var line = reader.ReadLine();

                        if (line != "p")
                            return new PathPulse[0];

                        line = reader.ReadLine();

                        if (int.Parse(line) != PathPulseOutputVersion)
                            return new PathPulse[0];

                        while (!reader.EndOfStream)
                        {
                            line = reader.ReadLine();
                            if (string.IsNullOrEmpty(line))
                                continue;

                            var strs = line.Split(' ');

                            // Acceleration (field 5) is passed before velocity (field 4), the same
                            // argument order ReadPathPulse uses, where acceleration comes before
                            // velocity. Fields 1 to 3 fill the X fraction, Y fraction and theta
                            // pulse slots.
                            pulses.Add(new PathPulse(null, 1, 0, double.Parse(strs[0]), double.Parse(strs[5]), double.Parse(strs[4]), 0, 0, double.Parse(strs[1]), double.Parse(strs[2]), double.Parse(strs[3]), 0, 0));
                        }
                    }
                }
                return pulses;
            }
            catch
            {
                return new PathPulse[0];
            }
        }

        /// <summary>
        /// Writes the result file that ReadOutputFile parses: header, elapsed time, the complex
        /// flag, an optional tools section, one tag, length and id per element, then the pulse
        /// collections. If complexPulses is set, pulses must be non-empty, because the tool list
        /// comes from the consumer of the first collection's type. Otherwise the exception makes
        /// this return false.
        /// </summary>
        public static bool WriteOutputFile(string fileName, MotionSettings settings, IReadOnlyList<PathPulseCollection> pulses, IReadOnlyList<Element> elements, long elapsedTime, bool complexPulses)
        {
            try
            {
                using (var fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.WriteLine("p");
                        writer.WriteLine(OutputVersion);
                        writer.WriteLine(elapsedTime);

                        // Stored in the static field because WritePathPulse is reached through
                        // WriteArray's delegate and has no parameter for it.
                        _writeComplexPulses = complexPulses;
                        WriteBool(_writeComplexPulses, writer);
                        if (_writeComplexPulses)
                        {
                            var consumer = settings.GetConsumer(pulses[0].Type);
                            // Each instance is written profile-first with no tags, so
                            // ReadOutputFile's loop can take each instance's first line as the
                            // SupportsTheta flag and stop on "endtools".
                            foreach (var instance in consumer.Instances)
                                WriteToolInstanceOutput(instance, writer);
                            // The tool GetTool(-1) returns is appended after the consumer's own
                            // instances and is read back as one more entry in _instances.
                            WriteToolInstanceOutput(consumer.GetTool(-1), writer);
                            writer.WriteLine("endtools");
                        }

                        foreach (var element in elements)
                        {
                            // These three-letter tags differ from WriteElement's input tags, and
                            // ReadElementResult keeps them only as text. Bezier segments appear
                            // here as "bez", since input Beziers are split into BezierSegment
                            // elements when read. An unknown element type throws, and the method
                            // returns false with the file partly written.
                            switch (element)
                            {
                                case Arc _:
                                    writer.WriteLine("arc");
                                    break;
                                case BezierSegment _:
                                    writer.WriteLine("bez");
                                    break;
                                case Command _:
                                    writer.WriteLine("cmd");
                                    break;
                                case Convey _:
                                    writer.WriteLine("cvy");
                                    break;
                                case Delay _:
                                    writer.WriteLine("dly");
                                    break;
                                case InterCopyPath _:
                                    writer.WriteLine("icp");
                                    break;
                                case Line _:
                                    writer.WriteLine("lin");
                                    break;
                                case StopAndTurn _:
                                    writer.WriteLine("stp");
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            // Length is always taken for the gantry consumer, whatever consumer
                            // types the pulse collections use.
                            writer.WriteLine(element.GetLength(ConsumerType.Gantry));
                            writer.WriteLine(element.Id);
                        }
                        writer.WriteLine("endelements");

                        WriteArray(pulses, writer, WritePathPulseCollection);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the element id as the collection's first line, which ReadArray hands to
        /// ReadPathPulseCollection as firstLine. The consumer type and a nested pulse array follow.
        /// </summary>
        private static void WritePathPulseCollection(PathPulseCollection pulses, StreamWriter writer)
        {
            writer.WriteLine(pulses.Element.Id);
            WriteConsumerType(pulses.Type, writer);
            WriteArray(pulses.Pulses, writer, WritePathPulse);
        }

        /// <summary>
        /// Complex pulses take 13 lines beginning with the tool's type name, and simple ones take 4
        /// lines beginning with the time since the last pulse. The reader picks the layout from the
        /// file's flag, not from the text, so both flags must match. In complex mode every pulse
        /// needs a non-null Tool, otherwise WriteOutputFile fails.
        /// </summary>
        private static void WritePathPulse(PathPulse pulse, StreamWriter writer)
        {
            if (_writeComplexPulses)
            {
                writer.WriteLine(pulse.Tool.Type);
                writer.WriteLine(pulse.PulseNumber);
                writer.WriteLine(pulse.TotalTime);
                writer.WriteLine(pulse.TimeFromLastPulse);
                writer.WriteLine(pulse.CurrentAcceleration);
                writer.WriteLine(pulse.CurrentVelocity);
                writer.WriteLine(pulse.CurrentDisplacement);
                writer.WriteLine(pulse.CurrentTheta);
                writer.WriteLine(pulse.PulseXFraction);
                writer.WriteLine(pulse.PulseYFraction);
                writer.WriteLine(pulse.ThetaPulses);
                writer.WriteLine(pulse.PulseXDisplacement);
                writer.WriteLine(pulse.PulseYDisplacement);
            }
            else
            {
                writer.WriteLine(pulse.TimeFromLastPulse);
                writer.WriteLine(pulse.PulseXFraction);
                writer.WriteLine(pulse.PulseYFraction);
                writer.WriteLine(pulse.ThetaPulses);
            }
        }

        /// <summary>
        /// Same scalar fields, in the same order, as WriteToolProfile, but without tags or the two
        /// fraction arrays. ReadToolInstance therefore rebuilds profiles with empty fraction
        /// arrays.
        /// </summary>
        private static void WriteToolProfileOutput(ToolProfile profile, StreamWriter writer)
        {
            WriteBool(profile.SupportsTheta, writer);
            WriteBool(profile.IsSteered, writer);
            WriteDouble(profile.MaxAcceleration, writer);
            WriteDouble(profile.MaxDeceleration, writer);
            WriteDouble(profile.MaxVelocity, writer);
            WriteDouble(profile.MaxThetaAcceleration, writer);
            WriteDouble(profile.MaxThetaDeceleration, writer);
            WriteDouble(profile.MaxThetaVelocity, writer);
            WriteDouble(profile.ReducedAccelerationElementLength, writer);
        }

        /// <summary>
        /// Profile first and type name after, the reverse of WriteToolInstance. ReadToolInstance
        /// depends on this order.
        /// </summary>
        private static void WriteToolInstanceOutput(ToolInstance instance, StreamWriter writer)
        {
            WriteToolProfileOutput(instance.Profile, writer);
            writer.WriteLine(instance.Type);
            WritePoint(instance.Offset, writer);
            WriteDouble(instance.ThetaAdjustment, writer);
            WriteDouble(instance.UpDelay, writer);
            WriteDouble(instance.DownDelay, writer);
        }

        /// <summary>
        /// The fields below hold running sums for the simple pulse layout. ReadOutputFile resets
        /// them, and they build up across every collection in file order, not per collection.
        /// </summary>
        private static double _pulsesPerRev;
        private static double _totalX;
        private static double _totalY;
        private static double _totalT;
        private static double _totalTime;
        /// <summary>
        /// Parses a WriteOutputFile result, filling the element list and grouping pulse collections
        /// by consumer type in file order. On any failure it returns false with processingTime 0.
        /// The dictionary is then left empty, but elements may hold the entries read before the
        /// failure.
        /// </summary>
        public static bool ReadOutputFile(string fileName, IReadOnlyCollection<Copy> copies, double pulsesPerRev, out Dictionary<ConsumerType, List<PathPulseCollection>> pulses, out long processingTime, out List<ElementResult> elements)
        {
            elements = new List<ElementResult>();
            pulses = new Dictionary<ConsumerType, List<PathPulseCollection>>();
            // Reset before the try so totals and tools from an earlier file never leak into this
            // one, even when this read fails early.
            _instances.Clear();
            _totalX = 0;
            _totalY = 0;
            _totalT = 0;
            _totalTime = 0;
            _pulsesPerRev = pulsesPerRev;

            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var line = reader.ReadLine();
                        if (string.IsNullOrEmpty(line) || line != "p")
                        {
                            processingTime = 0;
                            return false;
                        }

                        line = reader.ReadLine();
                        // A file from WritePathPulses also starts with "p" but has version 2, so
                        // it is rejected here.
                        if (string.IsNullOrEmpty(line) || !uint.TryParse(line, out var version) || version != OutputVersion)
                        {
                            processingTime = 0;
                            return false;
                        }

                        processingTime = long.Parse(reader.ReadLine());

                        // A missing line reads as null, and ReadBool turns that into false (the
                        // simple layout).
                        _readComplexPulses = ReadBool(reader.ReadLine());

                        if (_readComplexPulses)
                        {
                            line = reader.ReadLine();
                            // Each tool instance starts with its SupportsTheta line, so this loop
                            // passes that line in as firstLine. An empty line or the end of the
                            // stream ends the section the same way "endtools" does.
                            while (!string.IsNullOrEmpty(line) && line != "endtools")
                            {
                                _instances.Add(ReadToolInstance(reader, line));
                                line = reader.ReadLine();
                            }
                        }

                        line = reader.ReadLine();
                        // Each element record's first line is its three-letter tag. The element
                        // list must be complete before the pulses are read, because each
                        // collection looks up its element by id.
                        while (!string.IsNullOrEmpty(line) && line != "endelements")
                        {
                            elements.Add(ReadElementResult(reader, line));
                            line = reader.ReadLine();
                        }

                        var outputCollections = ReadArray(reader, elements, ReadPathPulseCollection);

                        // Collections of the same consumer type share one list in file order, and
                        // a type with no collections gets no key.
                        foreach (var pulse in outputCollections)
                        {
                            if (pulses.ContainsKey(pulse.Type))
                                pulses[pulse.Type].Add(pulse);
                            else
                                pulses[pulse.Type] = new List<PathPulseCollection>{pulse};
                        }
                        return true;
                    }
                }
            }
            catch
            {
                processingTime = 0;
                return false;
            }
        }

        /// <summary>
        /// firstLine is the element's three-letter tag from WriteOutputFile. Length and id follow
        /// on the next two lines.
        /// </summary>
        private static ElementResult ReadElementResult(StreamReader reader, string firstLine)
        {
            var length = ReadDouble(reader);
            var affectedId = uint.Parse(reader.ReadLine());

            return new ElementResult(firstLine, length, string.Empty, affectedId);
        }

        /// <summary>
        /// firstLine is the SupportsTheta flag already read by the caller's loop. C# evaluates
        /// arguments left to right, so the ReadDouble calls here and below take lines in the
        /// written order. The trailing reads are type name, offset X and Y, theta adjustment, up
        /// delay and down delay.
        /// </summary>
        private static ToolInstance ReadToolInstance(StreamReader reader, string firstLine)
        {
            var profile = new ToolProfile(
                ReadBool(firstLine),
                ReadBool(reader.ReadLine()),
                ReadDouble(reader),
                ReadDouble(reader),
                ReadDouble(reader),
                ReadDouble(reader),
                ReadDouble(reader),
                ReadDouble(reader),
                ReadDouble(reader),
                new double[0],
                new double[0]);

            return new ToolInstance(reader.ReadLine(), profile, new Point(ReadDouble(reader), ReadDouble(reader)), ReadDouble(reader), ReadDouble(reader), ReadDouble(reader));
        }

        /// <summary>
        /// Reads the element id, the consumer type and a nested pulse array. The pulses are read
        /// before the element lookup, so the reader sits past the whole collection even when the
        /// lookup fails.
        /// </summary>
        private static PathPulseCollection ReadPathPulseCollection(StreamReader reader, IReadOnlyCollection<ElementResult> elements, string firstLine)
        {
            var elementId = uint.Parse(firstLine);
            var consumerType = reader.ReadLine();
            ConsumerType type;
            switch (consumerType)
            {
                case "gantry":
                    type = ConsumerType.Gantry;
                    break;
                case "conveyor":
                    type = ConsumerType.Conveyor;
                    break;
                default:
                    // Only the two tags WriteConsumerType produces are accepted. Anything else
                    // throws, and ReadOutputFile returns false.
                    throw new ArgumentOutOfRangeException();
            }

            var pulses = ReadArray(reader, elements, ReadPathPulse);

            // First throws when no element has this id, which fails the whole read. With duplicate
            // ids the first match is used.
            var ret = new PathPulseCollection(type, elements.First(e => e.Id == elementId));
            ret.Pulses.AddRange(pulses);
            return ret;
        }

        /// <summary>
        /// Complex layout: firstLine is the tool type name and the next 12 lines follow the
        /// constructor order. Simple layout: firstLine is the time since the last pulse, and the
        /// other fields come from running totals.
        /// </summary>
        private static PathPulse ReadPathPulse(StreamReader reader, IReadOnlyCollection<ElementResult> elements, string firstLine)
        {
            if (_readComplexPulses)
            {
                // Looked up by type name among the tools read from the file. With no match the
                // pulse gets a null Tool, and with duplicate names the first wins.
                return new PathPulse(_instances.FirstOrDefault(t => t.Type == firstLine),
                                 int.Parse(reader.ReadLine()),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader),
                                 ReadDouble(reader));
            }

            var tFromLastPulse = double.Parse(firstLine);
            var x = ReadDouble(reader);
            var y = ReadDouble(reader);
            var t = ReadDouble(reader);

            // Displacements are cumulative: X fractions 0.5 then 0.5 give PulseXDisplacement 0.5
            // then 1.0. Times 0.01 then 0.02 give TotalTime 0.01 then 0.03.
            _totalX += x;
            _totalY += y;
            _totalT += t;
            _totalTime += tFromLastPulse;

            // Pulse number is always 1 here, and acceleration, velocity and displacement are zero.
            // Theta is the cumulative theta pulses times pulsesPerRev passed through ToRadians:
            // with totals 5 and pulsesPerRev 0.5 that is ToRadians(2.5).
            return new PathPulse(_instances.Any() ? _instances[0] : _dummyInstance, 1, _totalTime, tFromLastPulse, 0, 0, 0, Utilities.Utilities.ToRadians(_totalT * _pulsesPerRev), x, y, t, _totalX, _totalY);
        }

        /// <summary>
        /// Consumes the "startarray" line. If that line is anything else, returns an empty list
        /// with that line already read. Items are read until "endarray", an empty line or the end
        /// of the stream, and each readFunc gets the item's first line and must consume exactly the
        /// rest of its item.
        /// </summary>
        private static IReadOnlyList<T> ReadArray<T>(StreamReader reader, IReadOnlyCollection<ElementResult> elements, Func<StreamReader, IReadOnlyCollection<ElementResult>, string, T> readFunc)
        {
            var items = new List<T>();
            if (reader.ReadLine() != "startarray")
                return items;

            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                // An item whose first line is empty also ends the array here, the same as
                // "endarray".
                if (string.IsNullOrEmpty(line) || line == "endarray")
                    break;

                items.Add(readFunc.Invoke(reader, elements, line));
            }

            return items;
        }

        /// <summary>
        /// Writes the input format that ReadInputFile reads: version, the settings block, then the
        /// copies array.
        /// </summary>
        public static bool WriteToFile(string fileName, IReadOnlyList<Copy> copies, MotionSettings settings)
        {
            try
            {
                using (var fileStream = new FileStream(fileName, FileMode.Create))
                {
                    using (var writer = new StreamWriter(fileStream))
                    {
                        writer.WriteLine(InputVersion);

                        WriteSettings(settings, writer);

                        WriteArray(copies, writer, WriteCopy);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Consumers come first, then the minimum constant-velocity fraction. ReadSettings reads
        /// them back in this order and skips the closing tag without checking it.
        /// </summary>
        private static void WriteSettings(MotionSettings settings, StreamWriter writer)
        {
            writer.WriteLine("startsettings");
            WriteArray(settings.Consumers, writer, WriteConsumer);
            WriteDouble(settings.MinimumConstantVelocityFraction, writer);
            writer.WriteLine("endsettings");
        }

        /// <summary>
        /// Field order here must match ReadMotionConsumer: type, profile, instances, linear
        /// distance, angular distance.
        /// </summary>
        private static void WriteConsumer(MotionConsumer consumer, StreamWriter writer)
        {
            writer.WriteLine("startconsumer");
            WriteConsumerType(consumer.Type, writer);
            WriteToolProfile(consumer.ConsumerProfile, writer);
            WriteArray(consumer.Instances, writer, WriteToolInstance);
            WriteDouble(consumer.LinearPulseDistance, writer);
            WriteDouble(consumer.AngularPulseDistance, writer);
            writer.WriteLine("endconsumer");
        }

        /// <summary>
        /// Writes the text that both ReadConsumerType and ReadPathPulseCollection map back. Any
        /// other enum value throws, and the public writer returns false.
        /// </summary>
        private static void WriteConsumerType(ConsumerType type, StreamWriter writer)
        {
            switch (type)
            {
                case ConsumerType.Gantry:
                    writer.WriteLine("gantry");
                    break;
                case ConsumerType.Conveyor:
                    writer.WriteLine("conveyor");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// The type name comes before the tagged profile here, unlike WriteToolInstanceOutput.
        /// ReadInputToolInstance reads in this order.
        /// </summary>
        private static void WriteToolInstance(ToolInstance instance, StreamWriter writer)
        {
            writer.WriteLine("startinstance");
            writer.WriteLine(instance.Type);
            WriteToolProfile(instance.Profile, writer);
            WritePoint(instance.Offset, writer);
            WriteDouble(instance.ThetaAdjustment, writer);
            WriteDouble(instance.UpDelay, writer);
            WriteDouble(instance.DownDelay, writer);
            writer.WriteLine("endinstance");
        }

        private static void WriteToolProfile(ToolProfile profile, StreamWriter writer)
        {
            writer.WriteLine("startprofile");
            WriteBool(profile.SupportsTheta, writer);
            WriteBool(profile.IsSteered, writer);
            WriteDouble(profile.MaxAcceleration, writer);
            WriteDouble(profile.MaxDeceleration, writer);
            WriteDouble(profile.MaxVelocity, writer);
            WriteDouble(profile.MaxThetaAcceleration, writer);
            WriteDouble(profile.MaxThetaDeceleration, writer);
            WriteDouble(profile.MaxThetaVelocity, writer);
            WriteDouble(profile.ReducedAccelerationElementLength, writer);
            // Each fraction is written through WriteDouble, one per line, so ReadToolProfile can
            // read it back with the ReadDouble overload that takes the item's first line.
            WriteArray(profile.AccelerationElementLengthFractions, writer, WriteDouble);
            WriteArray(profile.AccelerationFractions, writer, WriteDouble);
            writer.WriteLine("endprofile");
        }

        /// <summary>
        /// The elements are written as an array between copy tags, and ReadCopy reads that array
        /// itself because one Bezier can become several elements.
        /// </summary>
        private static void WriteCopy(Copy copy, StreamWriter writer)
        {
            writer.WriteLine("startcopy");
            WriteArray(copy.Elements, writer, WriteElement);
            writer.WriteLine("endcopy");
        }

        /// <summary>
        /// The first switch picks the start tag. The second writes the fields for that type after
        /// four common fields that every element writes. No per-element end tag is written, so
        /// ReadElement must consume exactly these lines. For example, a Line from (0,0) to (10,5)
        /// takes nine lines: "startline", tool index, affected tool index, the two angle values,
        /// then 0, 0, 10, 5.
        /// </summary>
        private static void WriteElement(Element element, StreamWriter writer)
        {
            string tag;

            switch (element)
            {
                case Arc _:
                    tag = "arc";
                    break;
                case Bezier _:
                    tag = "bez";
                    break;
                case Command _:
                    tag = "command";
                    break;
                case Convey _:
                    tag = "convey";
                    break;
                case Delay _:
                    tag = "delay";
                    break;
                case InterCopyPath _:
                    tag = "icpath";
                    break;
                case Line _:
                    tag = "line";
                    break;
                case StopAndTurn _:
                    tag = "stopturn";
                    break;
                default:
                    System.Diagnostics.Debugger.Break();
                    throw new ArgumentException("New unsupported element type.  Add a handler for this.");
            }

            writer.WriteLine("start" + tag);
            writer.WriteLine(element.ToolIndex);
            writer.WriteLine(element.AffectedToolIndex);
            WriteDouble(element.NextElementAngleChange, writer);
            WriteDouble(element.IndependentThetaChange, writer);

            switch (element)
            {
                case Arc containingArc:
                    WritePoint(containingArc.Start, writer);
                    WritePoint(containingArc.Center, writer);
                    WriteDouble(containingArc.Sweep, writer);
                    break;
                case Bezier containingBezier:
                    WritePoint(containingBezier.Start, writer);
                    WritePoint(containingBezier.StartHandle, writer);
                    WritePoint(containingBezier.EndHandle, writer);
                    WritePoint(containingBezier.End, writer);
                    break;
                case Command containingCommand:
                    writer.WriteLine(containingCommand.CommandTag);
                    // Commands and delays store a nested array of consumer type tags, which
                    // ReadElement reads through ReadConsumerType.
                    WriteArray(containingCommand.SupportedTypes, writer, WriteConsumerType);
                    break;
                case Convey containingConvey:
                    WritePoint(containingConvey.Start, writer);
                    WritePoint(containingConvey.End, writer);
                    WriteDouble(containingConvey.ConveyDistance, writer);
                    break;
                case Delay containingDelay:
                    WriteDouble(containingDelay.TimeDelay, writer);
                    WriteArray(containingDelay.SupportedTypes, writer, WriteConsumerType);
                    break;
                case InterCopyPath containingPath:
                    WritePoint(containingPath.Start, writer);
                    WritePoint(containingPath.End, writer);
                    break;
                case Line containingLine:
                    WritePoint(containingLine.Start, writer);
                    WritePoint(containingLine.End, writer);
                    break;
                // Stop-and-turn carries only the four common fields.
                case StopAndTurn _:
                    break;
                default:
                    System.Diagnostics.Debugger.Break();
                    throw new ArgumentException("New unsupported element type.  Add a handler for this.");
            }
        }

        /// <summary>
        /// ReadBool treats only "1" as true, so any other text, including a missing line, reads
        /// back as false.
        /// </summary>
        private static void WriteBool(bool b, StreamWriter writer)
        {
            writer.WriteLine(b ? "1" : "0");
        }

        /// <summary>
        /// Infinity gets a fixed token that ReadDouble maps to positive infinity before
        /// double.Parse would see it. Every other value, NaN included, uses the default formatting.
        /// </summary>
        private static void WriteDouble(double d, StreamWriter writer)
        {
            if (double.IsInfinity(d))
            {
                writer.WriteLine("infinity");
            }
            else
            {
                writer.WriteLine(d);
            }
        }

        /// <summary>
        /// X is written before Y. ReadPoint reads in the same order because C# evaluates
        /// constructor arguments left to right.
        /// </summary>
        private static void WritePoint(Point point, StreamWriter writer)
        {
            WriteDouble(point.X, writer);
            WriteDouble(point.Y, writer);
        }

        /// <summary>
        /// The framing that both ReadArray overloads expect. An empty sequence still writes both
        /// tags, and reading it back gives an empty list.
        /// </summary>
        private static void WriteArray<T>(IEnumerable<T> arr, StreamWriter writer, Action<T, StreamWriter> writeFunc)
        {
            writer.WriteLine("startarray");
            foreach (var item in arr)
                writeFunc.Invoke(item, writer);
            writer.WriteLine("endarray");
        }

        /// <summary>
        /// Reads a WriteToFile input file. settings stays null and copies stays empty unless the
        /// version check, the settings block and every copy all succeed, because both are assigned
        /// only at the end. Any parse error or unknown tag returns false.
        /// </summary>
        public static bool ReadInputFile(string fileName, ElementGeneratorConfig config, out Copy[] copies, out MotionSettings settings)
        {
            settings = null;
            copies = new Copy[0];

            try
            {
                using (var stream = new FileStream(fileName, FileMode.Open))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var line = reader.ReadLine();
                        if (string.IsNullOrEmpty(line) || !uint.TryParse(line, out var version) || version != InputVersion)
                            return false;

                        //need to do this so lambda has the closure
                        var inputSettings = ReadSettings(reader);

                        // Uses the two-argument ReadArray overload, and each copy becomes one Copy
                        // through ReadCopy with the settings and generator config bound in.
                        var loadedCopies = ReadArray(reader, (r, l) => ReadCopy(r, inputSettings, config, l));
                        copies = loadedCopies.ToArray();
                        settings = inputSettings;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the element array by hand instead of through ReadArray, because ReadElement
        /// appends to the list and can add several elements for one record.
        /// </summary>
        private static Copy ReadCopy(StreamReader reader, MotionSettings settings, ElementGeneratorConfig config, string firstLine)
        {
            if (firstLine != "startcopy")
                throw new ArgumentOutOfRangeException("Tag not recognized: " + firstLine);

            var elements = new List<Element>();

            var line = reader.ReadLine();
            if (line == "startarray")
            {
                while (true)
                {
                    line = reader.ReadLine();
                    // Stops at "endarray", an empty line, or the end of the stream (a null line).
                    // A missing "startarray" gives a copy with no elements.
                    if (string.IsNullOrEmpty(line) || line == "endarray")
                        break;

                    ReadElement(reader, line, settings, config, elements);
                }
            }

            // Skips the "endcopy" line without checking it.
            reader.ReadLine();
            return new Copy(elements.ToArray());
        }

        /// <summary>
        /// The four common fields are read first, in the order WriteElement writes them, before the
        /// tag picks the rest. Each constructor uses only some of them. Arc, Bezier and Line take
        /// the tool index and next-element angle change. Convey, inter-copy path and stop-and-turn
        /// take the independent theta change and affected tool index. Command and delay take only
        /// the affected tool index.
        /// </summary>
        private static void ReadElement(StreamReader reader, string firstLine, MotionSettings settings, ElementGeneratorConfig config, List<Element> elements)
        {
            var toolIndex = int.Parse(reader.ReadLine());
            var affectedToolIndex = int.Parse(reader.ReadLine());
            var nextElementAngleChange = ReadDouble(reader);
            var independentThetaChange = ReadDouble(reader);
            switch (firstLine)
            {
                case "startarc":
                    var start = ReadPoint(reader);
                    var center = ReadPoint(reader);
                    var sweep = ReadDouble(reader);
                    var arc = new Arc(start, center, sweep, toolIndex, nextElementAngleChange);
                    elements.Add(arc);
                    break;
                case "startbez":
                    var bStart = ReadPoint(reader);
                    var startHandle = ReadPoint(reader);
                    var endHandle = ReadPoint(reader);
                    var bEnd = ReadPoint(reader);
                    var bezier = new Bezier(bStart, startHandle, endHandle, bEnd, toolIndex, nextElementAngleChange);
                    // Bezier subdivision uses the gantry consumer's tool for this element's tool
                    // index and the generator config, so a settings block without a gantry
                    // consumer makes this record fail.
                    var tool = settings.GetConsumer(ConsumerType.Gantry).GetTool(toolIndex);
                    // One input Bezier can add several BezierSegment elements, which is why
                    // elements is a list passed in, not a single return value.
                    elements.AddRange(BezierSegmentFactory.SubdivideBezier(bezier, tool, config));
                    break;
                case "startcommand":
                    var tag = int.Parse(reader.ReadLine());
                    var types = ReadArray(reader, ReadConsumerType).ToArray();
                    // Only the numeric tag and the supported consumer types are stored in the
                    // file, so the string and numeric arguments here are fixed.
                    elements.Add(new Command(tag, "", 0, affectedToolIndex, types));
                    break;
                case "startconvey":
                    var conveyStart = ReadPoint(reader);
                    var conveyEnd = ReadPoint(reader);
                    var distance = ReadDouble(reader);
                    var convey = new Convey(conveyStart, conveyEnd, independentThetaChange, distance, affectedToolIndex);
                    elements.Add(convey);
                    break;
                case "startdelay":
                    var seconds = ReadDouble(reader);
                    var delays = ReadArray(reader, ReadConsumerType).ToArray();
                    elements.Add(new Delay(seconds, delays, affectedToolIndex));
                    break;
                case "starticpath":
                    var icpStart = ReadPoint(reader);
                    var icpEnd = ReadPoint(reader);
                    var icPath = new InterCopyPath(icpStart, icpEnd, independentThetaChange, affectedToolIndex);
                    elements.Add(icPath);
                    break;
                case "startline":
                    var lStart = ReadPoint(reader);
                    var lEnd = ReadPoint(reader);
                    var line = new Line(lStart, lEnd, toolIndex, nextElementAngleChange);
                    elements.Add(line);
                    break;
                case "startstopturn":
                    elements.Add(new StopAndTurn(independentThetaChange, affectedToolIndex));
                    break;
                default:
                    // An unknown tag throws. ReadInputFile catches it and returns false, and no
                    // copies are returned.
                    throw new ArgumentOutOfRangeException("Unsupported entity type: " + firstLine);
            }
        }

        /// <summary>
        /// The tag is checked on the way in but not on the way out: the line after the double is
        /// skipped whatever it holds.
        /// </summary>
        private static MotionSettings ReadSettings(StreamReader reader)
        {
            var line = reader.ReadLine();
            if (line != "startsettings")
                throw new ArgumentOutOfRangeException("Tag not recognized: " + line);

            var consumers = ReadArray(reader, ReadMotionConsumer);
            var velocity = ReadDouble(reader);

            reader.ReadLine();
            return new MotionSettings(consumers, velocity);
        }

        /// <summary>
        /// firstLine is the item's first line from ReadArray and must be the consumer start tag.
        /// The next line is the type, read through ReadConsumerType.
        /// </summary>
        private static MotionConsumer ReadMotionConsumer(StreamReader reader, string firstLine)
        {
            if (firstLine != "startconsumer")
                throw new ArgumentOutOfRangeException("Tag not recognized: " + firstLine);

            var type = ReadConsumerType(reader, reader.ReadLine());
            var profile = ReadToolProfile(reader);
            var instances = ReadArray(reader, ReadInputToolInstance);
            var linearPointDistance = ReadDouble(reader);
            var angularPointDistance = ReadDouble(reader);

            reader.ReadLine();
            return new MotionConsumer(type, profile, instances, linearPointDistance, angularPointDistance);
        }

        /// <summary>
        /// The reader is not used. The parameter is there so this method matches the delegate
        /// ReadArray expects and can be passed straight in for consumer type lists.
        /// </summary>
        private static ConsumerType ReadConsumerType(StreamReader reader, string firstLine)
        {
            switch (firstLine)
            {
                case "gantry":
                    return ConsumerType.Gantry;
                case "conveyor":
                    return ConsumerType.Conveyor;
                default:
                    throw new ArgumentOutOfRangeException("Type not recognized: " + firstLine);
            }
        }

        /// <summary>
        /// The type name comes before the profile, matching WriteToolInstance. The closing
        /// "endinstance" is skipped without a check.
        /// </summary>
        private static ToolInstance ReadInputToolInstance(StreamReader reader, string firstLine)
        {
            if (firstLine != "startinstance")
                throw new ArgumentOutOfRangeException("Tag not recognized: " + firstLine);

            var type = reader.ReadLine();

            var profile = ReadToolProfile(reader);
            var offset = ReadPoint(reader);
            var thetaAdjustment = ReadDouble(reader);
            var upDelay = ReadDouble(reader);
            var downDelay = ReadDouble(reader);

            var ret = new ToolInstance(type, profile, offset, thetaAdjustment, upDelay, downDelay);

            reader.ReadLine();
            return ret;
        }

        /// <summary>
        /// Reads the nine scalars in the order WriteToolProfile writes them, then the two fraction
        /// arrays, then skips the closing tag. The value written as
        /// ReducedAccelerationElementLength is passed in that same constructor position.
        /// </summary>
        private static ToolProfile ReadToolProfile(StreamReader reader)
        {
            var line = reader.ReadLine();
            if (line != "startprofile")
                throw new ArgumentOutOfRangeException("Tag not recognized: " + line);

            var supportsTheta = ReadBool(reader.ReadLine());
            var isSteered = ReadBool(reader.ReadLine());
            var maxAcceleration = ReadDouble(reader);
            var maxDeceleration = ReadDouble(reader);
            var maxVelocity = ReadDouble(reader);
            var maxThetaAcceleration = ReadDouble(reader);
            var maxThetaDeceleration = ReadDouble(reader);
            var maxThetaVelocity = ReadDouble(reader);
            var minAccelLength = ReadDouble(reader);
            var accelLengthFractions = ReadArray(reader, ReadDouble).ToArray();
            var accelFractions = ReadArray(reader, ReadDouble).ToArray();

            reader.ReadLine();
            return new ToolProfile(supportsTheta, isSteered, maxAcceleration, maxDeceleration, maxVelocity, maxThetaAcceleration, maxThetaDeceleration, maxThetaVelocity, minAccelLength, accelLengthFractions, accelFractions);
        }

        /// <summary>
        /// Same framing rules as the other overload, for item readers that need no element list.
        /// </summary>
        private static IReadOnlyList<T> ReadArray<T>(StreamReader reader, Func<StreamReader, string, T> readFunc)
        {
            var items = new List<T>();
            if (reader.ReadLine() != "startarray")
                return items;

            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine();
                if (string.IsNullOrEmpty(line) || line == "endarray")
                    break;

                items.Add(readFunc.Invoke(reader, line));
            }

            return items;
        }

        /// <summary>
        /// Left-to-right argument evaluation makes the first ReadDouble give X and the second give
        /// Y.
        /// </summary>
        private static Point ReadPoint(StreamReader reader)
        {
            return new Point(ReadDouble(reader), ReadDouble(reader));
        }

        /// <summary>
        /// Only the exact text "1" is true, and a null line is false.
        /// </summary>
        private static bool ReadBool(string line)
        {
            return line == "1";
        }

        private static double ReadDouble(StreamReader reader)
        {
            return ReadDouble(reader, reader.ReadLine());
        }

        /// <summary>
        /// The reader is not used, so this can serve as a ReadArray item reader for double arrays.
        /// Text other than the infinity token goes to double.Parse, which throws on null or
        /// non-numeric text. The enclosing public method turns that into a failure result.
        /// </summary>
        private static double ReadDouble(StreamReader reader, string firstLine)
        {
            return firstLine == "infinity" ? double.PositiveInfinity : double.Parse(firstLine);
        }
    }
}

/*
 * Round-trips the generated protobuf data collection messages through their binary wire form.
 * SoftwareException covers strings, a bool, a bytes field and 64-bit ids, including negative
 * values. JobSummaryData covers a nested MachineInfo, repeated MountPoints and JobInfo entries,
 * and the repeated PauseData nested inside each JobInfo.
 */
using Google.Protobuf;
using Quaneren.Plotting.Data;
using Xunit;

namespace Quaneren.Tests.PlottingData
{
    public class DataCollectionMessageTests
    {
        [Fact]
        public void SoftwareExceptionRoundTripsItsFields()
        {
            // Filled the way 029's DataCollectionUtilities builds a crash report.
            var sent = new SoftwareException
            {
                ProductName = "PatternSmith",
                ProductVersion = "11.2.0.4",
                X64 = true,
                ProjectFileName = @"C:\Projects\shirt.psp",
                DiagnosticZipFile = ByteString.CopyFrom(0x50, 0x4B, 0x03, 0x04, 0x00, 0xFF),
                ExceptionTime = 638700000000000000L,
                SystemIdMostSigBits = 0x59a107b26ce44e94L,
                SystemIdLeastSigBits = unchecked((long)0xa51ba45072e2520bUL),
                UnlockIdMostSigBits = -1L,
                UnlockIdLeastSigBits = 42L,
            };

            // ToByteArray followed by Parser.ParseFrom is the full encode and decode. A field that
            // is not written comes back at its default value, so each assert below catches a lost
            // field.
            var received = SoftwareException.Parser.ParseFrom(sent.ToByteArray());

            Assert.Equal("PatternSmith", received.ProductName);
            Assert.Equal("11.2.0.4", received.ProductVersion);
            Assert.True(received.X64);
            Assert.Equal(@"C:\Projects\shirt.psp", received.ProjectFileName);
            // The bytes field must come back byte for byte, including the 0x00 and 0xFF values.
            Assert.Equal(new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x00, 0xFF }, received.DiagnosticZipFile.ToByteArray());
            Assert.Equal(638700000000000000L, received.ExceptionTime);
            Assert.Equal(0x59a107b26ce44e94L, received.SystemIdMostSigBits);
            // The unsigned literal has its high bit set, so unchecked turns it into a negative
            // long. The int64 field has to carry the sign through the varint encoding, as does the
            // −1 below.
            Assert.Equal(unchecked((long)0xa51ba45072e2520bUL), received.SystemIdLeastSigBits);
            Assert.Equal(-1L, received.UnlockIdMostSigBits);
            Assert.Equal(42L, received.UnlockIdLeastSigBits);
            // Generated messages compare by value, so this also covers every field the asserts
            // above do not name.
            Assert.Equal(sent, received);
        }

        [Fact]
        public void JobSummaryKeepsNestedAndRepeatedMessages()
        {
            // The float values 120.5, 1.5, −2 and 3.25 are exact in binary, so Assert.Equal on
            // floats can compare them without a tolerance.
            var machine = new MachineInfo { ControllerName = "M8", TableLength = 120.5f, ActiveHours = 5000L, ProjectorIpAddress = "127.0.0.1" };
            machine.MountPoints.Add(new MountPoint { Name = "Knife", Type = "Cut", X = 1.5f, Y = -2f });
            machine.MountPoints.Add(new MountPoint { Name = "Pen", Type = "Mark", X = 0f, Y = 3.25f });

            var first = new JobInfo { ProjectFileName = "a.psp", TableName = "Table 1", JobActiveSeconds = 600, NestedLength = 2.75, PauseCount = 2 };
            // PauseCause is a bytes field filled from UTF-8 text and read back with ToStringUtf8.
            // The second pause leaves it unset.
            first.PauseData.Add(new PauseInfo { PauseStartTime = 100L, PauseActiveSeconds = 30, PauseCause = ByteString.CopyFromUtf8("door") });
            first.PauseData.Add(new PauseInfo { PauseStartTime = 200L, PauseActiveSeconds = 5 });
            // The second job sets only two fields, so everything else decodes to its default and
            // its PauseData list comes back empty.
            var second = new JobInfo { ProjectFileName = "b.psp", JobCancelled = true };

            var sent = new JobSummaryData { SoftwareName = "PatternSmith", SoftwareVersion = "11", MachineInfo = machine };
            sent.JobInfo.Add(first);
            sent.JobInfo.Add(second);

            // Parsing the whole summary exercises nesting three levels deep: JobSummaryData, then
            // JobInfo, then PauseInfo.
            var received = JobSummaryData.Parser.ParseFrom(sent.ToByteArray());

            Assert.Equal("M8", received.MachineInfo.ControllerName);
            Assert.Equal(120.5f, received.MachineInfo.TableLength);
            Assert.Equal(5000L, received.MachineInfo.ActiveHours);
            Assert.Equal(new[] { "Knife", "Pen" }, new[] { received.MachineInfo.MountPoints[0].Name, received.MachineInfo.MountPoints[1].Name });
            Assert.Equal(3.25f, received.MachineInfo.MountPoints[1].Y);
            Assert.Equal(2, received.JobInfo.Count);
            Assert.Equal(2, received.JobInfo[0].PauseData.Count);
            Assert.Equal("door", received.JobInfo[0].PauseData[0].PauseCause.ToStringUtf8());
            Assert.Equal(5u, received.JobInfo[0].PauseData[1].PauseActiveSeconds);
            Assert.True(received.JobInfo[1].JobCancelled);
            Assert.Empty(received.JobInfo[1].PauseData);
            Assert.Equal(sent, received);
        }
    }
}

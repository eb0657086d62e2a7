/*
 * The rules of the library BrilaTro.Tools: serial numbers, hex helpers, XML files, program data
 * folders, profiler marks, statistics, timeouts and the geometry types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrilaTro.Tools;
using BrilaTro.Tools.Profiler;
using BrilaTro.Tools.Storage;
using BrilaTro.Tools.Types;
using Xunit;

namespace BrilaTro.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// A sub-storage with a single registered file, storage.txt, for ProgramStorage to dump.
        /// </summary>
        private class TestSubStorage : AbstractSubStorage
        {
            public TestSubStorage()
            {
                registerFile("storage.txt");
            }
        }

        [Fact]
        public void SerialNumber_ParsesFormatsAndSortsByTypeFirst_AndRejectsBadText()
        {
            // A valid ten-digit serial is parsed into type, year, batch and running number, and
            // ToString gives the same ten digits back.
            BrilaTroSerialNumber serial = BrilaTroSerialNumber.FromString("0012303051");
            Assert.Equal(BrilaTroDeviceType.LactateScout, serial.DeviceType);
            Assert.Equal(2005, serial.Year);
            Assert.Equal(3, serial.BatchNumber);
            Assert.Equal(123, serial.RunningNumber);
            Assert.Equal("0012303051", serial.ToString());

            // 9999999992 sorts after the serial and 9999902051 sorts before it, although both
            // begin with higher digits. The order therefore does not go digit by digit from the
            // left.
            Assert.True(serial.CompareTo(BrilaTroSerialNumber.FromString("9999999992")) < 0);
            Assert.True(serial.CompareTo(BrilaTroSerialNumber.FromString("9999902051")) > 0);
            Assert.Equal(0, serial.CompareTo((object)BrilaTroSerialNumber.FromString("0012303051")));
            // CompareTo(object) takes only serial numbers: a string with the same digits throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => serial.CompareTo("0012303051"));

            // Nine digits, or a non-digit among ten, make FromString return null rather than
            // throw.
            Assert.Null(BrilaTroSerialNumber.FromString("001230305"));
            Assert.Null(BrilaTroSerialNumber.FromString("00123030x1"));
            // GetShortName gives a short name for some serials and returns null for others, such
            // as the serial above.
            Assert.Equal("AS-LF-4", BrilaTroDevices.GetShortName("0003700000"));
            Assert.Null(BrilaTroDevices.GetShortName("0012303051"));
        }

        [Fact]
        public void HexUtil_ConvertsBothWays_AndRejectsOddLengthAndNonHex()
        {
            // "0aFF" gives 0x0A and 0xFF whatever the letter case. "1".ToByteArray() gives the
            // single byte 0x31, the character code of '1', which CombineArray appends.
            Assert.Equal(new byte[] { 0x0A, 0xFF, 0x31 }, "0aFF".HexStringToByteArray().CombineArray("1".ToByteArray()));
            // Byte arrays convert to lowercase hex. The int overload pads 255 to four uppercase
            // digits.
            Assert.Equal("0aff", new byte[] { 0x0A, 0xFF }.ToHexString());
            Assert.Equal("00FF", 255.ToHexString(4));
            // All 32 bits set read as a signed int give -1, so the hex is taken as a two's
            // complement bit pattern.
            Assert.Equal(-1, "FFFFFFFF".ToIntFromHex());
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", "abc".ToSHAHashString());
            // 2000 calls run in parallel must each give the same hash as a single call, so
            // concurrent calls must not disturb each other.
            Assert.All(ParallelEnumerable.Range(0, 2000).Select(i => "abc".ToSHAHashString()).ToArray(),
                       hash => Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", hash));
            // An odd number of digits throws ArgumentException; two non-hex digits throw
            // FormatException.
            Assert.Throws<ArgumentException>(() => "abc".HexStringToByteArray());
            Assert.Throws<FormatException>(() => "zz".HexStringToByteArray());
        }

        [Fact]
        public void Serializer_WritesIntoNewFolders_AndReportsUnreadableFilesAsToolsException()
        {
            // The "new" folder does not exist yet, so SerializeToXml has to create it.
            string file = Path.Combine(Host.TempFolder(), "new", "values.xml");
            var serializer = new Serializer<List<double>>();
            serializer.SerializeToXml(file, new List<double> { 1.5, 2 });
            Assert.Equal(new List<double> { 1.5, 2 }, serializer.DeserializeFromXml(file));

            // Text that is not XML makes DeserializeFromXml throw ToolsException rather than the
            // XML reader's own exception.
            File.WriteAllText(file, "no xml");
            Assert.Throws<ToolsException>(() => serializer.DeserializeFromXml(file));
        }

        [Fact]
        public void ProgramStorage_IsSharedByName_DumpsFiles_AndKeepsChangedOnesUnlessForced()
        {
            ProgramStorage storage = ProgramStorageManager.Default.GetStorage("BrilaTro.Tests.Storage");
            // The same name gives the same instance.
            Assert.Same(storage, ProgramStorageManager.Default.GetStorage("BrilaTro.Tests.Storage"));
            storage.AddSubStorage(new TestSubStorage());
            string file = storage.GetPath("storage.txt");
            // Deleting the file first means the first dump starts from no file, whatever earlier
            // runs left behind.
            File.Delete(file);

            storage.DumpSubStorages();
            Assert.Equal("stored\n", File.ReadAllText(file));
            // Find matches a regular expression against the stored file names.
            Assert.Contains("storage.txt", storage.Find("txt$"));
            File.WriteAllText(file, "changed");
            // A plain dump keeps a file whose content was changed. Only DumpSubStorages(true)
            // writes it again.
            storage.DumpSubStorages();
            Assert.Equal("changed", File.ReadAllText(file));
            storage.DumpSubStorages(true);
            Assert.Equal("stored\n", File.ReadAllText(file));
        }

        [Fact]
        public void Profiler_PairsAStopWithItsStartOfTheSameSource_OnceAndRaisesEachMark()
        {
            var profiler = new SimpleProfiler();
            var names = new List<string>();
            profiler.MarkSet += (sender, e) => names.Add(e.Mark.Name);
            profiler.Start();
            // Only this start has a source. The second "load" start has none, so the stop below
            // pairs with this first start.
            ProfilerMarkHandle load = profiler.Mark(ProfilerMarkType.Start, "load", this);
            profiler.Mark(ProfilerMarkType.Start, "load");
            // The first stop returns a duration of zero or more. A second stop on the same handle
            // returns -1, and so does the stop of "save", which has no start.
            Assert.True(load.SetStopMark() >= 0);
            Assert.Equal(-1, load.SetStopMark());
            Assert.Equal(-1, profiler.Mark(ProfilerMarkType.Stop, "save").Mark.Duration);
            profiler.Stop();

            // PrintSummary writes to Console.Out, so Console.Out is redirected into a StringWriter
            // and then restored.
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            profiler.PrintSummary();
            Console.SetOut(console);
            // MarkSet fires as "#Start" and "#Stop" for the profiler and once for each mark,
            // including the stop of "load", which makes six names.
            Assert.Equal(new[] { "#Start", "load", "load", "load", "save", "#Stop" }, names);
            string[] lines = output.ToString().Trim().Split('\n');
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("load @ ", lines[1]);
        }

        [Fact]
        public void Statistics_AverageRefusesZero_SpreadIsTheRootOfTheVariance_EmptyExtremesAreBounds()
        {
            // Worked numbers: the mean of 1, 2, 3 and 6 is 3. The squared deviations 4, 1, 0 and 9
            // sum to 14, and 14 divided by n - 1 = 3 gives the expected sample variance.
            var values = new[] { 1.0, 2, 3, 6 };
            Assert.Equal(3, StatisticsUtil.CalculateAverage(values, v => v));
            Assert.Equal(1, StatisticsUtil.CalculateMinimum(values, v => v));
            Assert.Equal(6, StatisticsUtil.CalculateMaximum(values, v => v));
            Assert.Equal(14.0 / 3, StatisticsUtil.CalculateVariance(values, v => v), 10);
            Assert.Equal(Math.Sqrt(14.0 / 3), StatisticsUtil.CalculateStandardDeviation(values, v => v), 10);
            // For 1 and 2 the squared deviations 0.25 and 0.25 sum to 0.5, and dividing by n - 1 =
            // 1 leaves 0.5.
            Assert.Equal(Math.Sqrt(0.5), StatisticsUtil.CalculateStandardDeviation(new[] { 1.0, 2 }, v => v), 10);
            // A single value gives a variance of 0 rather than a division by n - 1 = 0.
            Assert.Equal(0, StatisticsUtil.CalculateVariance(new[] { 5.0 }, v => v));
            // A zero among the values makes the average throw.
            Assert.ThrowsAny<Exception>(() => StatisticsUtil.CalculateAverage(new[] { 1.0, 0 }, v => v));
            // With no values the maximum is double.MinValue.
            Assert.Equal(double.MinValue, StatisticsUtil.CalculateMaximum(new double[0], v => v));
        }

        [Fact]
        public void Timeout_RunsOutAtItsLimit_AndThenStopsCounting()
        {
            // A timeout started without a limit has time left.
            Assert.True(Timeout.Start().HasTimeLeft);
            Timeout timeout = Timeout.Start(20);
            // Spins until the limit of 20 has run out, so the elapsed time is then at least 20.
            while (timeout.HasTimeLeft) { }
            long elapsed = timeout.TimeElapsed;
            Assert.True(elapsed >= 20);
            System.Threading.Thread.Sleep(30);
            // Once the timeout has run out, TimeElapsed stops growing: a further 30 ms of sleep
            // leaves it unchanged.
            Assert.Equal(elapsed, timeout.TimeElapsed);
        }

        [Fact]
        public void Geometry_AddsVectorsToPoints_SubtractsPoints_ScalesAndDividesIntAndFloatPoints_AndComputesAreas()
        {
            // (1|2) plus (2|3) is (3|5); the int point (2|4) times 1.5 is (3|6); the float point
            // (2|4) divided by 2 is (1|2).
            Assert.Equal("(3|5)", (new Point2D<int>(1, 2) + new Vector2D<int>(2, 3)).ToString());
            Assert.Equal("(3|6)", (new Point2D<int>(2, 4) * 1.5).ToString());
            Assert.Equal("(1|2)", (new Point2D<float>(2, 4) / 2).ToString());
            // Subtracting two points gives a vector: (5,3,1) - (2,1,1) = (3,2,0).
            Vector3D<int> vector = new Point3D<int>(5, 3, 1) - new Point3D<int>(2, 1, 1);
            Assert.Equal(new[] { 3, 2, 0 }, new[] { vector.X, vector.Y, vector.Z });
            // An area of 2 by 1.5 computes to 3.
            Assert.Equal(3.0, new Area<double>(2, 1.5).ComputeArea());
        }
    }
}

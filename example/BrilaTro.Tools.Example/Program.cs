/*
 * Example of the library BrilaTro.Tools: calls each of its parts once and prints what they return.
 *
 *   BrilaTro.Tools.Example <serial 1> <serial 2> <text> <hex>
 *
 * The lactate values for the statistics come from readings.xml, which the example carries as a
 * sub-storage file and copies into its program data folder.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using BrilaTro.Tools.Profiler;
using BrilaTro.Tools.Storage;
using BrilaTro.Tools.Types;

namespace BrilaTro.Tools.Example
{
    class ExampleSubStorage : AbstractSubStorage
    {
        public ExampleSubStorage()
        {
            registerFile("readings.xml");
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            SimpleProfiler profiler = SimpleProfiler.Default;
            profiler.MarkSet += (sender, e) => Console.WriteLine("Profiler mark: " + e.Mark.Name + " (" + e.Mark.Type + ")");
            profiler.Start();
            ProfilerMarkHandle handle = profiler.Mark(ProfilerMarkType.Start, "example");

            BrilaTroSerialNumber serial1 = BrilaTroSerialNumber.FromString(args[0]);
            BrilaTroSerialNumber serial2 = BrilaTroSerialNumber.FromString(args[1]);
            Console.WriteLine("Serial " + args[0] + ": " + (serial1 == null ? "invalid" : serial1.DeviceType + ", year " + serial1.Year
                + ", batch " + serial1.BatchNumber + ", number " + serial1.RunningNumber + ", formatted " + serial1));
            if (serial1 != null && serial2 != null)
            {
                Console.WriteLine("Compare " + serial1 + " with " + serial2 + ": " + serial1.CompareTo(serial2));
            }
            Console.WriteLine("Short name of " + args[1] + ": " + (BrilaTroDevices.GetShortName(args[1]) ?? "none"));

            byte[] text = args[2].ToByteArray();
            byte[] hex = args[3].HexStringToByteArray();
            Console.WriteLine("CRC16 of \"" + args[2] + "\": " + ((int)new Crc16().ComputeChecksum(text)).ToHexString(4));
            Console.WriteLine("SHA of \"" + args[2] + "\": " + args[2].ToSHAHashString());
            Console.WriteLine("Text and hex bytes: " + text.CombineArray(hex).ToHexString());
            Console.WriteLine("Hex " + args[3] + " as number: " + args[3].ToIntFromHex());

            ProgramStorage storage = ProgramStorageManager.Default.GetStorage("BrilaTro.Tools.Example");
            storage.AddSubStorage(new ExampleSubStorage());
            storage.DumpSubStorages(true);
            Console.WriteLine("Storage folder: " + storage.StorageDir);
            Console.WriteLine("Storage files matching xml: " + string.Join(", ", storage.Find("xml$")));
            PathEnviromentHelper.AddEnvironmentPaths(new[] { storage.StorageDir });
            Console.WriteLine("PATH: " + Environment.GetEnvironmentVariable("PATH"));

            var serializer = new Serializer<List<double>>();
            List<double> values = serializer.DeserializeFromXml(storage.GetPath("readings.xml"));
            string copy = storage.GetPath("copy", "readings.xml");
            serializer.SerializeToXml(copy, values);
            Console.WriteLine("Values read back: " + string.Join(" ", serializer.DeserializeFromXml(copy)));
            Console.WriteLine("Average " + StatisticsUtil.CalculateAverage(values, v => v)
                + ", minimum " + StatisticsUtil.CalculateMinimum(values, v => v)
                + ", maximum " + StatisticsUtil.CalculateMaximum(values, v => v)
                + ", variance " + StatisticsUtil.CalculateVariance(values, v => v)
                + ", standard deviation " + StatisticsUtil.CalculateStandardDeviation(values, v => v));

            Timeout timeout = Timeout.Start(50);
            while (timeout.HasTimeLeft)
            {
                Thread.Sleep(10);
            }
            Console.WriteLine("Timeout of 50 ms ran out after " + timeout.TimeElapsed + " ms");

            var point = new Point2D<double>(1, 2) + new Vector2D<double>(values[0], values[1]);
            Vector3D<double> vector = new Point3D<double>(5, 3, 1) - new Point3D<double>(2, 1, 1);
            vector = vector.Add(new Vector3D<double>(1, 1, 1));
            var area = new Area<double>(values[0], values[1]);
            Console.WriteLine("Point " + point + ", vector (" + vector.X + "|" + vector.Y + "|" + vector.Z + "), area " + area + " = " + area.ComputeArea());

            var label = new Label();
            var result = new Label();
            label.InvokeIfRequired(new Action(() => label.Text = "set"));
            label.ShowBooleanResult(result, serial1 != null);
            Console.WriteLine("Label text " + label.Text + ", result colour " + result.BackColor.Name + ", designer hosted " + label.IsDesignerHosted());

            EventHandler<EventArgs<string, int>> received = (sender, e) => Console.WriteLine("Event: " + e.Value + " " + e.Value2);
            received(null, new EventArgs<string, int>(args[2], text.Length));

            handle.SetStopMark();
            profiler.Stop();
            profiler.PrintSummary();
        }
    }
}

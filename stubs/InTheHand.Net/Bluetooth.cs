// Stand-in for the radio side of the 32feet.NET 3.x library (InTheHand.Net.Bluetooth): only the
// members the data link calls. The devices "in range" come from the text file named by the
// environment variable BRILATRO_BT_DEVICES, one line each: "address;name;host;port", plus one line
// "stack;Microsoft" or "stack;Widcomm". Without the variable or the file there is no radio.
// Pairings and the serial-port service state are kept per address for the running process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace InTheHand.Net.Bluetooth
{
    public enum Manufacturer
    {
        Microsoft = 6,
        Widcomm = 9999
    }

    public static class BluetoothService
    {
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }

    public class BluetoothRadio
    {
        public const string DeviceFileVariable = "BRILATRO_BT_DEVICES";

        internal class Entry
        {
            public BluetoothAddress Address;
            public string Name;
            public string Host;
            public int Port;
        }

        /// <summary>
        /// Reads the device file anew on each call, so a changed file is seen by the next inquiry.
        /// Null means no radio.
        /// </summary>
        internal static List<Entry> ReadDeviceFile(out Manufacturer stack)
        {
            stack = Manufacturer.Microsoft;
            string file = Environment.GetEnvironmentVariable(DeviceFileVariable);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;
            List<Entry> entries = new List<Entry>();
            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split(';').Select(f => f.Trim()).ToArray();
                if (fields[0] == "stack" && fields.Length > 1)
                    stack = (Manufacturer)Enum.Parse(typeof(Manufacturer), fields[1], true);
                else if (fields.Length >= 4)
                    entries.Add(new Entry { Address = BluetoothAddress.Parse(fields[0]), Name = fields[1],
                                            Host = fields[2], Port = int.Parse(fields[3]) });
            }
            return entries;
        }

        internal static Entry Find(BluetoothAddress address)
        {
            Manufacturer stack;
            List<Entry> entries = ReadDeviceFile(out stack);
            return entries == null ? null : entries.FirstOrDefault(e => e.Address == address);
        }

        public static BluetoothRadio PrimaryRadio
        {
            get
            {
                Manufacturer stack;
                return ReadDeviceFile(out stack) == null ? null : new BluetoothRadio { SoftwareManufacturer = stack };
            }
        }

        public static bool IsSupported
        {
            get { return PrimaryRadio != null; }
        }

        /// <summary>
        /// The radio chip's maker; the stand-in reports the stack's.
        /// </summary>
        public Manufacturer Manufacturer
        {
            get { return SoftwareManufacturer; }
        }

        public Manufacturer SoftwareManufacturer { get; private set; }
    }

    public static class BluetoothSecurity
    {
        internal static readonly HashSet<BluetoothAddress> Paired = new HashSet<BluetoothAddress>();

        /// <summary>
        /// Pairs with a device in range; any PIN is accepted.
        /// </summary>
        public static bool PairRequest(BluetoothAddress device, string pin)
        {
            if (BluetoothRadio.Find(device) == null)
                return false;
            lock (Paired) Paired.Add(device);
            return true;
        }

        public static bool RemoveDevice(BluetoothAddress device)
        {
            lock (Paired) return Paired.Remove(device);
        }
    }
}

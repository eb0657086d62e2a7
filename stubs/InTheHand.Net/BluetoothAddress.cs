// Stand-in for InTheHand.Net.BluetoothAddress of the 32feet.NET 3.x library: only the members the
// data link calls. The six bytes are kept least significant first, as the callers pass them, and
// ToString gives the twelve upper-case hex digits most significant first.
using System;
using System.Linq;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        private readonly byte[] bytes;

        public BluetoothAddress(byte[] address)
        {
            if (address == null || address.Length < 6)
                throw new ArgumentException("A Bluetooth address has six bytes.");
            bytes = address.Take(6).ToArray();
        }

        public static BluetoothAddress Parse(string text)
        {
            byte[] b = new byte[6];
            for (int i = 0; i < 6; i++)
                b[5 - i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            return new BluetoothAddress(b);
        }

        public override string ToString()
        {
            return string.Concat(bytes.Reverse().Select(b => b.ToString("X2")));
        }

        public override bool Equals(object obj)
        {
            BluetoothAddress other = obj as BluetoothAddress;
            return other != null && other.bytes.SequenceEqual(bytes);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(BluetoothAddress a, BluetoothAddress b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(BluetoothAddress a, BluetoothAddress b)
        {
            return !(a == b);
        }
    }

    public class BluetoothEndPoint
    {
        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Address = address;
            Service = service;
        }

        public BluetoothAddress Address { get; private set; }
        public Guid Service { get; private set; }
    }
}

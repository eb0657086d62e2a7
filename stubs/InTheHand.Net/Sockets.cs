// Stand-in for InTheHand.Net.Sockets of the 32feet.NET 3.x library: only the members the data link
// calls. A connection to a device is a TCP connection to the host and port that the device file
// lists for it, where the device's own stand-in listens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        private static readonly Dictionary<BluetoothAddress, List<Guid>> services = new Dictionary<BluetoothAddress, List<Guid>>();

        public BluetoothDeviceInfo(BluetoothAddress address)
        {
            DeviceAddress = address;
            BluetoothRadio.Entry entry = BluetoothRadio.Find(address);
            DeviceName = entry == null ? address.ToString() : entry.Name;
        }

        public BluetoothAddress DeviceAddress { get; private set; }
        public string DeviceName { get; private set; }

        public Guid[] InstalledServices
        {
            get
            {
                lock (services)
                    return services.ContainsKey(DeviceAddress) ? services[DeviceAddress].ToArray() : new Guid[0];
            }
        }

        /// <summary>
        /// Turns a service of a device in range on or off. A device out of range fails, with an
        /// exception when throwOnError is set.
        /// </summary>
        public void SetServiceState(Guid service, bool state, bool throwOnError)
        {
            if (BluetoothRadio.Find(DeviceAddress) == null)
            {
                if (throwOnError)
                    throw new SocketException((int)SocketError.HostUnreachable);
                return;
            }
            lock (services)
            {
                if (!services.ContainsKey(DeviceAddress))
                    services[DeviceAddress] = new List<Guid>();
                services[DeviceAddress].Remove(service);
                if (state)
                    services[DeviceAddress].Add(service);
            }
        }
    }

    public class BluetoothClient : IDisposable
    {
        private TcpClient tcpClient = new TcpClient();

        public bool Authenticate { get; set; }

        public void SetPin(BluetoothAddress device, string pin)
        {
        }

        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            Manufacturer stack;
            List<BluetoothRadio.Entry> entries = BluetoothRadio.ReadDeviceFile(out stack);
            if (entries == null)
                return new BluetoothDeviceInfo[0];
            return entries.Select(e => new BluetoothDeviceInfo(e.Address)).ToArray();
        }

        /// <summary>
        /// Throws SocketException when the device is not in range or its stand-in does not answer.
        /// </summary>
        public void Connect(BluetoothEndPoint remoteEP)
        {
            BluetoothRadio.Entry entry = BluetoothRadio.Find(remoteEP.Address);
            if (entry == null)
                throw new SocketException((int)SocketError.HostUnreachable);
            tcpClient.Connect(entry.Host, entry.Port);
        }

        public bool Connected
        {
            get { return tcpClient.Client != null && tcpClient.Connected; }
        }

        public Socket Client
        {
            get { return tcpClient.Client; }
        }

        public NetworkStream GetStream()
        {
            return tcpClient.GetStream();
        }

        public void Close()
        {
            tcpClient.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}

/*
 * Runs the Bluetooth inquiry on a background thread and reports the devices found through
 * SearchSLDevicesReady, on that thread. A device whose name is one the ID query knows gets the type
 * of its node; any other device is Undefined.
 */
using System.Collections.Generic;
using System.Threading;
using InTheHand.Net.Sockets;
using BrilaTro.Tools;

namespace BrilaTro.LSDataLink.Communication
{
    public static class DiscoverDevices
    {
        public delegate void SearchSLDevicesReadyDelegate(List<BrilaTroDeviceInfo> list);
        public static event SearchSLDevicesReadyDelegate SearchSLDevicesReady;

        /// <summary>
        /// Counts the searches started or cancelled; a search reports only while it is the last.
        /// </summary>
        private static int searchNumber;

        public static void Start()
        {
            int number = Interlocked.Increment(ref searchNumber);
            Thread thread = new Thread(() =>
            {
                List<BrilaTroDeviceInfo> list = new List<BrilaTroDeviceInfo>();
                foreach (BluetoothDeviceInfo btDeviceInfo in BrilaTroBluetoothDevice.DiscoverDevices())
                {
                    BrilaTroDeviceInfo deviceInfo = new BrilaTroDeviceInfo(btDeviceInfo.DeviceAddress);
                    deviceInfo.SlDeviceType = GetDeviceType(btDeviceInfo.DeviceName);
                    list.Add(deviceInfo);
                }
                SearchSLDevicesReadyDelegate handler = SearchSLDevicesReady;
                if (number == searchNumber && handler != null)
                    handler(list);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// A running search ends without reporting.
        /// </summary>
        public static void Cancel()
        {
            Interlocked.Increment(ref searchNumber);
        }

        private static BrilaTroDeviceType GetDeviceType(string deviceName)
        {
            switch (deviceName)
            {
                case "Lactate Scout Plus":
                    return BrilaTroDeviceType.SLMobileNode;
                case "BrilaTro BT Adapter":
                    return BrilaTroDeviceType.SLLabNode;
                case "GlucoLine":
                    return BrilaTroDeviceType.SLCricNode;
                default:
                    return BrilaTroDeviceType.Undefined;
            }
        }
    }
}

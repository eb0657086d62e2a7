/*
 * Describes one meter: its Bluetooth device, the device type, and the ID, firmware version and
 * last connection that the meter reported. The device list in the settings and the status bar
 * show the type through brilaTroDeviceTypeDisplayNames, indexed by the type's byte value.
 */
using System;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using BrilaTro.Tools;

namespace BrilaTro.LSDataLink.Communication
{
    public class BrilaTroDeviceInfo
    {
        /// <summary>
        /// Display name of every BrilaTroDeviceType, at the index of its value.
        /// </summary>
        public static readonly string[] brilaTroDeviceTypeDisplayNames =
        {
            "Internal", "Lactate Scout", "Lactate Scout+", "Lactate Scout BT", "GlucoLine",
            "Lactate Scout BT 5V", "ObsteCare", "Lactate Scan", "Lab Sensor", "Pro", "Sensor Device",
            "Undefined", "SL Mobile Node", "SL Cric Node", "SL Lab Node", "SL Asis", "SL Solar Node"
        };

        public BrilaTroDeviceInfo()
        {
            DeviceID = "0000000000";
            DeviceSWVersion = "";
        }

        /// <summary>
        /// The Bluetooth device at this address, with the name it reports.
        /// </summary>
        public BrilaTroDeviceInfo(BluetoothAddress address) : this()
        {
            BtDeviceInfo = new BluetoothDeviceInfo(address);
        }

        public BluetoothDeviceInfo BtDeviceInfo { get; set; }
        public BrilaTroDeviceType SlDeviceType { get; set; }
        public string DeviceID { get; set; }
        public string DeviceSWVersion { get; set; }
        public DateTime LastConnection { get; set; }
    }
}

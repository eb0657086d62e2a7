/*
 * Maps a fixed set of ten-character serial-number strings to short device names; the static
 * constructor fills the table once.
 */
using System.Collections.Generic;

namespace BrilaTro.Tools
{
    public class BrilaTroDevices
    {
        static Dictionary<string,string> devices;

        static BrilaTroDevices()
        {
            devices = new Dictionary<string,string>();
            devices.Add("0003600000","AS-KN-2");
            devices.Add("0003700000","AS-LF-4");
            devices.Add("0003800000","AS-KO-3");


        }

        public static string GetShortName(string serialNumber)
        {
            string shortname;
            // TryGetValue leaves shortname null when the serial number is unknown, so callers get
            // null rather than an exception.
            devices.TryGetValue(serialNumber,out shortname);
            return shortname;
        }
    }
}

/*
 * Stand-in for a lactate meter, which is a device: it listens on a TCP port of this machine and
 * answers the meter protocol that the data link speaks over its Bluetooth serial link.
 *
 *   MeterStandIn <port> <identity> <readings file> [--bad-crc] [--drop] [--close]
 *
 * identity: the 10-character device ID (character 9 is the type digit) and 3 firmware digits.
 * readings file: one reading a line, "number;lactate;temperature;yyyy-MM-dd HH:mm:ss;state;type;
 * start;end" (start and end are 0 or 1); it is read anew for each download.
 * "gethmgid" is answered with "puthmgid" and the identity, "getmdata" with "putmdata", 250
 * records of 14 bytes (unused ones all 0xFF), their CRC16 (0xA001) little-endian and two zero
 * bytes. --bad-crc sends a wrong checksum, --drop falls silent in the middle
 * of the block, as a meter that leaves the radio's range, until the data link closes the connection;
 * --close closes the connection in the middle of the block, as a meter that is switched off.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BrilaTro.Tools;

namespace MeterStandIn
{
    class Program
    {
        const int Records = 250;
        const int RecordLength = 14;

        static string identity;
        static string readingsFile;
        static bool badCrc;
        static bool drop;
        static bool close;

        static int Main(string[] args)
        {
            if (args.Length < 3 || args[1].Length != 13)
            {
                Console.Error.WriteLine("usage: MeterStandIn <port> <identity: 10-char ID + 3 firmware digits> <readings file> [--bad-crc] [--drop] [--close]");
                return 2;
            }
            identity = args[1];
            readingsFile = args[2];
            badCrc = args.Contains("--bad-crc");
            drop = args.Contains("--drop");
            close = args.Contains("--close");

            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("meter " + identity + " listening on port " + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                string received = "";
                try
                {
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        received = (received + (char)b);
                        received = received.Substring(Math.Max(0, received.Length - 8));
                        if (received == "gethmgid")
                        {
                            // The CR LF that some meters' requests end with arrives after the name.
                            bool crlf = client.Client.Poll(150000, SelectMode.SelectRead) && stream.ReadByte() == '\r' && stream.ReadByte() == '\n';
                            Send(stream, Encoding.ASCII.GetBytes("puthmgid" + identity + (crlf ? "\r" : "")));
                            received = "";
                        }
                        else if (received == "getmdata")
                        {
                            byte[] block = BuildBlock(File.ReadAllLines(readingsFile));
                            Send(stream, Encoding.ASCII.GetBytes("putmdata"));
                            if (drop || close)
                            {
                                Send(stream, block.Take(block.Length / 2).ToArray());
                                while (drop && stream.ReadByte() >= 0) { }
                                return;
                            }
                            Send(stream, block);
                            received = "";
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        static void Send(NetworkStream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        /// <summary>
        /// The 3504-byte answer to "getmdata": records, CRC low byte, CRC high byte, two zeros.
        /// </summary>
        public static byte[] BuildBlock(string[] readings)
        {
            byte[] block = new byte[Records * RecordLength + 4];
            for (int i = 0; i < Records * RecordLength; i++)
                block[i] = 0xFF;
            int index = 0;
            foreach (string line in readings.Where(l => l.Trim().Length > 0).Take(Records))
            {
                EncodeRecord(line.Split(';')).CopyTo(block, index * RecordLength);
                index++;
            }
            ushort crc = new Crc16(Crc16.DefaultMask).ComputeChecksum(block, Records * RecordLength);
            if (badCrc)
                crc ^= 0x5A5A;
            block[Records * RecordLength] = (byte)(crc & 0xFF);
            block[Records * RecordLength + 1] = (byte)(crc >> 8);
            return block;
        }

        static byte[] EncodeRecord(string[] fields)
        {
            byte[] record = new byte[RecordLength];
            ushort number = ushort.Parse(fields[0].Trim());
            ushort lactate = (ushort)Math.Round(double.Parse(fields[1].Trim(), CultureInfo.InvariantCulture) * 10);
            DateTime time = DateTime.ParseExact(fields[3].Trim(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            BitConverter.GetBytes(number).CopyTo(record, 0);
            record[4] = (byte)((int.Parse(fields[4]) & 0x0F) | (int.Parse(fields[5]) & 0x03) << 4
                               | int.Parse(fields[6]) << 6 | int.Parse(fields[7]) << 7);
            BitConverter.GetBytes(lactate).CopyTo(record, 5);
            record[7] = byte.Parse(fields[2].Trim());
            int[] parts = { time.Second, time.Minute, time.Hour, time.Day, time.Month, time.Year - 2000 };
            for (int i = 0; i < parts.Length; i++)
                record[8 + i] = (byte)(parts[i] / 10 << 4 | parts[i] % 10);
            return record;
        }
    }
}

/*
 * Computes a 16-bit CRC over a byte range, shifting each byte into the register one bit at a time,
 * least significant bit first. All overloads feed the offset-and-length version, which starts the
 * register at zero and returns it unchanged after the last byte.
 */
namespace BrilaTro.Tools
{
    /// Original class source @ http://en.wikipedia.org/wiki/Cyclic_redundancy_check#CRC-16_algorithms

    public class Crc16
    {
        public const ushort DefaultMask = 0xA001;   // Wikipedia

        private ushort mask;

        /// <summary>
        /// Any mask can be supplied; it is XORed in after each shift whose dropped bit pair
        /// differed.
        /// </summary>
        public Crc16(ushort mask = DefaultMask)
        {
            this.mask = mask;
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
		    return ComputeChecksum(bytes, 0, bytes.Length);
        }

        public ushort ComputeChecksum(byte[] bytes, int length)
        {
            return ComputeChecksum(bytes, 0, length);
        }

        public ushort ComputeChecksum(byte[] bytes, int offset, int length)
        {
            int end = offset + length;
            ushort crc = 0;
            for (int i = offset; i < end; ++i)
            {
                crc = CalcCRC16(crc, bytes[i]);
            }

            return crc;
        }

        private ushort CalcCRC16(ushort crc, ushort c)
        {
            for (int i = 0; i < 8; ++i)
            {
                // Eight rounds use only the low byte of c, and each round compares the register's
                // low bit with the current data bit.
                if (((crc ^ c) & 1) != 0)
                {
                    crc = (ushort)((crc >> 1) ^ mask);
                }
                else
                {
                    crc >>= 1;
                }

                c >>= 1;
            }

            return crc;
        }
    }
}

using System;

namespace BrilaTro.Tools
{
    public static class ByteUtil
    {
        /// <summary>
        /// Combines two byte arrays by raw copying them.
        /// </summary>
        /// <param name="a">first byte array for raw copy</param>
        /// <param name="b">second byte array for raw copy</param>
        /// <returns>combined byte array</returns>
        public static byte[] CombineArray(this byte[] a, byte[] b)
        {
            var c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }
    }
}

/*
 * String and byte helpers as extension methods: ASCII encoding, hex conversion in both directions,
 * and hashing. ToSHAHashString chains ToByteArray, the shared hash instance and ToHexString to
 * turn text into a lowercase hex digest.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Globalization;

namespace BrilaTro.Tools
{
    public static class HexUtil
    {
        static readonly ASCIIEncoding enc = new ASCIIEncoding();
        static readonly HashAlgorithm shaAlg = HashAlgorithm.Create("SHA");
        
        /// <summary>
        /// ASCIIEncoding turns characters outside ASCII into '?', so different non-ASCII strings
        /// can give the same bytes.
        /// </summary>
        public static byte[] ToByteArray(this string str)
        {
            return enc.GetBytes(str);
        }

        public static byte[] HexStringToByteArray(this string str)
        {
            int numChars = str.Length;
            // Each byte needs exactly two hex digits, so an odd length cannot be split into pairs.
            if (numChars % 2 != 0)
                throw new ArgumentException("Die Länge der Zeichenkette muss gerade sein.");
            
            
            byte[] bytes = new byte[numChars >> 1];
            for (int i = 0; i < numChars; i += 2)
                bytes[i >> 1] = Convert.ToByte(str.Substring(i, 2), 16);
            return bytes;
        }

        public static string ToHexString(this byte[] arr)
        {
            StringBuilder sb = new StringBuilder();

            foreach (byte b in arr)
            {
                // "x2" writes every byte as two digits, keeping leading zeros, so 0x05 becomes
                // "05".
                sb.Append(b.ToString("x2").ToLower());
            }
            return sb.ToString();
        }

        public static string ToHexString(this int value,int length)
        {
            // "X" with a length pads with zeros in upper case but never cuts a value, so 255 with
            // length 4 gives "00FF" and 65536 with length 2 gives "10000".
            return value.ToString("X"+length.ToString());
        }

        public static int ToIntFromHex(this string hexValue)
        {
            // HexNumber reads up to eight digits as a 32-bit pattern, so "FF" gives 255 and
            // "FFFFFFFF" gives -1.
            return int.Parse(hexValue, System.Globalization.NumberStyles.HexNumber);
        }

        public static string ToSHAHashString(this string str)
        {
            byte[] data;
            // The one shared hash instance keeps state while it computes, so callers take turns.
            lock (shaAlg)
            {
                data = shaAlg.ComputeHash(str.ToByteArray());
            }
            return data.ToHexString();
        }
    }
}

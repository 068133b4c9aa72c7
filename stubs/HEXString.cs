// Replaces the Converter.HEXString class of the microsensys.DevTools library, which can't be had: hex text to bytes and back.
using System;
using System.Globalization;

namespace microsensys.DevTools.Converter
{
    /// <summary>
    /// Converts bytes to upper-case hex text and back.
    /// </summary>
    public static class HEXString
    {
        /// <summary>
        /// Two hex digits a byte, joined by the separator: {0, 0, 1, 0x2C} with " " gives "00 00 01 2C".
        /// </summary>
        public static string FromByteArray(byte[] _bytes, string _separator)
        {
            string[] parts = new string[_bytes.Length];
            for (int i = 0; i < _bytes.Length; i++)
            {
                parts[i] = FromByte(_bytes[i]);
            }
            return String.Join(_separator, parts);
        }

        /// <summary>
        /// Two hex digits a byte with no separator: "0000012C".
        /// </summary>
        public static string FromByteArray(byte[] _bytes)
        {
            return FromByteArray(_bytes, "");
        }

        /// <summary>
        /// Reads hex pairs, spaces ignored. Any other text throws FormatException.
        /// </summary>
        public static byte[] ToByteArray(string _hex)
        {
            string digits = _hex.Replace(" ", "");
            if (digits.Length == 0 || digits.Length % 2 != 0)
                throw new FormatException("Not a sequence of hex pairs: " + _hex);

            byte[] bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Byte.Parse(digits.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        /// <summary>
        /// Reads one hex byte: "C0" gives 0xC0. Bad text throws.
        /// </summary>
        public static byte ToByte(string _hex)
        {
            return Byte.Parse(_hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Two upper-case hex digits: 0xC0 gives "C0".
        /// </summary>
        public static string FromByte(byte _byte)
        {
            return _byte.ToString("X2", CultureInfo.InvariantCulture);
        }
    }
}

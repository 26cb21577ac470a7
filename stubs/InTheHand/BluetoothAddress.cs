// Stand-in for 32feet.NET's InTheHand.Net.BluetoothAddress (not served): a radio's 48-bit address and its text forms.
using System;
using System.Globalization;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress : IFormattable
    {
        private readonly ulong value;

        public BluetoothAddress(ulong address)
        {
            value = address & 0xFFFFFFFFFFFFUL;
        }

        /// <summary>
        /// "N" (or none): twelve hex digits, e.g. 001122AABBCC; "C": the bytes separated by
        /// colons, e.g. 00:11:22:AA:BB:CC.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            string digits = value.ToString("X12", CultureInfo.InvariantCulture);
            switch (string.IsNullOrEmpty(format) ? "N" : format.ToUpperInvariant())
            {
                case "N":
                    return digits;
                case "C":
                    string[] bytes = new string[6];
                    for (int i = 0; i < 6; i++)
                    {
                        bytes[i] = digits.Substring(i * 2, 2);
                    }
                    return string.Join(":", bytes);
                default:
                    throw new FormatException("Unknown Bluetooth address format: " + format);
            }
        }

        public override string ToString()
        {
            return ToString("N", null);
        }
    }
}

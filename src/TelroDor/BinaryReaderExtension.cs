using System.IO;
using GameFramework;

namespace TelroDor
{
    public static class BinaryReaderExtension
    {
        /// <summary>
        /// Reads an int written 7 bits per byte, low bits first; the high bit of each byte says
        /// another byte follows. At most five bytes make up one int.
        /// </summary>
        public static int Read7BitEncodedInt32(this BinaryReader binaryReader)
        {
            int value = 0;
            int shift = 0;
            byte b;
            do
            {
                if (shift >= 35)
                {
                    throw new GameFrameworkException("7 bit encoded int is invalid.");
                }

                b = binaryReader.ReadByte();
                value |= (b & 0x7f) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);

            return value;
        }
    }
}

/*
 * The CRC-32 of compressed RTF (MS-OXRTFCP 2.1.3.2): the usual reflected 0xEDB88320 table, starting
 * from 0 and with no final inversion.
 */
namespace Independentsoft.Exchange
{
    internal class Crc
    {
        /// <summary>
        /// Built once when the type is first used and shared by every instance. Entry i is byte i
        /// run through eight reflected shift-and-xor rounds.
        /// </summary>
        private static readonly uint[] table = CreateTable();
        private uint value;

        private static uint[] CreateTable()
        {
            uint[] result = new uint[256];

            for (uint i = 0; i < 256; i++)
            {
                uint c = i;

                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }

                result[i] = c;
            }

            return result;
        }

        internal void Update(byte[] buffer, int offset, int count)
        {
            // The value carries over between calls, so Update over two buffers in turn gives the
            // same result as one call over their concatenation.
            for (int i = offset; i < offset + count; i++)
            {
                value = table[(value ^ buffer[i]) & 0xFF] ^ (value >> 8);
            }
        }

        internal uint Value
        {
            get { return value; }
        }
    }
}
